/*
 * Gives every player on every team one card: a card is drawn against each persistent player's
 * current avatar and fired to that player's team.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwAllPlayersReceiveCardRule : rwRuleTemplate<rwScoreKeep, rwSlapDeck> {
    public override void Interact(rwScoreKeep to, rwSlapDeck from) {

        for (int i = 0; i < to.teams.Count; i++) {
            List<rwPlayerPersistance> list = to.teams[i].persistanceList;
            for (int j = 0; j < list.Count; j++) {
                to.FireSlapCard(to.teams[i].TeamId, from.DrawCard(list[j].CurrentPlayer));
            }
        }
    }
}
