/*
 * Picks up a pickup only when both the pickup and the player allow it.
 */
using UnityEngine;

public class rwPlayerVPickups : rwRuleTemplate<rwPlayer, rwPickup>
{
    public override void InteractCollisionEnter(rwPlayer p, rwPickup b, Collision col)
    {
        if (b.CanPickup && p.CanPickup())
        {
            p.Pickup(b.gameObject);
        }
    }
}
