/*
 * Runs a free-for-all round. The round ends once at most one roster player remains across all
 * teams, and every spawning player gets an item dropped at their position. Kills score for the
 * killer's current team: plus one for killing a player of another team, minus one for killing a
 * player of their own team.
 */
using UnityEngine;

public class rwGladiatorsMode : rwGameMode
{
    public string spawnItemName = "Magnet";

    protected override void ModeStart()
    {
        base.ModeStart();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        int aliveCount = 0;
        // The roster count runs only while playing and only when the last score entry is new, so
        // it follows a scoring event rather than running every frame.
        if (ScoreKeeper.IsPlaying && ScoreKeeper.IsLastScoreEntryNew())
        {
            Debug.LogFormat("Checking for end of round");
            for (int i = 0; i < ScoreKeeper.teams.Count; i++)
            {
                rwTeam currentTeam = ScoreKeeper.teams[i];
                aliveCount += currentTeam.roster.Count;
            }

            // A total of zero also ends the round, so a final exchange that empties every roster
            // still closes it.
            if (aliveCount <= 1)
            {
                EndRound();
            }
        }
    }

    public override void PlayerSpawnCallback(GameObject playerObj)
    {
        base.PlayerSpawnCallback(playerObj);
        rwPlayer player = playerObj.GetComponent<rwPlayer>();
        if (player)
        {
            SpawnController.SpawnItemAtPosition(spawnItemName, player.transform.position, false);
        }
    }

    public override void OnPlayerDied(int playerId)
    {
    }

    public override void DoEndRoundCleanUp()
    {
        // nothing special
        
    }

    public override string GetModeType()
    {
        return "Free For All";
    }

    public override void OnPlayerDestroyed(rwPlayer destroyedPlayer)
    {
        // The last base to deal damage is credited. A contained rwPlayer is checked first and
        // mapped to its persistent player; otherwise a contained rwPlayerPersistance is used
        // directly.
        rwBase causeOfDeath = destroyedPlayer.GetLastBaseToDamage();
        if (causeOfDeath && (causeOfDeath.HasContainedType<rwPlayerPersistance>() || causeOfDeath.HasContainedType<rwPlayer>()))
        {
            rwPlayerPersistance persistantObject = causeOfDeath.HasContainedType<rwPlayer>() ? causeOfDeath.GetContainedObject<rwPlayer>().GetPersistantPlayer() : causeOfDeath.GetContainedObject<rwPlayerPersistance>();
            // Team IDs are compared, so a kill inside the killer's own team costs a point. This
            // includes a player whose own base dealt the last damage.
            if (persistantObject.CurrentTeamID != destroyedPlayer.TeamId)
            {
                rwGameMode.Instance.OnScore(persistantObject, 1, rwScoreType.UNDEFINED, GetTeamByID(persistantObject.CurrentTeamID));
            }
            else
            {
                rwGameMode.Instance.OnScore(persistantObject, -1, rwScoreType.UNDEFINED, GetTeamByID(persistantObject.CurrentTeamID));

            }
            
        }
        else
        {
            Debug.LogWarningFormat("Player {0} was killed without any responsible parties", destroyedPlayer.name);
        }
    }
}
