/*
 * Bounces a ball off a bumper with an impulse along the contact normal, then caps the ball's speed
 * for the next step.
 */
using UnityEngine;

public class rwBallVBumper : rwRuleTemplate<rwBall, rwBumper> {

    #region virtual methods
    public override void InteractCollisionEnter(rwBall init, rwBumper bumper, Collision col) {
        Vector3 contact = col.contacts[0].point;
        Vector3 normal = col.contacts[0].normal;

        Vector3 upVec = contact + normal;
        Vector3 downVec = contact - normal;

        // Flips the normal to face the ball. With the contact at the origin, the ball at (0,1,0)
        // and a normal of (0,-1,0), the up point is 2 away and the down point is 0 away, so the
        // normal flips.
        if (Vector3.Distance(upVec, init.transform.position) >
            Vector3.Distance(downVec, init.transform.position)) {
            normal = -normal;
        }

        init.AddForce(normal.normalized * bumper.bumpForce, ForceMode.Impulse);
        init.PhysicsController.SetMaxVelocityMagNextStep(bumper.maxBumpVelocityMag);
    }
    #endregion
}
