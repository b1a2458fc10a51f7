/*
 * Drives the victory-ball match phase, which the field can pause. Its objectsToActivate are hidden
 * in Start and shown when the phase begins, after the round starts and the win condition
 * activates. The state stays active until that condition reports game over.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwVictoryBallState : rwGameState
{

	public List<GameObject> objectsToActivate = new List<GameObject>();

	void Update()
	{
		UpdateGameState();
	}

	// Use this for initialization
	void Start()
	{
		SetObjectsActive (false);
        bIsFeildPauseable = true;
	}

	private void SetObjectsActive(bool bValue) {
		for (int i = 0; i < objectsToActivate.Count; i++) {
			objectsToActivate[i].SetActive(bValue);
		}
	}

    protected override bool StateBegin()
    {
		parentMode.StartRound();
		parentMode.WinCondition.ActivateWinCondition();
		SetObjectsActive (true);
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
