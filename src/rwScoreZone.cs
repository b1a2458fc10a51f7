/*
 * A team's goal. SetParentReferences ties it to its team and score keeper. When a ball enters it
 * (as a trigger or by collision) the ball records the zone; if the zone can receive score and the
 * score keeper is playing, the ball's scoreValue goes through rwGameMode.OnScore, credited to the
 * last player who touched it: to every other team, or to this zone's own team when the ball
 * scores on its goal's team (the nega ball's minus one). The goal objects under the zone show
 * that they were scored on and the ball is destroyed, so it scores only once. A new round opens
 * the zone again.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwScoreZone : rwBase
{
    public rwTeam owningTeam;
    protected rwScoreKeep scoreKeep;
    protected bool canReceiveScore = true;
    protected bool isWinning;

    protected override void OnStart()
    {
        GetReferences();
    }

    public void SetParentReferences(rwTeam team, rwScoreKeep keep)
    {
        owningTeam = team;
        scoreKeep = keep;
        SetParent(team);
    }

    public void SetWinning(bool tf)
    {
        isWinning = tf;
    }

    public void NotifyRoundStart()
    {
        canReceiveScore = true;
    }

    public void SetCanReceiveScore(bool bValue)
    {
        canReceiveScore = bValue;
    }

    private void OnTriggerEnter(Collider other)
    {
        BallEntered(other.GetComponentInParent<rwBall>());
    }

    private void OnCollisionEnter(Collision col)
    {
        BallEntered(col.gameObject.GetComponentInParent<rwBall>());
    }

    protected virtual void BallEntered(rwBall ball)
    {
        if (ball == null || ball.IsMarkedForDestroy)
        {
            return;
        }

        ball.AddScoreZoneTouched(this);

        if (!canReceiveScore || owningTeam == null || !rwGameMode.Instance)
        {
            return;
        }
        rwScoreKeep keep = scoreKeep ? scoreKeep : rwGameMode.Instance.ScoreKeeper;
        if (keep == null || !keep.IsPlaying)
        {
            return;
        }

        List<rwTeam> teamsToScore = new List<rwTeam>();
        if (ball.ScoreOnGoalsTeam)
        {
            teamsToScore.Add(owningTeam);
        }
        else
        {
            List<rwTeam> teams = keep.GetTeamList();
            for (int i = 0; i < teams.Count; ++i)
            {
                if (teams[i] != null && teams[i] != owningTeam)
                {
                    teamsToScore.Add(teams[i]);
                }
            }
        }

        rwGameMode.Instance.OnScore(ball.GetLastTouchedPlayer(), ball.scoreValue, rwScoreType.BALL_SCORE, teamsToScore.ToArray());

        rwGoalObject[] goals = GetComponentsInChildren<rwGoalObject>();
        for (int i = 0; i < goals.Length; ++i)
        {
            goals[i].ShowScoredOnEmotion();
        }

        ball.DestroySelf();
    }
}
