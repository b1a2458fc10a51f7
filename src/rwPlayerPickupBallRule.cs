/*
 * Lets the player pick up a ball it bumps into, but only while that ball has no parent transform.
 */
using UnityEngine;

public class rwPlayerPickupBallRule : rwRuleTemplate<rwPlayer, rwBall>
{
    public override void InteractCollisionEnter(rwPlayer p, rwBall b, Collision col)
    {
        if (b.transform.parent == null)
        {
            p.Pickup(b.gameObject);
        }
    }
}
