/*
 * When a ball hits a base object that has an originating player, that player is recorded as having
 * touched the ball.
 */
using UnityEngine;

public class rwBallVBase : rwRuleTemplate<rwBall, rwBase> {

    #region virtual methods

    public override void InteractCollisionEnter(rwBall init, rwBase baseObj, Collision col) {
        rwPlayer player = baseObj.GetOriginator();
        if (player != null) {
            init.AddPlayerTouched(player);
        }
    }


    #endregion
}
