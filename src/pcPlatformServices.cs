/*
 * Base platform layer whose virtual methods do nothing or return false or null until a subclass
 * overrides them. Unity's Start runs OnStart and then the one-time startup, and quitting the
 * application runs the one-time end.
 */
using UnityEngine;

public class pcPlatformServices : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        OnStart();
        PerformOneTimeStartup();
    }

    void OnApplicationQuit()
    {
        PerformOneTimeEnd();
    }

    virtual protected void CreateSDM()
    {

    }

    virtual protected void OnStart()
    {

    }

    virtual public void Init()
    {
        // Must run before Start, so that the save data manager exists by the time a subclass's
        // OnStart uses it.
        CreateSDM();
    }

    virtual public bool IsSupported()
    {
        return false;
    }

    virtual public void UnlockAchievement(pcAchievements cheevo)
    {
        //noop
    }

    virtual public void IncrementStat(string statName, int incAmt)
    {
        //noop
    }

    virtual public void SetRichPresence(string richPresenceText)
    {
        //noop
    }

    virtual public rwSaveDataManager SDM()
    {
        return null;
    }

    virtual public void PerformOneTimeStartup()
    {

    }

    virtual public void PerformOneTimeEnd()
    {

    }

    virtual public void WipeUserData()
    {

    }

    virtual public void DebugUnlockAllAchievements()
    {

    }

}
