/*
 * The binding of a bot. Instead of reading a controller it picks the nearest ball and runs to a
 * spot just behind it on the line to the nearest opposing goal, then pushes through the ball
 * toward that goal, aiming at the goal. Close to the ball it sometimes dashes, and now and then it
 * jumps. It does nothing while the player's input is fully restricted.
 */
using UnityEngine;

public class rwPlayerAI : rwPlayerBinding
{
    [Tooltip("How far behind the ball (away from the goal) the bot lines up before pushing")]
    public float lineUpDistance = 2f;
    [Tooltip("Within this distance of the ball the bot may dash")]
    public float dashRange = 4f;
    public float dashChancePerSecond = 0.5f;
    public float jumpChancePerSecond = 0.1f;

    protected rwBall targetBall;

    protected override void UpdateInput()
    {
        moveDir = Vector3.zero;
        aimDir = Vector3.zero;
        targetBall = null;

        if (!CanAct() || !rwGameMode.Instance || !rwGameMode.Instance.ScoreKeeper)
        {
            return;
        }

        targetBall = FindNearestBall();
        if (targetBall == null)
        {
            return;
        }

        Vector3 ballPos = targetBall.transform.position;
        Vector3 toGoal = FindOpposingGoal(ballPos) - ballPos;
        toGoal.y = 0f;
        if (toGoal.sqrMagnitude < 0.0001f)
        {
            toGoal = player.transform.forward;
            toGoal.y = 0f;
        }
        toGoal.Normalize();

        // Line up behind the ball first; once there, run through it toward the goal.
        Vector3 lineUpPoint = ballPos - toGoal * lineUpDistance;
        Vector3 toLineUp = lineUpPoint - player.transform.position;
        toLineUp.y = 0f;
        Vector3 target = (toLineUp.magnitude > lineUpDistance * 0.5f) ? lineUpPoint : ballPos + toGoal;

        Vector3 toTarget = target - player.transform.position;
        toTarget.y = 0f;
        if (toTarget.sqrMagnitude > 0.0001f)
        {
            moveDir = toTarget.normalized;
        }
        aimDir = toGoal;
    }

    protected override void UpdateActions()
    {
        if (targetBall == null)
        {
            return;
        }

        float dt = player.DeltaTime;
        Vector3 toBall = targetBall.transform.position - player.transform.position;
        toBall.y = 0f;

        if (toBall.magnitude <= dashRange && Vector3.Dot(toBall.normalized, moveDir) > 0.8f
            && Random.value < dashChancePerSecond * dt)
        {
            player.Action(dashActionIndex);
        }
        if (Random.value < jumpChancePerSecond * dt)
        {
            player.Action(jumpActionIndex);
        }
    }

    protected rwBall FindNearestBall()
    {
        rwBall nearest = null;
        float nearestDist = float.MaxValue;
        var balls = rwGameMode.Instance.ScoreKeeper.balls;
        for (int i = 0; i < balls.Count; ++i)
        {
            if (balls[i] == null)
            {
                continue;
            }
            float dist = Vector3.Distance(balls[i].transform.position, player.transform.position);
            if (dist < nearestDist)
            {
                nearestDist = dist;
                nearest = balls[i];
            }
        }
        return nearest;
    }

    // The goal of the nearest team other than the bot's own; the ball itself when there is none.
    protected Vector3 FindOpposingGoal(Vector3 from)
    {
        Vector3 goal = from;
        float nearestDist = float.MaxValue;
        var teams = rwGameMode.Instance.ScoreKeeper.teams;
        for (int i = 0; i < teams.Count; ++i)
        {
            if (teams[i] == null || teams[i] == player.team)
            {
                continue;
            }
            Vector3 teamGoal = teams[i].GetTeamCentralLocation();
            float dist = Vector3.Distance(teamGoal, from);
            if (dist < nearestDist)
            {
                nearestDist = dist;
                goal = teamGoal;
            }
        }
        return goal;
    }
}
