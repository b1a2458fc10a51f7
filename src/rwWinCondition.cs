/*
 * Decides when a match is over. While active and not suspended it runs the active
 * <rwWinCondition,rwScoreKeep> rule every frame; the rule counts the match time through IncTime,
 * ranks the teams into standings (place 0 is first, tied teams share a place and the next place
 * counts the teams ahead) and declares the game over. Declaring sets every team's place and asks
 * the game mode: a tie may go on to its draw state, otherwise the match ends with the first-place
 * teams as winners, or as a tie when there is not exactly one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class rwWinCondition : MonoBehaviour
{
    public rwScoreKeep scoreKeep;

    // seconds of match time counted so far
    public float gameTime;

    [Tooltip("Shows the rule's description, such as the time left")]
    public Text descriptionText;

    protected float maxGameTime;
    protected int scoreGoal;

    protected bool isActive;
    protected bool isSuspended;
    protected bool isGameOver;

    // winners passed to DeclareGameOver while the game mode decides what follows
    protected bool hasDeclaredWinners;
    protected List<rwTeam> declaredWinners = new List<rwTeam>();

    protected List<rwStanding> standings = new List<rwStanding>();

    private string lastDescription;

    public int ScoreGoal { get { return scoreGoal; } }
    public float MaxGameTime { get { return maxGameTime; } }

    void Update()
    {
        if (IsWinConditionActive() && !isGameOver && scoreKeep)
        {
            rwRuleTemplate<rwWinCondition, rwScoreKeep> rule = rwGlobal.RuleMaster.GetRuleTemplate<rwWinCondition, rwScoreKeep>();
            if (rule != null)
            {
                rule.Interact(this, scoreKeep);
            }
        }
    }

    public void SetInitialMaxScoreAndTime(float maxTime, int maxScore)
    {
        maxGameTime = maxTime;
        scoreGoal = maxScore;
        gameTime = 0f;
    }

    public virtual void IncTime()
    {
        gameTime += rwGameTime.DeltaTime;
    }

    public float GetGameTime()
    {
        return gameTime;
    }

    public void SetRemainingTime(float secondsRemaining)
    {
        gameTime = maxGameTime - secondsRemaining;
    }

    public void SetDescription(string description)
    {
        if (description == lastDescription)
        {
            return;
        }
        lastDescription = description;

        if (descriptionText)
        {
            descriptionText.text = description;
        }
        rwGameMode.Instance.OnConditionTextChanged(description);
    }

    #region activity
    public void ActivateWinCondition()
    {
        isActive = true;
        isSuspended = false;
    }

    public void SuspendWinCondition()
    {
        isSuspended = true;
    }

    public void ResumeWinCondition()
    {
        isSuspended = false;
    }

    public bool IsWinConditionActive()
    {
        return isActive && !isSuspended;
    }
    #endregion

    #region standings
    public void ClearStandings()
    {
        standings.Clear();
    }

    public void AddStanding(int place, rwTeam team)
    {
        standings.Add(new rwStanding(place, team));
    }

    // a team below every standing so far
    public void AddStandingLast(rwTeam team)
    {
        standings.Add(new rwStanding(standings.Count, team));
    }

    // a team that takes the place of the standing at index, pushing it and those below back
    public void AddStandingAheadOf(int place, rwTeam team, int index)
    {
        standings.Insert(index, new rwStanding(place, team));
        for (int i = index + 1; i < standings.Count; ++i)
        {
            standings[i].Place++;
        }
    }

    // a team level with the standing at index; those below it drop one place
    public void AddStandingTiedAt(int place, rwTeam team, int index)
    {
        standings.Insert(index + 1, new rwStanding(place, team));
        for (int i = index + 2; i < standings.Count; ++i)
        {
            if (standings[i].Place > place)
            {
                standings[i].Place++;
            }
        }
    }

    public int GetStandingsCount()
    {
        return standings.Count;
    }

    public rwStanding GetStandingsAtIndex(int index)
    {
        return standings[index];
    }

    public List<rwStanding> GetFirstPlaceStandings()
    {
        List<rwStanding> firstPlace = new List<rwStanding>();
        for (int i = 0; i < standings.Count; ++i)
        {
            if (standings[i].Place == 0)
            {
                firstPlace.Add(standings[i]);
            }
        }
        return firstPlace;
    }
    #endregion

    #region game over
    public bool IsGameOver()
    {
        return isGameOver;
    }

    public bool IsGameTied()
    {
        if (hasDeclaredWinners)
        {
            return declaredWinners.Count != 1;
        }
        return GetFirstPlaceStandings().Count > 1;
    }

    // a null team means nobody won
    public void DeclareGameOverSingle(rwTeam winningTeam)
    {
        List<rwTeam> winners = new List<rwTeam>();
        if (winningTeam)
        {
            winners.Add(winningTeam);
        }
        DeclareGameOver(winners);
    }

    public virtual void DeclareGameOver(List<rwTeam> winningTeams)
    {
        if (isGameOver)
        {
            return;
        }

        declaredWinners.Clear();
        for (int i = 0; i < winningTeams.Count; ++i)
        {
            if (winningTeams[i])
            {
                declaredWinners.Add(winningTeams[i]);
            }
        }
        hasDeclaredWinners = true;

        SetTeamPlaces();

        if (rwGameMode.Instance.OnGameOver())
        {
            isGameOver = true;
            Debug.LogFormat("Game over: {0} winning team(s)", declaredWinners.Count);
            CountResults();
            rwGameMode.Instance.CheckGameEndAch();
        }
        else
        {
            // the game mode went to its draw state, which resumes us for the next round
            Debug.Log("Game tied: playing on");
            hasDeclaredWinners = false;
            declaredWinners.Clear();
            SuspendWinCondition();
        }
    }

    protected void SetTeamPlaces()
    {
        List<rwTeam> teams = scoreKeep.GetTeamList();
        for (int i = 0; i < teams.Count; ++i)
        {
            int place = declaredWinners.Count;
            if (declaredWinners.Contains(teams[i]))
            {
                place = 0;
            }
            else
            {
                for (int j = 0; j < standings.Count; ++j)
                {
                    if (standings[j].Team == teams[i])
                    {
                        place = standings[j].Place;
                        break;
                    }
                }
            }
            teams[i].SetPlayersPlace(place);
        }
    }

    protected void CountResults()
    {
        bool tied = IsGameTied();
        List<rwTeam> teams = scoreKeep.GetTeamList();
        for (int i = 0; i < teams.Count; ++i)
        {
            rwEventType result = rwEventType.LOSE;
            if (teams[i].GetTeamPlace() == 0)
            {
                result = tied ? rwEventType.TIE : rwEventType.WIN;
            }

            for (int j = 0; j < teams[i].persistanceList.Count; ++j)
            {
                if (teams[i].persistanceList[j].IsInGame)
                {
                    teams[i].persistanceList[j].IncrementEvent(result);
                }
            }
        }
    }
    #endregion
}
