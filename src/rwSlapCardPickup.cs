/*
 * A slap card lying on the field, shown by its card back. A player touching it takes
 * cardToObtain through the <rwPlayer,rwSlapCardPickup> rule; once consumed it stops colliding
 * so that nobody else can take it before it is gone.
 */
using UnityEngine;

public class rwSlapCardPickup : rwBase
{
    public rwSlapCard cardToObtain;
    public SpriteRenderer cardRenderer;

    protected override void OnStart()
    {
        GetReferences();
    }

    protected override bool GetReferences(bool bForce = false)
    {
        bool bReturnValue = base.GetReferences(bForce);
        if (bReturnValue && !HasContainedType<rwSlapCardPickup>())
        {
            AddContainedObject<rwSlapCardPickup>(this);
        }
        return bReturnValue;
    }

    public void SetTexture(Sprite cardBack)
    {
        if (!cardRenderer)
        {
            cardRenderer = GetComponentInChildren<SpriteRenderer>();
        }
        if (cardRenderer)
        {
            cardRenderer.sprite = cardBack;
        }
    }

    public void Consumed()
    {
        Collider[] colliders = GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; ++i)
        {
            colliders[i].enabled = false;
        }
    }
}
