/*
 * Runs a wave-based match phase that the field can pause. Each active frame advances the current
 * wave by rwGameTime.DeltaTime and ends the round when that wave is over; the state finishes once
 * the win condition reports game over.
 */
using UnityEngine;

public class rwKingOfTheHillState : rwGameState
{
	[Tooltip("The controller that handles actvating each successive wave")]
	public rwWaveController waveController;

	private rwBall targetBall;

	// Use this for initialization
	void Start()
	{
        bIsFeildPauseable = true;
	}

	public float SecondsRemainingInWave() {
		return waveController.GetCurrentWaveSecondsRemaining();
	}

    protected override bool StateBegin()
    {
		parentMode.StartRound();
		parentMode.WinCondition.ActivateWinCondition();
		return base.StateBegin();
    }

    protected override bool StateActive()
    {
		waveController.ProcessCurrentWave(rwGameTime.DeltaTime);
		if (waveController.IsCurrentWaveOver())
		{
			parentMode.EndRound();
		}
		return parentMode.WinCondition.IsGameOver();
    }

	public override bool InterruptWith(rwGameState tempState) {
		// When the wave controller cannot activate a wave for the current round, the interruption
		// is refused and the match is decided instead: team index 0 is placed first and declared
		// the winner, and team 1 is placed last.
		if (!waveController.SetWaveActive(parentMode.Round)) {
			parentMode.WinCondition.ClearStandings();
			parentMode.WinCondition.AddStanding(0, parentMode.ScoreKeeper.GetTeamByIndex(0));
			parentMode.WinCondition.AddStandingLast(parentMode.ScoreKeeper.GetTeamByIndex(1));
			parentMode.WinCondition.DeclareGameOverSingle(parentMode.ScoreKeeper.GetTeamByIndex(0));
			return false;
		}
		return base.InterruptWith (tempState);
	}
}
