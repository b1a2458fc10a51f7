/*
 * Activates the named rule template through the global rule master, passing timeLimit, when the
 * event's wave second arrives.
 */
using UnityEngine;

public class rwWaveChangeRuleEvent : rwWaveEvent
{
    public string ruleName;
    public float timeLimit = 0.0f;
    public override void ExecuteEvent()
    {
        rwPersistanceManager.Global().ruleMaster.SetActivateTemplate(ruleName, timeLimit);
        base.ExecuteEvent();
    }

    public override string GetEventDescription()
    {
        return string.Format("Will Activate Rule {0}", ruleName);
    }
}
