/*
 * Gives static access to the build record, which is loaded once from the "build_info" JSON and
 * cached. The getters read the major, minor and iteration numbers, the notes and the platform id
 * from that one shared object. The setters change it in place and write it back through
 * rwJSONUtils.SaveJSON, so later getters see the new values without reloading.
 */
using UnityEngine;

public class rwBuildNotification : MonoBehaviour 
{
    static private rwJSONObj buildInfoObj = null;

    /// <summary>
    /// Loads on the first call only. Every later call returns the same object, which is why edits
    /// made by the setters are visible everywhere.
    /// </summary>
    static protected rwJSONObj GetBuildInfo()
    {
        if (buildInfoObj == null)
        {
            buildInfoObj = rwJSONUtils.GetJSON("build_info", true);
        }

        return buildInfoObj;
    }

    static public string GetBuildString()
    {
        rwJSONObj infoObj = GetBuildInfo();
        // Example: major 1, minor 4 and iteration 12 give "1.4.12".
        return string.Format("{0}.{1}.{2}", infoObj.GetAsInt("major"), infoObj.GetAsInt("minor"), infoObj.GetAsInt("iteration"));
    }

    static public int GetMajorNum()
    {
        rwJSONObj infoObj = GetBuildInfo();
        return infoObj.GetAsInt("major");
    }

    static public int GetMinorNum()
    {
        rwJSONObj infoObj = GetBuildInfo();
        return infoObj.GetAsInt("minor");
    }

    static public int GetIterNum()
    {
        rwJSONObj infoObj = GetBuildInfo();
        return infoObj.GetAsInt("iteration");
    }

    static public string GetNotes()
    {
        rwJSONObj infoObj = GetBuildInfo();
        return infoObj.GetAsString("build_notes");
    }

    static public int GetPlatformID()
    {
        rwJSONObj infoObj = GetBuildInfo();
        return infoObj.GetAsInt("platform");
    }

    static public rwPlatform GetPlatform()
    {
        // Casts the stored integer directly to rwPlatform. A value with no matching member still
        // casts, and its ToString then prints the number.
        return (rwPlatform)GetPlatformID();
    }

    static public string GetPlatformName()
    {
        int platformID = GetPlatformID();
        return ((rwPlatform)platformID).ToString();
    }

    static public bool SetPlatformID(int platformID)
    {
        rwJSONObj infoObj = GetBuildInfo();
        Debug.LogFormat("[Build] Setting to {0}", platformID);
        infoObj.SetAsInt("platform", platformID);
        Debug.LogFormat("[Build] Platform {0}", infoObj.GetAsInt("platform"));
        // Returns whether the save succeeded. The cached object keeps the new value even if the
        // save fails.
        return rwJSONUtils.SaveJSON(infoObj);
    }

    static public bool SetNotes(string notes)
    {
        rwJSONObj infoObj = GetBuildInfo();
        Debug.LogFormat("[Build] Setting build notes to {0}", notes);
        infoObj.SetAsString("build_notes", notes);
        return rwJSONUtils.SaveJSON(infoObj);
    }

    static public string IncrementIterationVersion()
    {
        Debug.LogFormat("[Build] Version was: {0}", GetBuildString());

        rwJSONObj infoObj = GetBuildInfo();

        // Reads the iteration, adds one and saves, so 1.4.12 becomes 1.4.13. The string returned
        // afterwards is built from the same cached object.
        infoObj.SetAsInt("iteration", infoObj.GetAsInt("iteration") + 1);
        rwJSONUtils.SaveJSON(infoObj);
        Debug.LogFormat("[Build] Version is now: {0}", GetBuildString());
        return GetBuildString();
    }
}
