/// <summary>
/// Spawns balls from every entry in the score keeper's ballSpawnInfo; only the first argument is
/// used.
/// </summary>
public class rwStartRoundRule : rwRuleTemplate<rwScoreKeep, rwScoreKeep>
{
    public override void Interact(rwScoreKeep to, rwScoreKeep from)
    {
        for (int i = 0; i < to.ballSpawnInfo.Count; ++i)
        {
            to.ballSpawnInfo[i].SpawnBalls();
        }
    }
}
