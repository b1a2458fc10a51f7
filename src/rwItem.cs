/*
 * Base for items: when the base references resolve it registers itself as a contained object, and
 * on every call it reactivates its game object and its parent.
 */
using UnityEngine;
using UnityEngine.Events;

public class rwItem : rwBase
{
    protected override bool GetReferences(bool bForce = false)
    {
        bool res = base.GetReferences(bForce);
        if (res)
        {
            AddContainedObject(this);
        }

        gameObject.SetActive(true);
        if (transform.parent)
        {
            transform.parent.gameObject.SetActive(true);
        }

        return res;
    }

    public virtual void ResetItem()
    {

    }
}
