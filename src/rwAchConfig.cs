/*
 * Holds per-achievement target counts read from the "AchConfig" JSON, which rwJSONUtils loads. The
 * constructor compares the stored "version" with configVersion. On a mismatch it writes a fixed
 * count for each listed achievement into the loaded object. GetCountFor then looks counts up by
 * the achievement's enum name.
 */
using UnityEngine;
using SimpleJSON;

public class rwAchConfig
{
    private rwJSONObj achConfigFile;
    /// <summary>
    /// This is the expected config version. Any other stored value, including a missing one, makes
    /// the constructor write the counts below.
    /// </summary>
    private int configVersion = 8;

    public rwAchConfig()
    {
        achConfigFile = rwJSONUtils.GetJSON("AchConfig", true);
        // GetAsInt returns 0 when the key is absent, so a file with no "version" also counts as a
        // mismatch.
        int version = achConfigFile.GetAsInt("version");
        // Each count is keyed by the enum member's name. SetAsInt replaces an existing value of
        // that key and flags the object as having unsaved changes.
        if (configVersion != version)
        {
            //changed
            achConfigFile.SetAsInt(pcAchievements.ACH_NICE.ToString(), 69);
            achConfigFile.SetAsInt(pcAchievements.ACH_POBODYS_NERFECT.ToString(), 5);
            achConfigFile.SetAsInt(pcAchievements.ACH_USE_IT_OR_LOSE_IT.ToString(), 10);
            achConfigFile.SetAsInt(pcAchievements.ACH_RULES_LAWYER.ToString(), 5);
            achConfigFile.SetAsInt(pcAchievements.ACH_THEY_ARE_RISEN_INDEED.ToString(), 77);
            achConfigFile.SetAsInt(pcAchievements.ACH_SCUSE_ME.ToString(), 5);
            achConfigFile.SetAsInt(pcAchievements.ACH_DASH_N_SMASH.ToString(), 10);
            achConfigFile.SetAsInt(pcAchievements.ACH_NONREFUNDABLE.ToString(), 121);
            achConfigFile.SetAsInt(pcAchievements.ACH_POGO_STICK.ToString(), 50);
            achConfigFile.SetAsInt(pcAchievements.ACH_DA_WUN_PAHCENT.ToString(), 30);
            achConfigFile.SetAsInt(pcAchievements.ACH_SPLODER.ToString(), 10);
            achConfigFile.SetAsInt(pcAchievements.ACH_PACIFIST.ToString(), 0);
            achConfigFile.SetAsInt(pcAchievements.ACH_BOTS_BEST_FRIEND.ToString(), 5);
            achConfigFile.SetAsInt(pcAchievements.ACH_MURDERBOT.ToString(), 20);
            achConfigFile.SetAsInt(pcAchievements.ACH_PARTICIPATION_TROPHY.ToString(), 4);
        }
    }

    public int GetCountFor(pcAchievements achValue)
    {
        // The enum name is the key, so renaming a member detaches it from its stored count. An
        // achievement with no entry reads as 0.
        return achConfigFile.GetAsInt(achValue.ToString());
    }
}
