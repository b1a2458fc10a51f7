/*
 * Each frame, runs the ball rule from the target ball's rule master against that ball. It does
 * nothing while no target or rule is set.
 */
using UnityEngine;

public class rwBallBehaviorBase : rwBehaviorComponent<rwBall> {

    #region instance vars

    rwRuleTemplate<rwBallBehaviorBase, rwBall> rule;
    #endregion

    #region mono methods
    void Update() {
        RunBehavior();
    }
    #endregion

    #region cache loaders
    protected override void CheckRuleCache() {
        // The rule is looked up on every run, so a rule change takes effect on the next frame.
        rule = target.ruleMaster.GetRuleTemplate<rwBallBehaviorBase, rwBall>();
    }
    #endregion

    #region implimented methods
    protected override void RunRule() {
        if (rule != null) {
            rule.Interact(this, target);
        }
    }

    #endregion
}
