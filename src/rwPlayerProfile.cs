/*
 * Links a named player to a save file. GetPlayerFile asks the save data manager for the file
 * asynchronously, and OnSaveFileLoaded keeps it and reloads the event tracker from its events
 * array. SavePlayerFile later writes the tracker's events back before saving.
 */
using UnityEngine;
using SimpleJSON;

public class rwPlayerProfile
{
    public string name;
    public rwEventTracker eventTracker;
    public rwJSONObj playerSaveFile;
    /// <summary>
    /// Stays false until a load succeeds with a non-null file, and SavePlayerFile only saves while
    /// it is true.
    /// </summary>
    bool hasPlayerSaveFile = false;

    public void SavePlayerFile()
    {
        if (hasPlayerSaveFile)
        {
            playerSaveFile.SetAsArray("events", eventTracker.SaveOutArray());
            rwPersistanceManager.GetSDM().SaveFile(playerSaveFile);
        }
        else
        {
            Debug.LogErrorFormat("No player Save File loaded for {0}", name);
        }
    }

    public void GetPlayerFile()
    {
        rwPersistanceManager.GetSDM().GetSaveFileAsync(name, new rwSaveDataManager.OnSaveFileLoaded(OnSaveFileLoaded));
    }
    /// <summary>
    /// Callback definition for when a save file has been loaded.
    /// </summary>
    public void OnSaveFileLoaded(bool succeeded, rwJSONObj saveFile)
    {
        if(succeeded == false)
        {
            hasPlayerSaveFile = false;
            return;
        }
        playerSaveFile = saveFile;
        hasPlayerSaveFile = playerSaveFile != null;
        if (hasPlayerSaveFile)
        {
            eventTracker.LoadFromArray(playerSaveFile.GetAsArray("events"));
        }
    }


    static public rwPlayerProfile GetProfileFromJson(JSONNode node)
    {
        rwPlayerProfile profile = new rwPlayerProfile();
        profile.name = node["name"];
        // The tracker is created here, so profiles built by this method can load and save events.
        profile.eventTracker = new rwEventTracker();
        profile.eventTracker.LoadFromArray(node["events"].AsArray);
        return profile;
    }
}
