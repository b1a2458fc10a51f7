/*
 * Runs a dodgeball round. At mode start it swaps the normal ball spawn points for override points
 * and sets the first ball type's spawn count from the player count. At round start it stacks laser
 * fences between two node objects. While the round runs, each spawned player is handed an item, a
 * player death scores a kill for every team not containing the victim, and destroyed balls are
 * respawned. Kill logging remembers the last killer/killed pair to spot kills that land close
 * together, and sudden death restores the original spawn points and picks an odd ball count.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwDodgeballGameMode : rwGameMode {

    public GameObject NodeALocation;
    public GameObject NodeBLocation;
    public GameObject caughtTextPrefab;
    public string fenceItemName = "LaserFence";
    /// <summary>
    /// Written in ModeStart and again in PrepForSuddenDeath.
    /// </summary>
    private int desiredBallCount;
    public List<rwSpawnPoint> ballOverrideSpawnPoints;

    public int fenceStackCount = 3;
    public int minDodgeballSpawnCount = 2;

    public string spawnItemName = "Magnet";

    /// <summary>
    /// Player IDs from the most recent logged kill; -1 until a kill has been recorded.
    /// </summary>
    int lastPlayerKillerID = -1;
    int lastPlayerKilledID = -1;
    float lastKillGametime = 0.0f;

    protected override void ModeStart()
    {
        base.ModeStart();

        // Ball spawn points are disabled before the overrides are added, so the overrides are not
        // switched off with them; PrepForSuddenDeath undoes both steps.
        SpawnController.DisableSpawnPoints<rwBallSpawnPoint>();
        for (int i = 0; i < ballOverrideSpawnPoints.Count; i++)
            SpawnController.AddSpawnPoint(ballOverrideSpawnPoints[i]);
        rwBallTypeSpawnInfo dbSpawn = ScoreKeeper.GetBallSpawnInfo(ballTypes[0]);

        if (dbSpawn != null)
        {
            // At least minDodgeballSpawnCount balls: with 1 player and the default of 2 this gives
            // 2, and with 4 players it gives 4.
            desiredBallCount = dbSpawn.spawnCount = Mathf.Max(rwPersistantPlayerManager.Instance.GetPlayerCount(), minDodgeballSpawnCount);
        }


    }
    protected override void OnStart()
    {
        base.OnStart();

        // Fence i is raised by i node heights along the fence's up axis, so with the default of 3,
        // fences sit at 0, 1 and 2 heights above the nodes.
        for (int i = 0; i < fenceStackCount; i++)
        {
            var fenceObj = rwStaticLoading.SpawnItem(fenceItemName, transform.position);
            var fenceComponent = fenceObj.GetComponent<rwLaserFence>();

            fenceComponent.SetNodeALocation(NodeALocation.transform.position + fenceComponent.transform.up * fenceComponent.nodeB.GetHeight() * i);
            fenceComponent.SetNodeBLocation(NodeBLocation.transform.position + fenceComponent.transform.up * fenceComponent.nodeB.GetHeight() * i);
        }
    }

    public override void CheckGameEndAch()
    {
        base.CheckGameEndAch();

        var playerList = rwPersistanceManager.PlayerManager.GetCurrentPlayers();
        for (int i =0; i < playerList.Count; i++)
        {
            // A player qualifies with at least one win and a dodgeball kill total no higher than
            // the achievement's stored count.
            if (playerList[i].GetEventGameTotal(rwEventType.WIN) >= 1 && playerList[i].GetEventGameTotal(rwEventType.DODGEBALL_KILL) <= rwPersistanceManager.Achievements.GetCountFor(pcAchievements.ACH_PACIFIST))
            {
                rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_PACIFIST);
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;

        Gizmos.DrawSphere(NodeALocation.transform.position, 1f);
        Gizmos.DrawSphere(NodeBLocation.transform.position, 1f);
    }

    protected override string HumanReadableModeName { get { return "Dodgeball"; } }


    public override void PlayerSpawnCallback(GameObject playerObj)
    {
        base.PlayerSpawnCallback(playerObj);
        var playerComponent = playerObj.GetComponent<rwPlayer>();
        if (playerComponent)
        {
            // The item spawns at the player's position and is picked up at once; if spawning
            // fails, the error is logged and the player gets nothing.
            var spawnObj = SpawnController.SpawnItemAtPosition(spawnItemName, playerComponent.transform.position,false);
            if (spawnObj)
            {
                playerComponent.Pickup(spawnObj);
            }
            else
            {
                Debug.LogErrorFormat("Failed to spawn blunderbuss for player {0}", playerObj.name);
            }
        }
       
    }


    public override void OnPlayerDestroyed(rwPlayer destroyedPlayer)
    {

        // Checked before the game-over test, so this unlock can happen after the game has ended.
        if (destroyedPlayer.LastDamageType() == rwDamageType.LASER_FENCE)
        {
            rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_FENCED_IN);
        }

        if (WinCondition.IsGameOver())
            return;

        // Each team without the victim scores 1. With two teams, only the opposing team scores;
        // with three, both other teams score. The originator is the player inside the last
        // damaging base, otherwise that base cast to a persistent player, which is null when the
        // cast fails or no base exists.
        var list = ScoreKeeper.GetTeamList();
        for(int i = 0; i < list.Count; i++)
        {
            if (!list[i].HasPlayer(destroyedPlayer))
            {
                rwBase killer = destroyedPlayer.GetLastBaseToDamage();
                var originator = killer && killer.HasContainedType<rwPlayer>() ? killer.GetContainedObject<rwPlayer>().GetPersistantPlayer() : killer as rwPlayerPersistance;
                OnScore(originator, 1, rwScoreType.DODGEBALL_KILL, list[i]);

               
            }
        }


    }


    public override void OnEventTriggered(rwEventType inEvent, rwBase eventInstigator)
    {
        // Only catch events with an instigator spawn the pooled caught text, placed at the
        // instigator.
        if (inEvent == rwEventType.DOGEBALL_CATCH && eventInstigator)
        {
            rwStaticLoading.InstantiateInPool(rwPoolType.VFX, caughtTextPrefab, eventInstigator.transform.position,Quaternion.identity);
        }
    }

    public override void BallDestroyedCallback(rwBall destroyedBall)
    {
        base.BallDestroyedCallback(destroyedBall);
        if (!WinCondition.IsGameOver())
        {
            // Outside sudden death a ball always comes back. In sudden death it comes back only
            // while the game is tied and the score keeper is playing. The new ball reuses the
            // destroyed ball's ID.
            if (!isInSuddenDeath || (isInSuddenDeath && WinCondition.IsGameTied() && ScoreKeeper.IsPlaying))
            {
                ScoreKeeper.SpawnBall(ballTypes[0], destroyedBall.BallID);
            }
        }
    }

    public virtual int GetModeDifficulty()
    {
        return 3;
    }

    public override void PrepForSuddenDeath()
    {
        // Overrides are removed before the disabled points are reverted, and the list is then
        // cleared, so a second call has no overrides left to remove.
        for (int i = 0; i < ballOverrideSpawnPoints.Count; i++)
            SpawnController.RemoveSpawnPoint(ballOverrideSpawnPoints[i]);

        SpawnController.RevertDisabledSpawnPoints();
        ballOverrideSpawnPoints.Clear();
        base.PrepForSuddenDeath();
        desiredBallCount = rwPersistanceManager.PlayerManager.GetPlayerCount();
        // Forces an odd count: 4 players gives 3, and 5 players gives 5.
        if (desiredBallCount % 2 == 0) desiredBallCount--;
        shouldBlockPlayerRespawn = false;
    }

    public override rwEventType ScoreType
    {
        get
        {
            return rwEventType.DODGEBALL_KILL;
        }
    }


    /// <summary>
    /// Resolves both sides to persistent players. When two kills land less than 0.1 s apart and
    /// share a player, it unlocks an achievement. Example: A kills B at 10.00, then B kills C at
    /// 10.05; the new killer matches the last killed, so it unlocks.
    /// </summary>
    public override void LogKill(rwBase originator, rwCharacter killed)
    {
        rwPlayerPersistance killerT = null;
        rwPlayerPersistance killedT = null;
        if (originator.HasContainedType<rwPlayer>())
            killerT = originator.GetContainedObject<rwPlayer>().GetPersistantPlayer();
        else if (originator.HasContainedType<rwPlayerPersistance>())
            killerT = originator.GetContainedObject<rwPlayerPersistance>();

        if (killed.HasContainedType<rwPlayer>())
            killedT = killed.GetContainedObject<rwPlayer>().GetPersistantPlayer();
        else if (killed.HasContainedType<rwPlayerPersistance>())
            killedT = killed.GetContainedObject<rwPlayerPersistance>();

        // If either side cannot be resolved, nothing is recorded.
        if(killedT != null && killerT != null)
        {
            if ((WinCondition.GetGameTime() - lastKillGametime) >= 0.1f)
            {
                lastKillGametime = WinCondition.GetGameTime();
                lastPlayerKilledID = killedT.PlayerID;
                lastPlayerKillerID = killerT.PlayerID;
                Debug.LogFormat("Establishing new Kill/Killed format: {0} & {1}", lastPlayerKilledID, lastPlayerKillerID);
            }
            else
            {
                int newDuderId = killedT.PlayerID;
                int newKillerId = killerT.PlayerID;
                Debug.LogFormat("Checking {0}&{1} against {2}&{3}", newDuderId, newKillerId, lastPlayerKilledID, lastPlayerKillerID);
                if (newDuderId == lastPlayerKilledID || newKillerId == lastPlayerKillerID || newDuderId == lastPlayerKillerID || newKillerId == lastPlayerKilledID)
                {
                    rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_TOGETHER_FOREVER);
                }
                // Both branches store the newest pair and time, so the 0.1 s window always counts
                // from the latest kill.
                lastKillGametime = WinCondition.GetGameTime();
                lastPlayerKilledID = killedT.PlayerID;
                lastPlayerKillerID = killerT.PlayerID;
            }
        }
    }
}
