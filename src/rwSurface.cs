/*
 * A piece of the playing field (on the "FieldLayer" layer). Players standing on it take their
 * traction and their per-second velocity reduction from it; balls rolling on it faster than
 * ballMinSafeVelocity lose ballVelocityReductionMod of their speed per second. It registers itself
 * as a contained rwSurface so collision code can find it on the object's rwBase.
 */
using UnityEngine;

public class rwSurface : rwBase
{
    [Tooltip("Multiplies the movement force of a player standing on this surface")]
    public float playerTraction = 1f;
    [Tooltip("Speed a grounded player loses per second on this surface")]
    public float velocityReductionPerSecond = 10f;
    [Tooltip("Balls slower than this roll on this surface without being slowed")]
    public float ballMinSafeVelocity = 2f;
    [Tooltip("Fraction of a ball's speed lost per second on this surface")]
    public float ballVelocityReductionMod = 0.25f;

    protected override void OnStart()
    {
        GetReferences();
    }

    protected override bool GetReferences(bool bForce = false)
    {
        bool bReturnValue = base.GetReferences(bForce);
        if (!HasContainedType<rwSurface>())
        {
            AddContainedObject<rwSurface>(this);
        }
        return bReturnValue;
    }
}
