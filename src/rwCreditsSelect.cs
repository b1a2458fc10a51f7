/*
 * A menu entry that, when confirmed, runs the base confirm handling and then opens the assigned
 * credits screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwCreditsSelect : rwUIElement
{
    public rwCreditsScreen screenToActivate;

    public List<GameObject> toHide = new List<GameObject>();

    public override void Select()
    {
        base.Select();
    }

    public override void Notify()
    {
        base.Notify();
        screenToActivate.ActivateAndAttach();
    }
}
