/*
 * Pushes each ball sideways away from every player inside its awareness distance, and makes the
 * nearest player the only entry in the ball's touch list. BeginRule and EndRule add and remove the
 * named attachment on every ball the score keeper lists. Interact re-adds the attachment to any
 * ball that lacks it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallRunAwayBehavior : rwRuleTemplate<rwBallBehaviorBase, rwBall> {
    public string attachementName = "RunToTheHills";

    public override void BeginRule() {
        base.BeginRule();

        List<rwBall> balls = rwGameMode.Instance.ScoreKeeper.balls;
        for (int i = 0; i < balls.Count; i++) {
            balls[i].AddAttachment(attachementName);
        }
    }


    public override void EndRule() {
        base.EndRule();

        List<rwBall> balls = rwGameMode.Instance.ScoreKeeper.balls;
        for (int i = 0; i < balls.Count; i++) {
            balls[i].RemoveAttachment(attachementName);
        }
    }

    public override void Interact(rwBallBehaviorBase behavior, rwBall ball) {
        if (!ball.HasAttachement(attachementName)) {
            ball.AddAttachment(attachementName);
        }

        rwPlayer[] players = FindObjectsOfType<rwPlayer>();
        if (players.Length > 0) {
            rwPlayer closestPlayer = players[0];
            float closestDist = Vector3.Distance(closestPlayer.transform.position, ball.transform.position);
            for (int i = 0; i < players.Length; i++) {
                float distToBall = Vector3.Distance(players[i].transform.position, ball.transform.position);
                if (distToBall <= ball.ballAwarenessDistance) {
                    Vector3 ballAttraction = (ball.transform.position - players[i].transform.position);
                    // Zeroing y keeps the push flat. A player straight above or below the ball
                    // leaves a zero vector, which normalizes to zero, so that player gives no
                    // push.
                    ballAttraction.y = 0f;
                    // The push fades with distance. With an awareness distance of 10 and a player
                    // 5 away, sin(0.5) squared is about 0.23. At distance 0 it is about 0.71, and
                    // at the edge it is 0.
                    float curve = Mathf.Sin(1f - ballAttraction.magnitude / ball.ballAwarenessDistance);
                    ball.AddForce(ballAttraction.normalized * (curve * curve), ForceMode.VelocityChange);
                }
                if (closestDist > distToBall) {
                    closestPlayer = players[i];
                    closestDist = distToBall;
                }
            }

            // The nearest player is credited even when it is outside the awareness distance.
            ball.playerTouchList.Clear();
            ball.playerTouchList.Add(closestPlayer.GetPersistantPlayer());
        }
    }



}
