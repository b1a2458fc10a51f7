/*
 * Asks the spawn controller to spawn the named item at this object's position, through the spawn
 * bot when useSpawnBot is set.
 */
using UnityEngine;

public class rwWaveSpawnItem : rwWaveEvent
{
    [HideInInspector]
    public string itemName;

    public bool useSpawnBot = true;

    public override void ExecuteEvent()
    {
        rwGameMode.Instance.SpawnController.SpawnItemAtPosition(itemName, this.transform.position, useSpawnBot);
        base.ExecuteEvent();
    }

    public override string GetEventDescription()
    {
        return string.Format("Spawns {0} at the game object's position", itemName);
    }
}
