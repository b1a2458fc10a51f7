/*
 * Slows a ball while it touches a surface, running the same check on collision enter and on
 * collision stay.
 */
using UnityEngine;

public class rwBallVSurfaceFrictionRule : rwRuleTemplate<rwBall, rwSurface> {
    #region collision methods
    void OnCollision(rwBall b, rwSurface s, Collision col)
    {
        float speedMag = b.PhysicsController.Velocity.magnitude;

        if (speedMag > s.ballMinSafeVelocity)
        {
            // Above the surface's safe speed, the cap drops by speed times mod times delta time.
            // Speed 10, mod 2 and delta 0.02 give a cap of 9.6.
            b.PhysicsController.SetMaxVelocityMagNextStep(speedMag - (speedMag * (s.ballVelocityReductionMod * b.DeltaTime)));
        }
    }

    #endregion

    #region overriden methods
    public override void InteractCollisionEnter(rwBall ball, rwSurface surface, Collision col)
    {
        OnCollision(ball, surface, col);
    }

    public override void InteractCollisionStay(rwBall ball, rwSurface surface, Collision col)
    {
        OnCollision(ball, surface, col);
    }
    #endregion


}
