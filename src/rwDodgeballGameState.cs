/*
 * Runs the dodgeball match phase, which the field can pause: beginning starts a round and
 * activates the win condition, and the state stays active until that condition reports game over.
 */
using UnityEngine;

public class rwDodgeBallGameState : rwGameState
{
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
