/*
 * Destroys a ball as soon as it enters a trigger.
 */
using UnityEngine;

public class rwBallRespawnRule : rwRuleTemplate<rwBall, rwScoreKeep>{
    override public void InteractTriggerEnter(rwBall ball, rwScoreKeep keeper, Collider c)
    {
        ball.DestroySelf();
    }
}
