/*
 * Win condition whose time increment passes straight through to the base rwWinCondition.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class rwKOTHWinCondition : rwWinCondition
{
    public override void IncTime()
    {
        base.IncTime();
    }
}
