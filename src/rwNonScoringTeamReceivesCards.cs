/*
 * After a score, hands one card to each player on the chosen teams, chosen from the last score
 * history entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwNonScoringTeamReceivesCards : rwRuleTemplate<rwScoreKeep, rwSlapDeck> {

    public override void Interact(rwScoreKeep to, rwSlapDeck from) {

        rwScoreHistoryEntry ent = to.LastScoreHistory();
        int scoringTeamID = to.GetTeamIdFromPlayerId(ent.playerId);

        for (int i = 0; i < to.teams.Count; i++) {
            // If the scorer's team matches the entry's scoringTeamID, every other team gets cards;
            // otherwise only the scorer's own team does. For example, a scorer on team 1 with
            // entry team 1 serves teams 0 and 2, but with entry team 0 only team 1 gets cards.
            if (scoringTeamID == ent.scoringTeamID && to.teams[i].TeamId != scoringTeamID) {
                List<rwPlayerPersistance> list = to.teams[i].persistanceList;
                for (int j = 0; j < list.Count; j++) {
                    to.FireSlapCard(to.teams[i].TeamId, from.DrawCard(list[j].CurrentPlayer));
                }
            }
            else if (scoringTeamID != ent.scoringTeamID && to.teams[i].TeamId == scoringTeamID) {
                List<rwPlayerPersistance> list = to.teams[i].persistanceList;
                for (int j = 0; j < list.Count; j++) {
                    to.FireSlapCard(to.teams[i].TeamId, from.DrawCard(list[j].CurrentPlayer));
                }
            }
        }
    }
}
