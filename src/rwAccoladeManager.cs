/*
 * Hands out end-of-match accolades from what the players did in the game. Each accolade belongs
 * to one event; in the order listed, it goes to the player with the highest game total of that
 * event among those still without one (ties go to the earlier player, and a total of zero earns
 * nothing). Players left over get the participation accolade.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwAccoladeManager : MonoBehaviour
{
    protected static readonly rwEventType[] accoladeEvents = {
        rwEventType.SCORE,
        rwEventType.DAMAGE_DEALT,
        rwEventType.KICK_BALL,
        rwEventType.TRAITOR_SCORE,
        rwEventType.DEATH,
        rwEventType.PICKUP_CARD,
        rwEventType.DASH,
        rwEventType.JUMP,
    };

    protected static readonly rwAccolade[] accolades = {
        new rwAccolade("Top Scorer", "Scored the most"),
        new rwAccolade("Wrecking Ball", "Dealt the most damage"),
        new rwAccolade("Ball Hog", "Kicked the ball the most"),
        new rwAccolade("Double Agent", "Scored for the other side"),
        new rwAccolade("Scrap Heap", "Blew up the most"),
        new rwAccolade("Card Shark", "Picked up the most cards"),
        new rwAccolade("Speed Demon", "Dashed the most"),
        new rwAccolade("Pogo Stick", "Jumped the most"),
    };

    protected static readonly rwAccolade participationAccolade = new rwAccolade("Participant", "Showed up to play");

    protected Dictionary<rwPlayerPersistance, rwAccolade> awarded = new Dictionary<rwPlayerPersistance, rwAccolade>();

    public void GenerateAccoladesForPlayers(List<rwPlayerPersistance> players)
    {
        awarded.Clear();

        for (int a = 0; a < accoladeEvents.Length; ++a)
        {
            rwPlayerPersistance best = null;
            long bestTotal = 0;
            for (int i = 0; i < players.Count; ++i)
            {
                if (!players[i] || awarded.ContainsKey(players[i]))
                {
                    continue;
                }
                long total = players[i].GetEventGameTotal(accoladeEvents[a]);
                if (total > bestTotal)
                {
                    bestTotal = total;
                    best = players[i];
                }
            }
            if (best)
            {
                awarded.Add(best, accolades[a]);
            }
        }

        for (int i = 0; i < players.Count; ++i)
        {
            if (players[i] && !awarded.ContainsKey(players[i]))
            {
                awarded.Add(players[i], participationAccolade);
            }
        }
    }

    public rwAccolade GetAccoladeForPlayer(rwPlayerPersistance player)
    {
        rwAccolade accolade;
        if (player && awarded.TryGetValue(player, out accolade))
        {
            return accolade;
        }
        return participationAccolade;
    }
}
