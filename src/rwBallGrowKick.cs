/*
 * Grows a ball when it is touched. Once it has gone untouched for longer than ballShrinkTime, it
 * shrinks back toward its original scale each frame. The tunables come from the global config.
 */
using UnityEngine;

public class rwBallGrowKick : rwRuleTemplate<rwBallBehaviorBase, rwBall> {

    #region instance vars
    float ballShrinkTime = 2f;
    float ballMinTouchAgainTime = 0.25f;
    float ballMaxBlowupTime = 1f;
    float ballGrowInc = 0.5f;
    float ballShrinkInc = 0.01f;
    float ballMaxSize = 8f;

    int numSlapCards = 4;

    #endregion

    #region configman methods
    protected override void RegisterAndUpdateFromConfig() {
        base.RegisterAndUpdateFromConfig();
        rwGlobalConfig config = rwGlobalConfig.Instance;

        // Each value is registered under its key with the field as the default, then overwritten
        // by what the config returns.
        ballShrinkTime = (float)config.RegisterAndReceiveConfig<float>("rwBallGrowKick_ballShrinkTime", ballShrinkTime);
        ballMaxBlowupTime = (float)config.RegisterAndReceiveConfig<float>("rwBallGrowKick_ballMaxBlowupTime", ballMaxBlowupTime);
        ballGrowInc = (float)config.RegisterAndReceiveConfig<float>("rwBallGrowKick_ballGrowInc", ballGrowInc);
        ballShrinkInc = (float)config.RegisterAndReceiveConfig<float>("rwBallGrowKick_ballShrinkInc", ballShrinkInc);
        ballMaxSize = (float)config.RegisterAndReceiveConfig<float>("rwBallGrowKick_ballMaxSize", ballMaxSize);

        numSlapCards = (int)config.RegisterAndReceiveConfig<int>("rwBallGrowKick_numSlapCards", numSlapCards);

        ballMinTouchAgainTime = (float)config.RegisterAndReceiveConfig<float>("rwBallGrowKick_ballMinTouchAgainTime", ballMinTouchAgainTime); 
    }
    #endregion

    #region implimented methods
    public override void Interact(rwBallBehaviorBase behavior, rwBall ball) {
        Vector3 grabLocalScale = ball.transform.localScale;
        if (ball.SinceLastTouch > ballShrinkTime) {
            // Shrinks by ballShrinkInc of the current scale per frame, so with 0.01 a scale of 4
            // becomes 3.96. Only x is compared when clamping to the original scale.
            grabLocalScale -= ball.transform.localScale * ballShrinkInc;
            if (grabLocalScale.x < ball.originalScaleValue.x) {
                grabLocalScale = ball.originalScaleValue;
            }

            ball.ChangeSize(grabLocalScale, false);
        }
        else if(ball.SinceLastTouch == rwGameTime.DeltaTime) {
                if (ball.SinceLastSizeChange > ballMinTouchAgainTime) {
                    // With ballGrowInc 0.5, a scale of 2 becomes 3. A scale of 6 would become 9,
                    // so it is clamped to a uniform 8.
                    grabLocalScale += ball.transform.localScale * ballGrowInc;
                    if (grabLocalScale.x > ballMaxSize) {
                        grabLocalScale = new Vector3(ballMaxSize, ballMaxSize, ballMaxSize);
                    }
                    ball.ChangeSize(grabLocalScale, false);
                }
        }
    }

    #endregion
}
