/*
 * The score keeper's input layer for the match. Its actions are those of the connected players;
 * each persistent (non-AI) player's actions, matched by player id, are handed to the avatar that
 * player currently controls, again whenever a new avatar appears or the device is connected anew.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class rwGameInputLayer : rwInputLayer
{
    // the avatar each player id was last handed its actions to
    protected Dictionary<int, rwPlayer> handedPlayers = new Dictionary<int, rwPlayer>();

    public override void InitLayer(List<rwInputDevice> currentInputs)
    {
        base.InitLayer(currentInputs);

        handedPlayers.Clear();
        HandOutActions();
    }

    public override bool DeviceAdded(Player additionalDevice, int index)
    {
        bool added = base.DeviceAdded(additionalDevice, index);
        if (added)
        {
            handedPlayers.Remove(additionalDevice.id);
            HandOutActions();
        }
        return added;
    }

    public override bool DeviceRemoved(Player device, int index)
    {
        handedPlayers.Remove(device.id);
        return base.DeviceRemoved(device, index);
    }

    public override void ProcessInput()
    {
        if (!CanReceive())
        {
            return;
        }

        base.ProcessInput();
        HandOutActions();
    }

    protected void HandOutActions()
    {
        rwPersistantPlayerManager playerManager = rwPersistantPlayerManager.Instance;
        if (playerManager == null)
        {
            return;
        }

        List<rwPlayerPersistance> players = playerManager.GetCurrentPlayers();
        for (int i = 0; i < players.Count; ++i)
        {
            rwPlayerPersistance persistance = players[i];
            if (persistance == null || persistance.IsAIControlled || !persistance.HasCurrentPlayer || persistance.CurrentPlayer == null)
            {
                continue;
            }

            rwPlayerActions playerActions = GetActionsByID(persistance.PlayerID);
            if (playerActions == null)
            {
                continue;
            }

            rwPlayer handedTo;
            if (handedPlayers.TryGetValue(persistance.PlayerID, out handedTo) && handedTo == persistance.CurrentPlayer)
            {
                continue;
            }

            persistance.CurrentPlayer.SetActions(playerActions);
            handedPlayers[persistance.PlayerID] = persistance.CurrentPlayer;
        }
    }
}
