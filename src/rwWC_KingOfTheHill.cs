/*
 * Win condition that only advances the game clock on each interaction.
 */
using UnityEngine;

public class rwWC_KingOfTheHill : rwRuleTemplate<rwWinCondition, rwScoreKeep>
{
    override public void Interact(rwWinCondition winCondition, rwScoreKeep scoreKeep)
    {
        winCondition.IncTime();
    }
}
