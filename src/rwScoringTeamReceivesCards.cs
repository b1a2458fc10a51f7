/*
 * After a score, deals cards from the deck to teams chosen from the last score history entry; each
 * player in a chosen team draws one card, which is fired to that team.
 */
using System.Collections.Generic;
public class rwScoringTeamReceivesCards : rwRuleTemplate<rwScoreKeep, rwSlapDeck>
{
    public override void Interact(rwScoreKeep to, rwSlapDeck from)
    {
        rwScoreHistoryEntry lastScore = to.LastScoreHistory();
        // The team is looked up from the scorer's player id, then compared with the entry's own
        // scoringTeamID.
        int scoringTeamID = to.GetTeamIdFromPlayerId(lastScore.playerId);

        for (int i = 0; i < to.teams.Count; ++i)
        {
            // When they agree, only the scorer's team gets cards; when they differ, every team
            // other than the scorer's does. With the scorer on team 1 and the entry saying 1, team
            // 1 draws; if the entry says 2, all teams but 1 draw.
            if (scoringTeamID == lastScore.scoringTeamID &&
                to.teams[i].TeamId == scoringTeamID)
            {
                List<rwPlayerPersistance> scoringTeamPlayers = to.teams[i].persistanceList;
                for (int j = 0; j < scoringTeamPlayers.Count; ++j)
                {
                    to.FireSlapCard(to.teams[i].TeamId, from.DrawCard(scoringTeamPlayers[j].CurrentPlayer));
                }
            }
            else if (scoringTeamID != lastScore.scoringTeamID &&
                to.teams[i].TeamId != scoringTeamID)
            {
                List<rwPlayerPersistance> scoringTeamPlayers = to.teams[i].persistanceList;
                for (int j = 0; j < scoringTeamPlayers.Count; ++j)
                {
                    to.FireSlapCard(to.teams[i].TeamId, from.DrawCard(scoringTeamPlayers[j].CurrentPlayer));
                }
            }
        }
    }
}
