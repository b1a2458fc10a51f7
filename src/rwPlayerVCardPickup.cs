/*
 * A player touching a card pickup draws its card only if the persistent player can receive cards;
 * otherwise the pickup is left as it was.
 */
using UnityEngine;
public class rwPlayerVCardPickup : rwRuleTemplate<rwPlayer, rwSlapCardPickup>
{
    public override void InteractCollisionEnter(rwPlayer init, rwSlapCardPickup pickup, Collision col)
    {
        if (init.GetPersistantPlayer().CanReceiveCards())
        {
            init.IncrementEvent(rwEventType.PICKUP_CARD);
            init.GetPersistantPlayer().DrawCard(pickup.cardToObtain);
            pickup.cardToObtain.SpawnModIndicator(init, pickup.transform.position);
            // Cleared after the draw and the indicator spawn, which both still use it, and before
            // the pickup is consumed and destroyed.
            pickup.cardToObtain = null;
            rwAudioMaster.PlayClip(rwCueName.COLLECT_CARD, init, 0);
            pickup.Consumed();
            pickup.DestroySelf();
        }
    }
}
