/*
 * Shows a platform and build label once a global timer fires. It also loads the global save data,
 * compares the last-played version stored there with the current build, and shows a "*NEW!*" tag
 * when the build is newer. The updated version is then written back to the save file.
 */
using UnityEngine;

[RequireComponent(typeof(rwUIDropText))]
public class rwBuildStringUI : MonoBehaviour
{
    public rwUIDropText dropText;
    public rwUIDropText newText;

    public Color dropColor = Color.white;

	// Use this for initialization
	void Start ()
    {
	    if(!dropText)
        {
            dropText = GetComponent<rwUIDropText>();
        }

        dropText.InitDropText();
        // Schedules the label for 0.2 seconds later. The callback's float argument is not used.
        rwPersistanceManager.Instance.GetTimerManager().AddGlobalTimerCallback(SetTextToBuildUI, 0.2f);

        rwPersistanceManager.GetSDM().GetGlobalStats(SetLastBuild);
	}

    void SetTextToBuildUI(float timeOver)
    {
        if(dropText)
        {
            dropText.ChangeColor(dropColor);
            dropText.ChangeText(string.Format("{1} Build: {0}", rwBuildNotification.GetBuildString(), rwBuildNotification.GetPlatformName()));
        }
    }

    public void SetLastBuild(bool successful, rwJSONObj globalSaveData)
    {
        if(newText)
        {
            // The tag is cleared before the success check, so a failed load leaves it empty.
            newText.ChangeText(string.Empty);
        }

        if (!successful)
            return;

        Debug.LogFormat("Last opened on {0}.{1}.{2}", globalSaveData.GetAsInt(rwGlobalSaveData.lastPlayedMajor), globalSaveData.GetAsInt(rwGlobalSaveData.lastPlayedMinor), globalSaveData.GetAsInt(rwGlobalSaveData.lastPlayedIteration));
        // A saved major and minor of 0 counts as a first run, which suppresses the NEW tag but
        // still records the version.
        bool isFirstTimePlayed = globalSaveData.GetAsInt(rwGlobalSaveData.lastPlayedMajor) == 0 && globalSaveData.GetAsInt(rwGlobalSaveData.lastPlayedMinor) == 0;

        // Compares major, then minor, then iteration, and stores each one as it passes. For
        // example, saved 1.2.5 against current 1.3.0: the majors match, so isNewer stays false;
        // minor 2 < 3 makes isNewer true, iteration 0 is written, and the tag is shown. A saved
        // major above the current one leaves every field untouched.
        if (globalSaveData.GetAsInt(rwGlobalSaveData.lastPlayedMajor) <= rwBuildNotification.GetMajorNum())
        {
            bool isNewer = globalSaveData.GetAsInt(rwGlobalSaveData.lastPlayedMajor) < rwBuildNotification.GetMajorNum();
            globalSaveData.SetAsInt(rwGlobalSaveData.lastPlayedMajor, rwBuildNotification.GetMajorNum());
            if (isNewer || globalSaveData.GetAsInt(rwGlobalSaveData.lastPlayedMinor) <= rwBuildNotification.GetMinorNum())
            {
                isNewer = isNewer || globalSaveData.GetAsInt(rwGlobalSaveData.lastPlayedMinor) < rwBuildNotification.GetMinorNum();
                globalSaveData.SetAsInt(rwGlobalSaveData.lastPlayedMinor, rwBuildNotification.GetMinorNum());
                if (isNewer || globalSaveData.GetAsInt(rwGlobalSaveData.lastPlayedIteration) < rwBuildNotification.GetIterNum())
                {
                    globalSaveData.SetAsInt(rwGlobalSaveData.lastPlayedIteration, rwBuildNotification.GetIterNum());
                    if (newText && !isFirstTimePlayed)
                    {
                        newText.ChangeText("*NEW!*");
                    }
                }
            }
        }

        // Saves whenever the load succeeded, even if no field changed.
        rwPersistanceManager.GetSDM().SaveFile(globalSaveData);
    }
}
