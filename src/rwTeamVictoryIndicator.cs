/*
 * Base for field elements that react to goals. Given the per-team shares and the scoring team, it
 * calls PositiveReaction when that team is in supportedTeamIndexs and NegativeReaction otherwise,
 * passing the scoring team's share either way. Both reactions do nothing here.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwTeamVictoryIndicator : MonoBehaviour
{
    [Tooltip("The index of the teams which you support (typically: 1 is left, 0 is right)")]
    public List<int> supportedTeamIndexs = new List<int>();

    public bool SupportsTeam(int teamIndex)
    {
        return supportedTeamIndexs.Contains(teamIndex);
    }

    public virtual void SetWinPercents(List<float> winPercents, int scoreingIndex)
    {
        if (SupportsTeam(scoreingIndex))
        {
            PositiveReaction(winPercents[scoreingIndex]);
        }
        else
        {
            NegativeReaction(winPercents[scoreingIndex]);
        }
    }

    protected virtual void PositiveReaction(float winPercent)
    {

    }

    protected virtual void NegativeReaction(float otherTeamWinPercent)
    {

    }
}
