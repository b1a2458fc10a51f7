using UnityEngine;

public class rwBaseVBuzzSaw : rwRuleTemplate<rwBase, rwBuzzSaw>
{
    public override void InteractCollisionEnter(rwBase init, rwBuzzSaw saw, Collision col)
    {
        Vector3 impactPos = init.transform.position;
        Vector3 actualCollisionPos = col.contacts[0].point;
        Vector3 inverseCollisionNormal = impactPos - actualCollisionPos;
        //bounce the base away from the saw, based on where it hit the blade.
        init.AddForce(inverseCollisionNormal.normalized * saw.bumpForce, ForceMode.Impulse);
        init.PhysicsController.SetMaxVelocityMagNextStep(saw.maxBumpVelocityMag);
    }
}
