/*
 * Applies a multiplier entry by activating the rule template named by "alter_name" on every
 * target, for the entry's duration. ValidateNode fills in a duration of "0" when the key is
 * missing. Each null target sends the activation to the global object instead.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class rwAlterMultHelper : rwAlterEventHelper {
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
                rwPersistanceManager.Instance.GetGlobal().ruleMaster.SetActivateTemplate(alterName, data["duration"].AsFloat);
            }
        }

    }
}
