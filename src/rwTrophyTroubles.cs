/*
 * Runs a free-for-all mode limited to player teams, spawning a trophy prefab at the world origin
 * each round. The ref bot follows the trophy, but its target is clamped to a circle of
 * maxRefRadius around this object. The camera interest points list the trophy first, then every
 * spawned player. The mode also checks participation, pogo stick, score margin and golden
 * parachute achievements.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwTrophyTroubles : rwGameMode
{
    // RUNNING VARIABLES
    protected rwTrophy trophyObject;

    public float maxRefRadius = 25.0f;

    public GameObject trophyPrefab = null;

    protected override void CheckGameStartAch()
    {
        base.CheckGameStartAch();
        // Reaching the achievement's target count is enough here; the checks at game end require
        // exceeding it.
        if (rwPersistanceManager.PlayerManager.GetInGameCount() >= rwPersistanceManager.Achievements.GetCountFor(pcAchievements.ACH_PARTICIPATION_TROPHY))
        {
            rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_PARTICIPATION_TROPHY);
        }
    }

    public override void CheckGameEndAch()
    {
        base.CheckGameEndAch();
        List<rwPlayerPersistance> currentPlayers = rwPersistanceManager.PlayerManager.GetCurrentPlayers();
        for (int i = 0; i< currentPlayers.Count; i++)
        {
            // Requires a win this game and a jump total strictly above the achievement's target.
            if (currentPlayers[i].GetEventGameTotal(rwEventType.WIN) >= 1 &&
                currentPlayers[i].GetEventGameTotal(rwEventType.JUMP) > rwPersistanceManager.Achievements.GetCountFor(pcAchievements.ACH_POGO_STICK))
            {
                rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_POGO_STICK);
            }
        }

        if (ScoreKeeper.GetMaxScoreDifference() > rwPersistanceManager.Achievements.GetCountFor(pcAchievements.ACH_DA_WUN_PAHCENT))
        {
            rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_DA_WUN_PAHCENT);

        }

    }

    public override rwEventType ScoreType
    {
        get
        {
            return rwEventType.TROPHY_TROUBLES_SCORE;
        }

    }

    public override void StartRound()
    {
        base.StartRound();
        if (trophyPrefab)
        {
            GameObject trophyObj = SpawnController.SpawnPrefabAtPosition(trophyPrefab, Vector3.zero, true);
            trophyObject = trophyObj.GetComponent<rwTrophy>();
        }
    }

    public override Vector3 GetRefTargetLocation(Vector3 currentRefLoc, float hoverHeight)
    {
        // The default target hovers above the world origin, used when there is no state override
        // and no trophy.
        Vector3 targetLoc = Vector3.zero + Vector3.up * hoverHeight;
        if (currentState && currentState.WantsRefPositionOverride())
        {
            targetLoc = currentState.RefPositionOverride(currentRefLoc, hoverHeight);
        }
        else if (trophyObject)
        {
            targetLoc = trophyObject.transform.position + Vector3.up * hoverHeight;
            // The clamp center is this object lifted to the target height, so the clamp is
            // horizontal. With a radius of 25 and the trophy 40 units out, the target is pulled
            // back to 25 units in the same direction.
            Vector3 distFromCenter = transform.position;
            distFromCenter.y = targetLoc.y;
            if (Vector3.Distance(distFromCenter, targetLoc) > maxRefRadius)
            {
                // the ref bot wants to go out of range!
                Vector3 position = (targetLoc - distFromCenter).normalized;
                position *= maxRefRadius;
                targetLoc = distFromCenter + position;
            }
        }


        return targetLoc;

    }

    public override string GetModeType()
    {
        return "Free For All";
    }

    protected override string HumanReadableModeName
    {
        get
        {
            return "Trophy Troubles";
        }

    }

    public virtual int GetModeDifficulty()
    {
        return 2;
    }


    public override List<Vector3> GetModeInterestPoints()
    {
        // The valid-point count is reset, and only entries up to lastValidInterestIndex are
        // returned below.
        lastValidInterestIndex = 0;

        if (trophyObject)
        {
            AddInterestPoint(trophyObject.GetInterestPoint());
        }

        List<rwPlayerPersistance> currentPlayers = rwPersistanceManager.Instance.GetPlayerManager().GetCurrentPlayers();
        for (int i = 0; i < currentPlayers.Count; i++)
        {
            if (currentPlayers[i].HasCurrentPlayer)
            {
                Vector3 playerPos = currentPlayers[i].CurrentPlayer.transform.position;
                AddInterestPoint(playerPos);
            }
        }



        return interestPoints.GetRange(0, lastValidInterestIndex);
    }

    public override void OnPlayerDied(int playerId)
    {
        // The golden parachute requires a game in progress, the dying player as the trophy's last
        // holder, and possession within the last 0.1 seconds.
        if (rwGameMode.Instance != null && rwGameMode.Instance.ScoreKeeper.IsPlaying && trophyObject && trophyObject.GetLastHeldPlayerID() == playerId && trophyObject.TimeSincePossessed <= 0.1f)
        {            
            rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_GOLDEN_PARACHUTE);
        }
        base.OnPlayerDied(playerId);

    }

    private void OnDrawGizmos()
    {
        Color toDraw = Color.red;
        toDraw.a = 0.3f;
        Gizmos.color = toDraw;
        Gizmos.DrawSphere(transform.position, maxRefRadius);
    }

    public override List<rwTeamProfile> GetAllowedTeams()
    {
        List<rwTeamProfile> allTeams = rwStaticLoading.GetAllTeamProfiles();
        // Walks backwards so RemoveAt leaves unvisited indices intact. Non-player team profiles
        // are dropped.
        for (int i = allTeams.Count - 1; i >= 0; i--)
        {
            if (!allTeams[i].isPlayerTeam)
            {
                allTeams.RemoveAt(i);
            }
        }
        return allTeams;
    }
}
