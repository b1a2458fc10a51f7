/*
 * Timed golf-style win condition in which the lowest score leads. BeginRule saves the current goal
 * profile and ball appearance from the global board and swaps in golf values, and EndRule writes
 * the saved values back. Each Interact advances the clock, flags the sole lowest-scoring team as
 * winning and shows the time remaining.
 */
using UnityEngine;

public class rwWC_GolfRules : rwRuleTemplate<rwWinCondition, rwScoreKeep>
{
    private string lastGoalProfile;
    private string lastBallAppearance;

    override public void BeginRule(){
        lastGoalProfile = rwPersistanceManager.Global().board.GetValue("goal_profile", string.Empty);
        rwPersistanceManager.Global().board.SetValue("goal_profile", "Golf");
        lastBallAppearance = rwPersistanceManager.Global().board.GetValue("ball_appearance", string.Empty);
        rwPersistanceManager.Global().board.SetValue("ball_appearance", "ball_golf");
    }

    override public void EndRule(){
        if(lastGoalProfile != null){
            rwPersistanceManager.Global().board.SetValue("goal_profile", lastGoalProfile);
        }
        if(lastBallAppearance != null){
            rwPersistanceManager.Global().board.SetValue("ball_appearance", lastBallAppearance);
        }
    }

    override public void Interact(rwWinCondition winCondition, rwScoreKeep scoreKeep)
    {
        winCondition.IncTime();
        scoreKeep.SetShouldFlipYelling(true);

        float secondsRemaining = winCondition.MaxGameTime - winCondition.gameTime;
        
        rwTeam winningTeam = scoreKeep.teams[0];
        bool tied = false;
        // Finds the lowest score. tied is set when another team matches the current lowest and
        // cleared when a lower score appears. Scores 3, 3, 2 give the third team alone, while 2,
        // 3, 2 give a tie.
        for(int i = 0; i < scoreKeep.teams.Count; i++){
            if(scoreKeep.teams[i].Score < winningTeam.Score){
                winningTeam = scoreKeep.teams[i];
                tied = false;
            }
            else if(scoreKeep.teams[i].Score == winningTeam.Score && scoreKeep.teams[i] != winningTeam){
                tied = true;
            }
        }
        if(tied){
            winningTeam = null;
        }

        // When time runs out, the game ends with the single leader, or with null on a tie.
        if(secondsRemaining <= 0f){
            winCondition.DeclareGameOverSingle(winningTeam);
        }

        if(winningTeam){
            winningTeam.SetWinning(true);
            for(int i = 0; i < scoreKeep.teams.Count; i++){
                if(scoreKeep.teams[i] != winningTeam){
                    scoreKeep.teams[i].SetWinning(false);
                }
            }
        }
        else {
            for(int i = 0; i < scoreKeep.teams.Count; i++){
                scoreKeep.teams[i].SetWinning(false);
            }
        }

        // For example, 75.4 seconds remaining shows 01:15.
        int minutes = (int)(secondsRemaining / 60f);
        int seconds = (int)(secondsRemaining % 60f);
        winCondition.SetDescription(string.Format("GOLF STROKES: {0:00}:{1:00}", minutes, seconds));
    }
}
