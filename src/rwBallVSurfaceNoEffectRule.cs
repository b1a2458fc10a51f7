/*
 * Ball-versus-surface rule whose enter, stay and leave handlers are all empty, so contact under
 * this rule changes nothing. The parameter named player is the ball.
 */
using UnityEngine;

public class rwBallVSurfaceNoEffectRule : rwRuleTemplate<rwBall, rwSurface>  {
    #region collision methods
    public override void InteractCollisionLeave(rwBall player, rwSurface surface, Collision col)
    {
    }

    public override void InteractCollisionEnter(rwBall player, rwSurface surface, Collision col)
    {
    }

    public override void InteractCollisionStay(rwBall player, rwSurface surface, Collision col)
    {
    }

    #endregion
}
