/*
 * Score-goal win condition that advances the clock and rebuilds the standings from raw scores on
 * each call. The team alone in first place is flagged as winning. The game ends when the highest
 * team score reaches ScoreGoal, and every first-place team is passed to DeclareGameOver. The
 * description shows the goal on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwWC_TrophyTroublesWinCondition : rwRuleTemplate<rwWinCondition, rwScoreKeep>
{
    override public void Interact(rwWinCondition winCondition, rwScoreKeep scoreKeep)
    {
        winCondition.IncTime();
        scoreKeep.SetShouldFlipYelling(false);

        float secondsRemaining = winCondition.MaxGameTime - winCondition.gameTime;

        // Starts at 0, so negative scores never raise it. With scores -2 and -5 it stays 0.
        int highestTeamScore = 0;

        winCondition.ClearStandings();
        for(int i = 0; i < scoreKeep.teams.Count; i++)
        {
            // Track the highest team score
            bool teamIsSorted = false;
            // Tracked in the same pass that places the team in the standings.
            if (scoreKeep.teams[i].Score > highestTeamScore)
            {
                highestTeamScore = scoreKeep.teams[i].Score;
            }

            //iterate all standings to find where this team belongs
            for(int j = 0; j < winCondition.GetStandingsCount(); j++)
            {
                int place = winCondition.GetStandingsAtIndex(j).Place;
                //if higher place
                if(scoreKeep.teams[i].Score > winCondition.GetStandingsAtIndex(j).Team.Score){
                    winCondition.AddStandingAheadOf(place, scoreKeep.teams[i], j);
                    teamIsSorted = true;
                    break;
                }
                //if tied
                if(scoreKeep.teams[i].Score == winCondition.GetStandingsAtIndex(j).Team.Score){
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
        // Only a lone leader is flagged as winning. Shared first place clears every flag.
        if(winningTeams.Count == 1){
            winningTeams[0].Team.SetWinning(true);
            for(int i = 0; i < scoreKeep.teams.Count; i++){
                if(scoreKeep.teams[i] != winningTeams[0].Team){
                    scoreKeep.teams[i].SetWinning(false);
                }
            }
        }
        else {
            for(int i = 0; i < scoreKeep.teams.Count; i++){
                scoreKeep.teams[i].SetWinning(false);
            }
        }

        // With a goal of 10 and two teams on 10, both first-place teams are declared winners
        // together.
        if (highestTeamScore >= winCondition.ScoreGoal)
        {
            List<rwTeam> teams = new List<rwTeam>();
            for(int i = 0; i < winningTeams.Count; i++){
                teams.Add(winningTeams[i].Team);
            }
            winCondition.DeclareGameOver(teams);            
        }

        // The {0:00} format pads to two digits, so a goal of 5 reads FIRST TO 05.
        winCondition.SetDescription(string.Format("FIRST TO {0:00}", winCondition.ScoreGoal));
    }
}
