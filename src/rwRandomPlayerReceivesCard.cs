/*
 * Draws one card for a single player picked at random from every team's persistent players, and
 * fires it to that player's current team.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwRandomPlayerReceivesCard : rwRuleTemplate<rwScoreKeep, rwSlapDeck> {
    public override void Interact( rwScoreKeep to,  rwSlapDeck from) {
        List<rwPlayerPersistance> list = new List<rwPlayerPersistance>();
        for (int i = 0; i < to.teams.Count; i++) {
            List<rwPlayerPersistance> iList = to.teams[i].persistanceList;
            for (int j = 0; j < iList.Count; j++) {
                list.Add(iList[j]);
            }
        }

        // With 5 players idx runs from 0 to 4. With no players idx is 0 and the lookup throws.
        int idx = Random.Range(0, list.Count);

        Debug.Log(string.Format("Random player idx: {0}", idx));

        to.FireSlapCard(list[idx].CurrentTeamID, from.DrawCard(list[idx].CurrentPlayer));

    }
}
