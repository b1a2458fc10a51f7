/// <summary>
/// Records the player among the ball's touched players on both a physical collision and a trigger
/// overlap.
/// </summary>
public class rwBallTouchPlayerRule : rwRuleTemplate<rwBall, rwPlayer>
{
    public override void InteractCollisionEnter(rwBall ball, rwPlayer player, UnityEngine.Collision col)
    {
        ball.AddPlayerTouched(player);
    }

    public override void InteractTriggerEnter(rwBall ball, rwPlayer player, UnityEngine.Collider col)
    {
        ball.AddPlayerTouched(player);
    }
}
