/*
 * Ends the round as soon as no balls remain. The check runs after every score and after every ball
 * destruction, so whichever empties the ball list triggers EndRound.
 */
using UnityEngine;


public class rwVictoryBallGameMode : rwGameMode
{

    public override void OnScore(rwPlayerPersistance scoreCausingPlayer, int scoreIncAmt, rwScoreType scoreType, params rwTeam[] teamsToScore)
    {
        base.OnScore(scoreCausingPlayer, scoreIncAmt, scoreType, teamsToScore);


        if (ScoreKeeper.balls.Count == 0)
        {
            EndRound();
        }

    }

    public override void BallDestroyedCallback(rwBall ballObj)
    {
        base.BallDestroyedCallback(ballObj);

        if (ScoreKeeper.balls.Count == 0)
        {
            EndRound();

        }
    }
}
