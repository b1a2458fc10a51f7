/*
 * Each frame, runs the field eye rule from the target eye's rule master against that eye.
 */
using UnityEngine;

public class rwFeildEyeBehavior : rwBehaviorComponent<rwFeildEye> {
    #region instance vars
    rwRuleTemplate<rwFeildEyeBehavior, rwFeildEye> rule;
    #endregion

    #region mono methods
    void Update() {
        RunBehavior();
    }
    #endregion

    #region cache loaders
    protected override void CheckRuleCache() {
        // The rule is loaded once and kept while it is non-null, so a later change in the rule
        // master is not picked up.
        if (rule == null) { rule = target.ruleMaster.GetRuleTemplate<rwFeildEyeBehavior, rwFeildEye>(); }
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
