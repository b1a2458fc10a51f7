/*
 * The cards a player holds, the last one picked up on top. A card is played from the hand only
 * while the score keeper takes cards and only if it would change the game; it then leaves the hand
 * and is used up. Otherwise it stays in the hand.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwSlapHand : MonoBehaviour
{
    protected List<rwSlapCard> cards = new List<rwSlapCard>();

    public void AddCard(rwSlapCard card)
    {
        if (card && !cards.Contains(card))
        {
            cards.Add(card);
        }
    }

    // drops cards whose objects are gone
    protected void RemoveLostCards()
    {
        for (int i = cards.Count - 1; i >= 0; --i)
        {
            if (!cards[i])
            {
                cards.RemoveAt(i);
            }
        }
    }

    public int GetCardCount()
    {
        RemoveLostCards();
        return cards.Count;
    }

    public rwSlapCard GetTopCard()
    {
        RemoveLostCards();
        if (cards.Count == 0)
        {
            return null;
        }
        return cards[cards.Count - 1];
    }

    // plays the named card from the hand, taking it from the deck first when the hand lacks it
    public bool PlaySpecificCard(string cardName, rwPlayer player, rwScoreKeep scoreKeep)
    {
        RemoveLostCards();

        rwSlapCard card = null;
        for (int i = cards.Count - 1; i >= 0; --i)
        {
            if (cards[i].IsCard(cardName))
            {
                card = cards[i];
                break;
            }
        }

        if (!card)
        {
            card = rwGameMode.Instance.Deck.ForceDrawCardInternal(cardName);
            if (!card)
            {
                Debug.LogErrorFormat("Could not find card {0} to play", cardName);
                return false;
            }
            AddCard(card);
        }

        return PlayCard(card, player, scoreKeep);
    }

    protected bool PlayCard(rwSlapCard card, rwPlayer player, rwScoreKeep scoreKeep)
    {
        if (!scoreKeep.CanPlaySlapCard())
        {
            Debug.LogFormat("Card {0} cannot be played right now", card.cardName.text);
            return false;
        }
        if (!card.DoesCardChangeGame(player))
        {
            Debug.LogFormat("Card {0} would not change the game", card.cardName.text);
            return false;
        }

        cards.Remove(card);
        card.Play(player, scoreKeep);
        return true;
    }
}
