/*
 * A rule for one pair of types, such as <rwPlayer,rwBall>. Every interaction does nothing here, so
 * each rule overrides only the ones it handles. A rule master keeps one rule of each pair active:
 * SetActiveAndDeactivateOthers ends the other rules of the pair on the master's object and begins
 * this one. A rule switched on with a time limit counts it down each frame in game time and then
 * hands the pair back to its default rule, once.
 */
using UnityEngine;

public class rwRuleTemplate<TA, TB> : ruleBase
{
    // the master that last switched this rule on, which also takes it back when its time is up
    protected rwRuleMaster master;

    public virtual void Interact(TA a, TB b)
    {
    }

    public virtual void Interact(TA a, TB b, Vector3 direction)
    {
    }

    public virtual void InteractCollisionEnter(TA a, TB b, Collision col)
    {
    }

    public virtual void InteractCollisionStay(TA a, TB b, Collision col)
    {
    }

    public virtual void InteractCollisionLeave(TA a, TB b, Collision col)
    {
    }

    public virtual void InteractTriggerEnter(TA a, TB b, Collider col)
    {
    }

    // a rule that declares its own Update ticks its own time limit instead
    void Update()
    {
        UpdateTimeLimits(rwGameTime.DeltaTime);
    }

    void OnEnable()
    {
        // lets the master on this object see rules added after it first looked
        rwRuleMaster ownMaster = GetComponent<rwRuleMaster>();
        if (ownMaster)
        {
            ownMaster.MarkRulesChanged();
        }
    }

    public override void SetActiveAndDeactivateOthers(rwRuleMaster master, float timeLimit = 0f)
    {
        base.SetActiveAndDeactivateOthers(master, timeLimit);
        this.master = master;

        rwRuleTemplate<TA, TB>[] pairRules = master.GetComponents<rwRuleTemplate<TA, TB>>();
        for (int i = 0; i < pairRules.Length; ++i)
        {
            if (pairRules[i] != this)
            {
                master.StopRule(pairRules[i]);
            }
        }

        master.StartRule(this);
    }

    protected override void RevertRule()
    {
        // clearing the limit makes the revert happen once
        timeLimit = 0f;

        rwRuleMaster revertTo = master ? master : GetComponent<rwRuleMaster>();
        if (revertTo)
        {
            revertTo.RevertToDefault(this);
        }
    }
}
