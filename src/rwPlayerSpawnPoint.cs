/*
 * Spawn point for players only. Requests wait in a per-player info list that stays index-aligned
 * with the base spawn and callback queues. Requests arrive through PlayerEnqueue and count down
 * their delay in UpdateFunc. Spawn pops all three queues together, builds the player and, when one
 * is free, hands it to a controller drop bot for the arrival. The point takes the ID of each
 * player it spawns, and CanPlayerSpawn and PriorityFor then favor that player over team matching.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwPlayerSpawnPoint : rwSpawnPoint
{
    public int teamIndex;
    /// <summary>
    /// Entry i describes the same request as entry i of spawnQueue and callbackQueue, so they must
    /// be added and removed together.
    /// </summary>
    List<PlayerAdditonalInfo> additonalInfoQueue = new List<PlayerAdditonalInfo>();
    /// <summary>
    /// Stays -1 until the first spawn here, so the point accepts by team until it is claimed.
    /// </summary>
    public int playerId = -1;

    /// <summary>
    /// The loop returns after the first entry with time left, so only one queued delay counts down
    /// per frame. Later entries wait until earlier ones reach zero.
    /// </summary>
    public override void UpdateFunc()
    {
        base.UpdateFunc();
        for (int i = 0; i < additonalInfoQueue.Count; i++)
        {
            PlayerAdditonalInfo info = additonalInfoQueue[i];
            if(info.spawnDelay > 0)
            {
                info.spawnDelay -= rwGameTime.DeltaTime;
                additonalInfoQueue[i] = info;
                return;
            }
        }
    }

    protected override GameObject Spawn()
    {
        //pop spawn delay data of the arrays so that data is aligned with spawn queue 
        PlayerAdditonalInfo info = additonalInfoQueue[0];
        // Only the head is checked. A delayed head blocks the queue and leaves all three queues
        // untouched.
        if (info.spawnDelay > 0)
        {
            return null;
        }
        additonalInfoQueue.RemoveAt(0);
        spawnQueue.Dequeue();
        rwSpawnController.SpawnCallback cb = callbackQueue.Dequeue();

        // The request has already been dequeued here, so a player who is still alive loses this
        // spawn request.
        if (info.persistance.HasCurrentPlayer)
        {
            Debug.LogErrorFormat("Attempting to spawn player for {0} who already has a player?", info.playerId);
            return null;
        }

        //find drop bot
        rwSpawnDropBot dropBot = parentController.GetFreeDropBot();
        // Without a drop bot the player appears 1 m above the point instead of at the bot's arc
        // height.
        float arcHeight = dropBot == null ? 1 : dropBot.ArcHeight();

        //create player
        GameObject newPlayer = rwStaticLoading.InstantiateInPool(rwPoolType.PLAYERS, info.persistance.playerGameObjectPrefab, transform.position + Vector3.up * arcHeight, transform.rotation, null);
        rwPlayer player = newPlayer.GetComponent<rwPlayer>();

        playerId = info.playerId;
        player.SetPersistance(info.persistance);

        // Faces the player toward the world origin at the player's own height.
        player.SetSpawnLookAt(Vector3.zero + Vector3.up * player.transform.position.y);

        if (dropBot)
        {
            // Cleared before OnSpawn when a drop bot will carry the player in.
            player.spawnEffect = null;
        }

        player.OnSpawn();
        if (dropBot)
        {
            dropBot.StartDrop(player, transform.position, player.GetSpawnOrientation());
        }

        player.SetSpawnLocation(transform.position + Vector3.up);

        if (cb != null)
        {
            cb(newPlayer);
        }

        player.IncrementEvent(rwEventType.RESPAWNED);

        return newPlayer;
    }

    public void PlayerEnqueue(GameObject obj, rwPlayerPersistance persist, rwSpawnController.SpawnCallback callback, float delay = 0)
    {
        // A player who already has a pending request here is ignored, along with the new delay and
        // callback.
        for(int i = 0; i < additonalInfoQueue.Count; i++)
        {
            if(additonalInfoQueue[i].playerId == persist.PlayerID)
            {
                return;
            }
        }

        PlayerAdditonalInfo info = new PlayerAdditonalInfo();
        info.playerId = persist.PlayerID;
        info.spawnDelay = delay;
        info.persistance = persist;
        additonalInfoQueue.Add(info);

        spawnQueue.Enqueue(obj);
        callbackQueue.Enqueue(callback);
    }

    /// <summary>
    /// Always false, so the generic FindBestSpawnPoint never picks a player point. Players go
    /// through CanPlayerSpawn.
    /// </summary>
    public override bool CanSpawn(GameObject prefab)
    {
        return false;
    }

    public override int PriorityFor(GameObject prefabCheck, int objID = -1)
    {
        // Returns 0 instead of the configured priority for the last player spawned here.
        if (objID == playerId && playerId >= 0)
        {
            return 0;
        }
        return priority;
    }

    /// <summary>
    /// Prefabs without rwPlayer are refused. An unclaimed point matches by team index and a claimed
    /// point matches only its player ID.
    /// </summary>
    public bool CanPlayerSpawn(GameObject prefab, int playerId, int teamIndex)
    {
        bool bCanSpawn = false;
        rwPlayer player = prefab.GetComponent<rwPlayer>();
        if (player != null && this.playerId < 0)
        {
            bCanSpawn = teamIndex == this.teamIndex;
        }
        else if (player != null && this.playerId >= 0)
        {
            bCanSpawn = playerId == this.playerId;
        }
        return bCanSpawn;
    }
}
