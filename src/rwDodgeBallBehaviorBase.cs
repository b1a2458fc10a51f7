/*
 * Adds a bomb countdown to the ball behavior. After the ball rule runs, a counting-down bomb
 * inside the ball ticks, detonates at zero and pulses in its last three seconds.
 */
using UnityEngine;

public class rwDodgeBallBehaviorBase : rwBallBehaviorBase {

    #region instance variables
    rwBombBall bombBall;
    #endregion

    #region Behavior Method
    protected override void RunBehavior() {
        base.RunBehavior();
        if (!bombBall) {
            bombBall = target.GetContainedObject<rwBombBall>();
        }
        if (bombBall && bombBall.IsCountingDown) {
            bombBall.DoDetonateCountdown();
            if(bombBall.BombLifetime <= 0f) {
                bombBall.Detonate();
            }

            if(bombBall.BombLifetime < 3f){
                // The pulse rises within each second: a lifetime of 2.3 gives 0.7, and 2.9 gives
                // 0.1.
                bombBall.DoPulse(1f - (bombBall.BombLifetime - Mathf.Floor(bombBall.BombLifetime)));
            }
        }
    }
    #endregion
}
