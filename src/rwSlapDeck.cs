/*
 * The mode's deck of slap cards. Each card is a JSON TextAsset in Resources/<cardFolder>, named by
 * its id; LoadAndSetDeck keeps the ones the mode allows (every card there when it names none).
 * Drawing takes the next id from a shuffled pile, which is refilled with the whole deck once it
 * runs out, and builds a new card object under the deck from that card's data.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class rwSlapDeck : MonoBehaviour
{
    [Tooltip("Resources folder holding one JSON file per card")]
    public string cardFolder = "Cards";

    [Tooltip("Indicator that follows the player holding a card (rwPlayerModIndicator)")]
    public GameObject modIndicatorPrefab;

    // card id -> the card's JSON text
    protected Dictionary<string, string> cardTexts = new Dictionary<string, string>();
    protected List<string> deckCards = new List<string>();
    protected List<string> drawPile = new List<string>();

    public void LoadAndSetDeck(List<string> allowedCards)
    {
        deckCards.Clear();
        drawPile.Clear();

        List<string> cardIds = new List<string>();
        if (allowedCards != null && allowedCards.Count > 0)
        {
            cardIds.AddRange(allowedCards);
        }
        else
        {
            Object[] assets = Resources.LoadAll(cardFolder);
            for (int i = 0; i < assets.Length; ++i)
            {
                if (assets[i] is TextAsset)
                {
                    cardIds.Add(assets[i].name);
                }
            }
        }

        for (int i = 0; i < cardIds.Count; ++i)
        {
            if (!deckCards.Contains(cardIds[i]) && LoadCardText(cardIds[i]) != null)
            {
                deckCards.Add(cardIds[i]);
            }
        }

        Debug.LogFormat("Deck {0} holds {1} cards", name, deckCards.Count);
    }

    protected string LoadCardText(string cardId)
    {
        string text;
        if (cardTexts.TryGetValue(cardId, out text))
        {
            return text;
        }

        TextAsset asset = Resources.Load<TextAsset>(string.Format("{0}/{1}", cardFolder, cardId));
        if (!asset)
        {
            Debug.LogErrorFormat("Could not find card {0}", cardId);
            return null;
        }
        if (!rwAlterEvent.IsValid(JSON.Parse(asset.text)))
        {
            Debug.LogErrorFormat("Card {0} is invalid", cardId);
            return null;
        }

        cardTexts.Add(cardId, asset.text);
        return asset.text;
    }

    // finds a card by id or by its shown name
    protected string FindCardId(string cardName)
    {
        foreach (KeyValuePair<string, string> card in cardTexts)
        {
            if (string.Equals(card.Key, cardName, System.StringComparison.OrdinalIgnoreCase))
            {
                return card.Key;
            }
        }
        foreach (KeyValuePair<string, string> card in cardTexts)
        {
            if (string.Equals((string)JSON.Parse(card.Value)["name"], cardName, System.StringComparison.OrdinalIgnoreCase))
            {
                return card.Key;
            }
        }

        return LoadCardText(cardName) != null ? cardName : null;
    }

    protected rwSlapCard CreateCard(string cardId)
    {
        string text = LoadCardText(cardId);
        if (text == null)
        {
            return null;
        }

        GameObject cardObj = new GameObject(cardId);
        cardObj.transform.SetParent(transform, false);

        rwSlapCard card = cardObj.AddComponent<rwSlapCard>();
        card.modIndicatorPrefab = modIndicatorPrefab;
        card.SetCard(cardId, JSON.Parse(text));

        return card;
    }

    protected string NextCardId()
    {
        if (deckCards.Count == 0)
        {
            return null;
        }

        if (drawPile.Count == 0)
        {
            drawPile.AddRange(deckCards);
            for (int i = drawPile.Count - 1; i > 0; --i)
            {
                int swap = Random.Range(0, i + 1);
                string temp = drawPile[i];
                drawPile[i] = drawPile[swap];
                drawPile[swap] = temp;
            }
        }

        string cardId = drawPile[drawPile.Count - 1];
        drawPile.RemoveAt(drawPile.Count - 1);
        return cardId;
    }

    public rwSlapCard DrawCard()
    {
        string cardId = NextCardId();
        if (cardId == null)
        {
            Debug.LogWarningFormat("Deck {0} has no cards to draw", name);
            return null;
        }
        return CreateCard(cardId);
    }

    // prefers a card that would change the game for the player, trying each card once at most
    public rwSlapCard DrawCard(rwPlayer player)
    {
        rwSlapCard card = DrawCard();
        if (player)
        {
            for (int i = 1; i < deckCards.Count && card && !card.DoesCardChangeGame(player); ++i)
            {
                Destroy(card.gameObject);
                card = DrawCard();
            }
        }
        return card;
    }

    // the named card, whether or not the mode allows it
    public rwSlapCard ForceDrawCardInternal(string cardName)
    {
        string cardId = FindCardId(cardName);
        if (cardId == null)
        {
            return null;
        }
        return CreateCard(cardId);
    }

    // plays the named card at once for the first player (or the whole game when nobody is playing)
    public void DebugPlayCard(string cardName)
    {
        rwSlapCard card = ForceDrawCardInternal(cardName);
        if (!card)
        {
            Debug.LogErrorFormat("Deck could not play card {0}", cardName);
            return;
        }

        rwBase instigator = rwPersistanceManager.Global();
        rwPlayerPersistance firstPlayer = rwPersistantPlayerManager.Instance.GetFirstAvailablePlayer();
        if (firstPlayer && firstPlayer.HasCurrentPlayer)
        {
            instigator = firstPlayer.CurrentPlayer;
        }

        card.Play(instigator, rwGameMode.Instance ? rwGameMode.Instance.ScoreKeeper : null);
    }
}
