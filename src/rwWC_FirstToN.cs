/*
 * Win condition that ends the game once any team's absolute score reaches the goal. Each call
 * rebuilds the standings from scratch by inserting teams one at a time. A team is marked as
 * winning only when it holds first place alone. All first-place teams are passed to
 * DeclareGameOver, so a tie at the goal ends the game with several winners.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwWC_FirstToN : rwRuleTemplate<rwWinCondition, rwScoreKeep>
{
    override public void Interact(rwWinCondition winCondition, rwScoreKeep scoreKeep)
    {
        scoreKeep.SetShouldFlipYelling(false);
        winCondition.SetDescription(string.Format("FIRST TO {0}", winCondition.ScoreGoal));

        bool isGameOver = false;

        winCondition.ClearStandings();
        for(int i = 0; i < scoreKeep.teams.Count; i++)
        {
            // Uses the absolute value, so a score of -5 also meets a goal of 5.
            if (Mathf.Abs(scoreKeep.teams[i].Score) >= winCondition.ScoreGoal) {
                isGameOver = true;
            }

            //iterate all standings to find where this team belongs
            bool teamIsSorted = false;
            // Walks the existing standings in order. The team is inserted before the first entry
            // it beats, or joins the first entry it equals. If the earlier entries run from
            // highest score down, they stay that way.
            for(int j = 0; j < winCondition.GetStandingsCount(); j++){
                int place = winCondition.GetStandingsAtIndex(j).Place;
                //if higher place
                if(Mathf.Abs(scoreKeep.teams[i].Score) > winCondition.GetStandingsAtIndex(j).Team.Score){
                    Debug.LogFormat("Team {0} is ahead of Team {1}", scoreKeep.teams[i].TeamName, winCondition.GetStandingsAtIndex(j).Team.TeamName);
                    winCondition.AddStandingAheadOf(place, scoreKeep.teams[i], j);
                    teamIsSorted = true;
                    break;
                }
                //if tied
                if(Mathf.Abs(scoreKeep.teams[i].Score) == winCondition.GetStandingsAtIndex(j).Team.Score){
                    Debug.LogFormat("Team {0} is tied with Team {1}", scoreKeep.teams[i].TeamName, winCondition.GetStandingsAtIndex(j).Team.TeamName);
                    winCondition.AddStandingTiedAt(place, scoreKeep.teams[i], j);
                    teamIsSorted = true;
                    break;
                }
            }

            //if all other teams have been iterated past, this team is in last
            if(teamIsSorted == false){
                winCondition.AddStandingLast(scoreKeep.teams[i]);
            }
        }

        List<rwStanding> winningTeams = winCondition.GetFirstPlaceStandings();
        // Only a single first-place team is flagged as winning. A tie or empty standings clear
        // every flag.
        if(winningTeams.Count == 1){
            winningTeams[0].Team.SetWinning(true);
            for(int i = 0; i < scoreKeep.teams.Count; i++){
                if(scoreKeep.teams[i] != winningTeams[0].Team){
                    scoreKeep.teams[i].SetWinning(false);
                }
            }
        } else {
            for(int i = 0; i < scoreKeep.teams.Count; i++){
                scoreKeep.teams[i].SetWinning(false);
            }
        }

        // Checked after the standings are rebuilt, so the declared winners reflect this call's
        // scores.
        if(isGameOver){
            List<rwTeam> teams = new List<rwTeam>();
            for(int i = 0; i < winningTeams.Count; i++){
                teams.Add(winningTeams[i].Team);
            }
            winCondition.DeclareGameOver(teams);
        }
    }
}
