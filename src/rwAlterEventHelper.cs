/*
 * Base class for the alter helpers: by default it applies nothing and reports that every alter
 * changes the game.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class rwAlterEventHelper : MonoBehaviour {

    protected int valueSelectIndex = -1;


    public virtual void PerformAlter(JSONNode alterInfo, List<rwBase> targets)
    {

    }

    public virtual bool DoesAlterChangeGame(JSONNode alterInfo, List<rwBase> targets)
    {
         return true;
    }
}
