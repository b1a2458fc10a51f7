/*
 * Handles rule entries on behalf of rwAlterEvent by checking and activating the rule template
 * named in "alter_name" on each target's rule master.
 */
using UnityEngine;
using System.Collections.Generic;
//JSON
using SimpleJSON;

public class rwAlterRuleHelper : rwAlterEventHelper {

    /// <summary>
    /// True if any non-null target with a rule master does not yet have the named rule active. An
    /// empty target list gives false, and a target without a rule master is logged and skipped.
    /// </summary>
    public override bool DoesAlterChangeGame(JSONNode data, List<rwBase> targets)
    {
        bool result = false;
        string alterName = string.Empty;
        try {
            alterName = data["alter_name"];
        }
        catch
        {
            Debug.LogError("Could not load card " + data["name"] + " it is invalid");
        }

        for (int i = 0; i < targets.Count; ++i)
        {
            if (targets[i] != null)
            {
                if(targets[i].ruleMaster == null)
                {
                    Debug.LogErrorFormat("{0} HAS NO RULE MASTER?!", targets[i].name);
                }
                else if(!targets[i].ruleMaster.IsRuleActive(alterName))
                {
                    result = true;
                }
            }
        }
        
        return result;
    }

    public override void PerformAlter(JSONNode data, List<rwBase> targets)
    {
        string alterName = string.Empty;
        try
        {
            alterName = data["alter_name"];
        }
        catch
        {
            Debug.LogError("Could not load card " + data["name"] + " it is invalid");
        }

        // Fills in defaults first, so duration reads as 0 when the key is missing. The data must
        // be a JSON object for the cast to work.
        data = rwAlterEvent.ValidateNode((JSONClass)data);

        for (int i = 0; i < targets.Count; ++i)
        {
            if (targets[i] != null)
            {
                targets[i].ruleMaster.SetActivateTemplate(alterName, data["duration"].AsFloat);
            }
            else
            {
                Debug.LogWarning("PerformAlter (Rule) Target was null");
                rwPersistanceManager.Global().ruleMaster.SetActivateTemplate(alterName, data["duration"].AsFloat);
            }
        }

    }
}
