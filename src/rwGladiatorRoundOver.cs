/*
 * Extends the halfway reset between gladiator rounds. After the base reset, it respawns with a
 * zero argument every persisted player slot that has no current player, then clears any balls
 * still in play.
 */
using UnityEngine;

public class rwGladiatorRoundOver : rwGameRoundOver
{
	protected override void HalfwayReset() {
		base.HalfwayReset();

		ResetGladiators();

		if(parentMode.ScoreKeeper.balls.Count > 0) {
			parentMode.ScoreKeeper.ClearAllBalls();
		}
	}

	public void ResetGladiators() {
		for(int i = 0; i < parentMode.ScoreKeeper.teams.Count; i++) {
			rwTeam team = parentMode.ScoreKeeper.teams[i];
			for(int j = 0; j < team.persistanceList.Count; j++) {
				rwPlayerPersistance persist = team.persistanceList[j];
				if (!persist.HasCurrentPlayer) {
					parentMode.SpawnPlayer(persist.PlayerID, 0.0f);
				}
			}
		}
	}
}
