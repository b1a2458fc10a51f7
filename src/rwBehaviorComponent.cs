/*
 * Binds a behavior to a target. RunBehavior does nothing until AssignTarget has set a target;
 * after that it reloads the rule cache before running the rule.
 */
using UnityEngine;

public class rwBehaviorComponent<T>: rwBehaviorBase where T : rwBase {
    protected T target;

    virtual protected void CheckRuleCache() {

    }

    virtual protected void RunRule() {

    }

    virtual protected void RunBehavior() {
        if(target != null) {
            CheckRuleCache();
            RunRule();
        }
    }

    public virtual void AssignTarget(T target) {
        this.target = target;
    }
}
