/*
 * Kicks a ball the player collides with, counting KICK_BALL each time and BALL_HEADER when the
 * player is off the ground; staying in contact does nothing.
 */
using UnityEngine;

public class rwPlayerKickBallRule : rwRuleTemplate<rwPlayer, rwBall>
{
    public override void InteractCollisionEnter(rwPlayer p, rwBall b, Collision col)
    {
        p.IncrementEvent(rwEventType.KICK_BALL);
        if (p.IsTouchingGround() == false)
        {
            p.IncrementEvent(rwEventType.BALL_HEADER);
        }
        Vector3 playerMoveDir = p.LastMoveDir;
        ContactPoint point = col.contacts[0];
       
        // Both impulses act at the first contact point; with a zero LastMoveDir the normalized
        // direction is zero, leaving only the upward kick.
        b.AddForceAtPosition(playerMoveDir.normalized * p.GetKickForce, point.point, ForceMode.Impulse);
        b.AddForceAtPosition(Vector3.up * p.GetVerticalKickImpactVBall, point.point, ForceMode.Impulse);
    }

    public override void InteractCollisionStay(rwPlayer p, rwBall b, Collision col)
    {
    }
}
