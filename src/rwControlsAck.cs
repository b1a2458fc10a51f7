/*
 * A UI element that, when notified, marks its owning layer's selection complete.
 */
using UnityEngine;

public class rwControlsAck : rwUIElement {
    public override void Select() {
        base.Select();
    }

    public override void Notify()
    {
        base.Notify();
        owningLayer.SetSelectionComplete(true);
    }
}
