/*
 * Force-draws cardSpawnCount copies of the named card from the game deck and fires each one for
 * the team at index 0. A count of zero fires nothing but still marks the event fired.
 */
using UnityEngine;

public class rwWaveSpawnCard : rwWaveEvent
{
    public int cardSpawnCount = 0;

    [HideInInspector]
    public string cardName;



    public override void ExecuteEvent()
    {
        for (int i = 0; i < cardSpawnCount; i++)
        {
            rwSlapCard slap = rwGameMode.Instance.Deck.ForceDrawCardInternal(cardName);
            int teamId = rwGameMode.Instance.ScoreKeeper.GetTeamByIndex(0).TeamId;
            rwGameMode.Instance.ScoreKeeper.FireSlapCard(teamId, slap);

        }

        base.ExecuteEvent();
    }

    public override string GetEventDescription()
    {
        return string.Format("Spawns {0}x of Card '{1}'", cardSpawnCount, cardName);
    }
}
