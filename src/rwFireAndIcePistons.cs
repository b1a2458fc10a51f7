/*
 * Plays piston animations on goals: the Animator on the same object gets a "score" trigger when a
 * supported team scores and a "lose" trigger otherwise.
 */
using UnityEngine;

public class rwFireAndIcePistons : rwTeamVictoryIndicator {

    Animator pistonAnimator;

	// Use this for initialization
	void Start () {
        pistonAnimator = GetComponent<Animator>();
	}
	
    protected override void PositiveReaction(float winPercent)
    {
        pistonAnimator.SetTrigger("score");
        base.PositiveReaction(winPercent);
    }

    protected override void NegativeReaction(float otherTeamWinPercent)
    {
        base.NegativeReaction(otherTeamWinPercent);
        pistonAnimator.SetTrigger("lose");
    }
}
