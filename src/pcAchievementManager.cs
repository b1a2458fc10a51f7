/*
 * Turns gameplay events into achievement unlocks. The event's type selects which count is compared
 * against a threshold from the config built in Awake, and each match is passed to the platform
 * services layer. Unlock is virtual, so a subclass can change how an unlock is reported.
 */
using UnityEngine;
using SimpleJSON;

public class pcAchievementManager : MonoBehaviour
{
    protected rwAchConfig achConfig;

    // Loaded when the component is added, before the platform's start-up check reads it
    void Awake ()
    {
        //Load in the achivement config
        achConfig = new rwAchConfig();
    }

    public int GetCountFor(pcAchievements ach)
    {
        // Reads from the config created in Awake, so it must not be called before Awake has run.
        return achConfig.GetCountFor(ach);
    }

    public void CheckForAchEventUnlocks(rwEvent eventClass, rwBase instigator = null)
    {
        switch (eventClass.EventType)
        {
            case rwEventType.SCORE:
                // SCORE is the only case compared against the lifetime total; the other counted
                // cases use per-game counts.
                if (eventClass.GetLifetimeTotal() >= GetCountFor(pcAchievements.ACH_NICE))
                {
                    Unlock(pcAchievements.ACH_NICE);
                }
                break;

            case rwEventType.TRAITOR_SCORE:
                if (eventClass.GetGameTotal() >= GetCountFor(pcAchievements.ACH_POBODYS_NERFECT))
                {
                    Unlock(pcAchievements.ACH_POBODYS_NERFECT);
                }
                break;

            case rwEventType.USE_CARD:
                // At most one of the two card achievements unlocks per event, because once the
                // first threshold is met the second is not checked.
                if (eventClass.GetGameTotal() >= GetCountFor(pcAchievements.ACH_USE_IT_OR_LOSE_IT))
                {
                    Unlock(pcAchievements.ACH_USE_IT_OR_LOSE_IT);
                }
                else if (eventClass.GetGameTotal() >= GetCountFor(pcAchievements.ACH_RULES_LAWYER))
                {
                    Unlock(pcAchievements.ACH_RULES_LAWYER);
                }
                break;

            case rwEventType.RESPAWNED:
                // Reads the respawn count from the player manager rather than from the event, and
                // needs strictly more than the threshold.
                if (rwPersistanceManager.PlayerManager.GetGameTotalsFor(rwEventType.RESPAWNED) > GetCountFor(pcAchievements.ACH_THEY_ARE_RISEN_INDEED))
                {
                    Unlock(pcAchievements.ACH_THEY_ARE_RISEN_INDEED);
                }
                break;

            case rwEventType.DOGEBALL_CATCH:
                //Catch single dodgeball
                Unlock(pcAchievements.ACH_CATCH_UP);
                break;

            case rwEventType.HIT_FRIEND_WITH_DASH:
                // Dash hits use a strict greater-than, so with a threshold of 3 the unlock happens
                // on the fourth hit in a game.
                if (eventClass.GetGameTotal() > GetCountFor(pcAchievements.ACH_SCUSE_ME))
                {
                    Unlock(pcAchievements.ACH_SCUSE_ME);
                }
                break;

            case rwEventType.HIT_OTHER_WITH_DASH:
                if (eventClass.GetGameTotal() > GetCountFor(pcAchievements.ACH_DASH_N_SMASH))
                {
                    Unlock(pcAchievements.ACH_DASH_N_SMASH);
                }
                break;

            case rwEventType.DODGEBALL_KILL:
                if (eventClass.GetGameTotal() >= GetCountFor(pcAchievements.ACH_SPLODER))
                {
                    Unlock(pcAchievements.ACH_SPLODER);
                }
                break;
        }
    }

    /// <summary>
    /// Keeps no record of earlier unlocks, so every call is passed on to the platform services.
    /// </summary>
    public virtual void Unlock(pcAchievements inAch)
    {
        rwPersistanceManager.PlatformServices.UnlockAchievement(inAch);
    }
}
