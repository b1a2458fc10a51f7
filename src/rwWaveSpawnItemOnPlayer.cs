/*
 * Spawns the named item at the current player at playerIndex and hands it straight to that player.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwWaveSpawnItemOnPlayer : rwWaveEvent
{

    public int playerIndex = 0;
    [HideInInspector]
    public string itemName;

    public override void ExecuteEvent()
    {
        // The event is marked fired first. If the chosen player has no spawned character, the flag
        // is cleared again, so rwWave keeps the event and retries it on later calls. An
        // out-of-range index leaves the event fired.
        base.ExecuteEvent();
        List<rwPlayerPersistance> persistantPlayers = rwPersistantPlayerManager.Instance.GetCurrentPlayers();
        if (playerIndex >= 0 && playerIndex < persistantPlayers.Count)
        {
            if (persistantPlayers[playerIndex].HasCurrentPlayer)
            {
                GameObject spawnedItem = rwStaticLoading.SpawnItem(itemName, persistantPlayers[playerIndex].CurrentPlayer.transform.position);
                // don't use the generic "pickup" because it'll spawn a card!
                persistantPlayers[playerIndex].CurrentPlayer.Pickup(spawnedItem);
            }
            else
            {
                eventHasFired = false;
            }
        }

    }

    public override string GetEventDescription()
    {
        return string.Format("Will spawn {0} on player {1}", itemName, playerIndex);
    }
}
