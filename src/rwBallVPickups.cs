/*
 * Passes a ball's collision enter and stay events with a pickup on to the pickup's own handlers,
 * with the ball and collision unchanged.
 */
using UnityEngine;

public class rwBallVPickups : rwRuleTemplate<rwBall, rwPickup> {

    #region virtual methods
    public override void InteractCollisionEnter(rwBall init, rwPickup pickup, Collision col) {
        pickup.OnPickupCollisionEnter(init,col);
    }

    public override void InteractCollisionStay(rwBall init, rwPickup pickup, Collision col) {
        pickup.OnPickupCollisionStay(init, col);
    }
    #endregion
}
