/*
 * Tells the game mode a player was destroyed, then runs the base rule's Interact.
 */
using UnityEngine;

public class rwPlayerDestroyedRule : rwRuleTemplate<rwPlayer, rwGameMode>
{
    public override void Interact(rwPlayer from, rwGameMode to)
    {
        to.OnPlayerDestroyed(from);
        base.Interact(from, to);
    }
}
