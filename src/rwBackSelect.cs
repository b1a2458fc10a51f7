/*
 * Menu entry that tries a scene back-out when notified, and completes its layer's selection only
 * if that succeeds.
 */
using UnityEngine;

public class rwBackSelect : rwUIElement
{
    public override void Select()
    {
        base.Select();
    }

    public override void Notify()
    {
        base.Notify();

        if (rwLoadingScreen.SceneBackOut())
        {
            owningLayer.SetSelectionComplete();
        }
    }
}
