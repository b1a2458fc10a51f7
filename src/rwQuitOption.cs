/*
 * When chosen, this menu option runs the base notification and then quits through the loading
 * screen.
 */
using UnityEngine;

public class rwQuitOption : rwUIElement
{
    public override void Notify()
    {
        base.Notify();
        rwLoadingScreen.QuitGame();
    }
}
