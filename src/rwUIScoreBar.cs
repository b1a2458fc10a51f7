/*
 * Collects the child score tickers and the status display once in Awake, then looks up tickers by
 * team or hands out an unclaimed one. A ticker counts as unclaimed when it reports a team ID of
 * -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class rwUIScoreBar : rwUIBase 
{
    private rwTickerUIScoreIndicator[] scoreIndicators;
    private rwUIGameStatus gameStatus;

    void Awake()
    {
        scoreIndicators = GetComponentsInChildren<rwTickerUIScoreIndicator>();
        gameStatus = GetComponentInChildren<rwUIGameStatus>();
        
        // At least two tickers and a status display are expected; a shortfall is only logged, so
        // later lookups may return null.
        if(scoreIndicators.Length < 2 || gameStatus == null)
        {
            Debug.LogErrorFormat("{0}: Invalid Score bar - did not have expected component(s)", name);
        }
    }

    public rwUIGameStatus GameStatus { get { return gameStatus; } }

    public rwTickerUIScoreIndicator GetTicker(int teamId)
    {
        for(int ind = 0; ind < scoreIndicators.Length; ind++)
        {
            if(scoreIndicators[ind].TeamID == teamId)
            {
                return scoreIndicators[ind];
            }
        }

        Debug.LogErrorFormat("out of {0} indicators, Could not find UI score for team with ID of {1}", scoreIndicators.Length, teamId);
        return null;
    }

    /// <summary>
    /// Among tickers with team ID -1 the highest priority wins, and a tie keeps the earlier child;
    /// free tickers with priorities 0, 2, 2 return the second one. Returns null when no ticker is
    /// free.
    /// </summary>
    public rwTickerUIScoreIndicator GetFreeTicker()
    {
        rwTickerUIScoreIndicator indicator = null;

        for(int ind = 0; ind < scoreIndicators.Length; ind++)
        {
            if(scoreIndicators[ind].TeamID == -1)
            {
                if(indicator == null || indicator.priority < scoreIndicators[ind].priority)
                {
                    indicator = scoreIndicators[ind];
                }
            }
        }

        return indicator;
    }
}
