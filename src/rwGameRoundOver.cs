/*
 * Runs the pause between rounds on a single timer, stateTime, shared by all three phases. Begin
 * suspends the win condition and scoring and waits postScoreWipeWait. If there is score history,
 * it shows the score card and uses the card's remaining time as roundResetTime. Active resets
 * players at the halfway mark, and End restarts the round.
 */
using UnityEngine;

public class rwGameRoundOver : rwGameState
{
	protected float stateTime = 0f;
	protected float roundResetTime = 3f;
	public float postScoreWipeWait = 1f;

	protected override bool StateBegin() {
		if (stateTime == 0f) {
			parentMode.WinCondition.SuspendWinCondition();
			parentMode.ScoreKeeper.SetIsPlaying(false);
		}
		
		stateTime += Time.deltaTime;

		if (stateTime >= postScoreWipeWait) {

			if (rwGameMode.Instance.HasScoreHistory())
				roundResetTime = parentMode.ScoreKeeper.DisplayScoreCard(rwGameMode.Instance.GetRoundOverString()).timeRemaining;
			stateTime = 0f;
			return base.StateBegin();
		}
		return false;
	}
		
	protected override bool StateActive() {
		stateTime += Time.deltaTime;
		
		// stateTime is not cleared here, so End resumes from the halfway mark. With roundResetTime
		// 3, Active ends at 1.5 s. From 2.9 s the round restarts while the win condition is
		// inactive, and from 3 s the state finishes once the condition is active.
		if (stateTime >= roundResetTime / 2) {
			HalfwayReset();
			return base.StateActive();
		}
		
		return false;
	}

	protected virtual void HalfwayReset() {
		rwPersistantPlayerManager.Instance.SetPlayerInputRestrictions(rwInputRestrictions.ALL);
		parentMode.ScoreKeeper.ResetPlayers(roundResetTime / 2f);
	}
		
	protected override bool StateEnd() {
		stateTime += Time.deltaTime;

		if (stateTime >= roundResetTime - 0.1f && !parentMode.WinCondition.IsWinConditionActive()) {
			parentMode.StartRound();
			parentMode.WinCondition.ResumeWinCondition();
			return false;
		}

		if (stateTime >= roundResetTime && parentMode.WinCondition.IsWinConditionActive()) {
			stateTime = 0f;
			return base.StateEnd();
		}

		if (parentMode.NeedEndRoundCleanup()) {
			parentMode.DoEndRoundCleanUp();
			return false;
		}

		return false;
	}

	public float GetStateTime() {
		return stateTime;
	}
}
