/*
 * Drives the trophy-troubles match phase, which the field can pause: beginning starts a round and
 * activates the win condition, and the state stays active until that condition reports game over.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwTrophyTroublesGameState : rwGameState
{

	public List<GameObject> objectsToActivate = new List<GameObject>();

	void Update()
	{
		UpdateGameState();
	}

	// Use this for initialization
	void Start()
	{
        bIsFeildPauseable = true;
	}

    protected override bool StateBegin()
    {
		parentMode.StartRound();
		parentMode.WinCondition.ActivateWinCondition();
		return base.StateBegin();
    }

    protected override bool StateActive()
    {
        return parentMode.WinCondition.IsGameOver();
    }

    protected override bool StateEnd()
    {
        return base.StateEnd();
    }
}
