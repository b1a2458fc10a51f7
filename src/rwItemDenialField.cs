/*
 * Repels objects that touch a capsule-shaped field by giving them an outward horizontal velocity
 * kick, and plays a hit ripple on an attached forcefield. Physical collisions and trigger entries
 * take the same path.
 */
using UnityEngine;
using Rewired;

[RequireComponent(typeof(CapsuleCollider))]
public class rwItemDenialField : rwBase
{
    public Forcefield denialForcefield;
    rwScoreZone owningZone;

    [Tooltip("Force Scalar, pushes the incoming item out from the center of this object, with this force")]
    public float bounceForce = 10f;

    protected override bool GetReferences(bool bForce = false)
    {
        return base.GetReferences(bForce);
    }

    protected virtual void PushItemOut(GameObject obj)
    {
        rwBase objBase = obj.GetComponent<rwBase>();
        if (objBase == null)
        {
            return;
        }

        // Direction from the field's centre with height removed, so items are pushed sideways
        // only; an item directly above the centre gets a zero direction and no push.
        Vector3 pushDir = obj.transform.position - transform.position;
        pushDir.y = 0;
        objBase.AddForce(pushDir.normalized * bounceForce, ForceMode.VelocityChange);
    }

    private void OnCollisionEnter(Collision col)
    {
        PushItemOut(col.gameObject);

        if (denialForcefield)
        {
            // The ripple is placed at the first contact point; trigger entries have no contacts,
            // so the entering object's position is used instead.
            denialForcefield.OnHit(col.contacts[0].point, 0.5f, 1);
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        PushItemOut(collider.gameObject);

        if (denialForcefield)
        {
            denialForcefield.OnHit(collider.transform.position, 0.5f, 1);
        }
    }

    #region set_colors

    public override void SetColors(rwColorScheme colorScheme)
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer)
        {
            Debug.LogFormat("Found renderer, attempting to set Tint colors");
            renderer.material.SetColor("_InnerTint", colorScheme.GetColor(1));
            renderer.material.SetColor("_OuterTint", colorScheme.GetColor(0));
        }
    }

    #endregion //set_colors
}
