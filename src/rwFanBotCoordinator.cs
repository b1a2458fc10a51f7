/*
 * Splits the crowd of child fan bots among teams in proportion to the score and keeps every fan
 * looking at the play. On start it records itself as the shared instance and gathers its fans.
 * Each frame while a match is playing it averages the ball positions into a focal point that every
 * fan receives. SetFanSplit, called with the scoring team, turns scores into clamped win shares,
 * reassigns fans to fill per-team quotas and passes the shares to each listed victory indicator.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwFanBotCoordinator : rwBase
{
    static rwFanBotCoordinator instance;

    /// <summary>
    /// Lower bound on each team's share once any team has scored; teams below it are raised to it
    /// and the excess comes off the others.
    /// </summary>
    [Tooltip("minium percentage (.1=10%) of fans that have to be rooting for losing team")]
    [Range(0.0f, 0.2f)]
    public float minPercentLosingTeamFans = 0.1f;

    [Tooltip("Any additional victory indicators on the field")]
    public List<rwTeamVictoryIndicator> victoryIndicators;

    List<rwFanBot> fanBots = new List<rwFanBot>();
    /// <summary>
    /// Per-team count of fans still to assign during SetFanSplit; it is used up as fans are placed.
    /// </summary>
    List<int> fanSplitCount = new List<int>();
    Vector3 gameFocalPoint = Vector3.zero;
    int lastTeamScoreIdx = -1;
    /// <summary>
    /// Last computed share per team, in the same order as the score keeper's team list; empty until
    /// the first SetFanSplit.
    /// </summary>
    List<float> teamWinPercents = new List<float>();

    protected override void OnStart()
    {
        // Assigned before base.OnStart runs, so Instance is already non-null for any code that
        // base call reaches.
        instance = this;
        base.OnStart();
        GatherFanReferences();
    }

    protected virtual void GatherFanReferences()
    {
        // Only fans present when this runs are collected; fans that appear later never join the
        // split.
        rwFanBot[] tempFanBots = transform.GetComponentsInChildren<rwFanBot>();
        for (int i = 0; i < tempFanBots.Length; ++i)
        {
            fanBots.Add(tempFanBots[i]);
        }
    }

    /// <summary>
    /// Picks a random team other than notIdx and takes one place from its quota without checking
    /// that room is left. With teams 0 and 1 and notIdx 0, it loops until Random.Range returns 1.
    /// </summary>
    int GetNewTeamIdx(int notIdx)
    {
        int teamIdx = Random.Range(0, fanSplitCount.Count);

        while (teamIdx == notIdx)
        {
            teamIdx = Random.Range(0, fanSplitCount.Count);
        }

        fanSplitCount[teamIdx]--;

        return teamIdx;
    }

    protected float GetWinPercent(int teamIdx)
    {
        // Out-of-range indices, and any index before the first SetFanSplit, read as zero.
        if (teamIdx >= teamWinPercents.Count || teamIdx < 0)
        {
            return 0;
        }

        return teamWinPercents[teamIdx];
    }

    public static rwFanBotCoordinator Instance
    {
        get
        {
            return instance;
        }
    }


    #region runtime

    // Update is called once per frame
    void Update()
    {
        // Recomputed only while a match is in play; otherwise the last focal point, such as one
        // given to SetFocalPoint, stays in use.
        if (rwGameMode.Instance && rwGameMode.Instance.ScoreKeeper && rwGameMode.Instance.ScoreKeeper.IsPlaying)
        {
            gameFocalPoint = Vector3.zero;
            List<rwBall> balls = rwGameMode.Instance.ScoreKeeper.balls;
            for (int i = 0; i < balls.Count; ++i)
            {
                gameFocalPoint += balls[i].transform.position;
            }
            // Mean of all ball positions: balls at x=0 and x=10 give a focal point at x=5.
            gameFocalPoint *= (1.0f / Mathf.Max(balls.Count, 1));
        }

        for (int i = 0; i < fanBots.Count; ++i)
        {
            fanBots[i].SetFocalPoint(gameFocalPoint);
        }
    }

    public void SetFocalPoint(Vector3 focalPoint)
    {
        gameFocalPoint = focalPoint;
    }

    public virtual void SetDefaultSplit()
    {
        List<rwTeam> teamList = rwGameMode.Instance.ScoreKeeper.GetTeamList();
        // Whole fans per team by integer division: 10 fans and 3 teams give blocks of 3.
        int splitAmt = (fanBots.Count / teamList.Count);

        for (int i = 0; i < fanBots.Count; ++i)
        {
            // Fan i goes to team i / splitAmt, and any remainder goes to the last team: with 10
            // fans and 3 teams, fans 0-2, 3-5 and 6-9 go to teams 0, 1 and 2.
            fanBots[i].SetPreferredTeam(Mathf.Min(Mathf.FloorToInt((float)(i / splitAmt)), teamList.Count - 1), false, false);
        }
    }
    
    public virtual void SetFanSplit(int scoringTeamIdx)
    {
        List<rwTeam> teamList = rwGameMode.Instance.ScoreKeeper.GetTeamList();
        int totalScore = 0;
        for (int i = 0; i < teamList.Count; ++i)
        {
            totalScore += teamList[i].Score;
        }

        teamWinPercents.Clear();
        float remainingPercent = 0;
        int teamsContributing = 0;

        // With no goals yet, every team gets an equal share, for example 0.5 each for two teams.
        if (totalScore == 0)
        {
            for (int i = 0; i < teamList.Count; ++i)
            {
                float newPercent = (1.0f / teamList.Count);
                teamWinPercents.Add(newPercent);
                remainingPercent += newPercent;
            }
        }
        else
        {
            for (int i = 0; i < teamList.Count; ++i)
            {
                // Share of all goals: scores 3 and 1 give 0.75 and 0.25. Both are at or above the
                // minimum, so both count as contributing.
                float percentWinning = (float)teamList[i].Score / (float)totalScore;
                if (percentWinning < minPercentLosingTeamFans)
                {
                    percentWinning = minPercentLosingTeamFans;
                }
                else
                {
                    teamsContributing++;
                }

                teamWinPercents.Add(percentWinning);
                remainingPercent += percentWinning;
            }
        }
        
        // Raising low teams to the minimum can push the total past 1, and the excess is split
        // evenly over the contributing teams. Scores 19 and 1 give 0.95 and 0.05; the second
        // becomes 0.1, the total is 1.05, and the leader drops to 0.9.
        if (remainingPercent > 1.0f)
        {
            for (int i = 0; i < teamWinPercents.Count; ++i)
            {
                if (teamWinPercents[i] > minPercentLosingTeamFans)
                {
                    Debug.LogFormat("Team #{0} percent from {1} to {2}", i, teamWinPercents[i], teamWinPercents[i] - (remainingPercent - 1.0f) / teamsContributing);
                    teamWinPercents[i] -= (remainingPercent - 1.0f) / teamsContributing;
                }
            }
        }

        fanSplitCount.Clear();
        for (int i = 0; i < teamList.Count; ++i)
        {
            // Fan quota per team, never below one: 8 fans with shares 0.75 and 0.25 give quotas of
            // 6 and 2.
            fanSplitCount.Add(Mathf.Max(Mathf.FloorToInt(fanBots.Count * teamWinPercents[i]), 1));
            Debug.LogFormat("Team #{0} has {1}/{2} fan(s) ({3}%)", i, fanSplitCount[i], fanBots.Count, teamWinPercents[i]);
        }

        // Fans look at the world origin until the next frame's ball average, or for as long as no
        // match is playing.
        gameFocalPoint = Vector3.zero;
        for (int i = 0; i < fanBots.Count; ++i)
        {
            fanBots[i].SetFocalPoint(gameFocalPoint);
            // Fans keep their current team, in list order, while its quota has room; once it is
            // used up, the remaining fans of that team move to a random other team. The second
            // argument tells each fan whether its team is the one that just scored.
            if (fanSplitCount[fanBots[i].GetTeamIdx()] > 0)
            {
                fanBots[i].SetPreferredTeam(fanBots[i].GetTeamIdx(), scoringTeamIdx == fanBots[i].GetTeamIdx(), true);
                fanSplitCount[fanBots[i].GetTeamIdx()]--;
            }
            else
            {
                int newTeam = GetNewTeamIdx(fanBots[i].GetTeamIdx());
                fanBots[i].SetPreferredTeam(newTeam, scoringTeamIdx == newTeam, true);
            }
        }

        // The order of fanBots decides which fans keep their team on the next split, because
        // earlier fans claim quota first.
        rwCupidShuffle.Shuffle(fanBots);

        // Indicators receive the same shares the fans were split by, plus the scoring team so each
        // one can react.
        for (int i = 0; i < victoryIndicators.Count; ++i)
        {
            victoryIndicators[i].SetWinPercents(teamWinPercents, scoringTeamIdx);
        }
    }

    /// <summary>
    /// Asks every gathered fan to reapply its team colour; the split itself does not change.
    /// </summary>
    public virtual void UpdateFanColors()
    {
        for (int i = 0; i < fanBots.Count; ++i)
        {
            fanBots[i].UpdateTeamColor();
        }
    }

    #endregion //Runtime
}
