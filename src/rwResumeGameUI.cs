/*
 * When chosen, this menu option runs the base notification and then unpauses the game.
 */
using UnityEngine;

public class rwResumeGameUI : rwUIElement
{
    public override void Notify()
    {
        base.Notify();
        rwPauseManager.Pause(false);
    }
}
