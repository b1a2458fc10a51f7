/*
 * A menu entry that opens the settings menu under the given canvas when confirmed.
 */
using UnityEngine;


public class rwSettingsSelect : rwUIElement
{
    public Canvas canvasToAddTo;

    public override void Select()
    {
        base.Select();
    }

    public override void Notify()
    {
        base.Notify();
        rwSettingsMenu settingsMenu = rwPersistanceManager.OpenSettingsMenu(canvasToAddTo.transform);
    }
}
