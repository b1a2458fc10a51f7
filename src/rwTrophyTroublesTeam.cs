/*
 * Team variant that spawns no goal object and uses a score sprite named after the team plus
 * "_score_back".
 */
using UnityEngine;

public class rwTrophyTroublesTeam : rwTeam
{
	protected override void SpawnGoalObject()
	{
	}
	
	public override Sprite GetScoreUISprite()
	{
		return rwStaticLoading.GetLoadedSprite(string.Format("{0}_score_back", TeamName));
	}
}
