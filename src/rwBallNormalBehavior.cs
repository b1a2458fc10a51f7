/*
 * Ball behavior rule whose Interact does nothing, so balls get no per-frame behavior from it.
 */
using UnityEngine;

public class rwBallNormalBehavior : rwRuleTemplate<rwBallBehaviorBase, rwBall> {
    public override void Interact(rwBallBehaviorBase init, rwBall bumper) {
        
    }
}
