/*
 * Card rule whose Interact does nothing, so no cards are handed out.
 */
using UnityEngine;

public class rwNoCardsRule : rwRuleTemplate<rwScoreKeep, rwSlapDeck> {
    	public override void Interact( rwScoreKeep to,  rwSlapDeck from) {
		
	}
}
