/*
 * One slap card drawn from the deck. Its rwAlterEvent holds what the card does, read from the
 * card's JSON; the card adds its name and flavour text, its back (by card type) and the indicator
 * that follows the player who picked it up. Playing it shows it on the ticker, applies its alters
 * with the player as instigator, lets the player call it out and uses the card up.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

[RequireComponent(typeof(rwAlterEvent))]
public class rwSlapCard : MonoBehaviour
{
    public Text cardName;
    public Text flavorText;
    public Sprite cardBack;
    public rwCardType cardType;

    // the name the deck knows the card by (its data file)
    public string cardId;

    public GameObject modIndicatorPrefab;

    protected rwAlterEvent alterEvent;
    protected rwPlayerModIndicator modIndicator;

    void Awake()
    {
        alterEvent = GetComponent<rwAlterEvent>();

        if (!cardName)
        {
            cardName = CreateText("CardName");
        }
        if (!flavorText)
        {
            flavorText = CreateText("FlavorText");
        }
    }

    private Text CreateText(string textName)
    {
        GameObject textObj = new GameObject(textName);
        textObj.transform.SetParent(transform, false);
        return textObj.AddComponent<Text>();
    }

    public rwAlterEvent AlterEvent
    {
        get
        {
            if (!alterEvent)
            {
                alterEvent = GetComponent<rwAlterEvent>();
            }
            return alterEvent;
        }
    }

    // throws for a name that is no card type
    public static rwCardType GetCardTypeFromString(string typeName)
    {
        return (rwCardType)System.Enum.Parse(typeof(rwCardType), typeName, true);
    }

    public void SetCard(string id, JSONNode data)
    {
        cardId = id;
        name = string.Format("Card_{0}", id);

        AlterEvent.SetValues(data);
        cardType = AlterEvent.cardType;
        cardName.text = AlterEvent.alter_name;
        flavorText.text = AlterEvent.flavorText;
        cardBack = rwStaticLoading.GetLoadedSprite(string.Format("card_{0}", cardType.ToString().ToLower()));
    }

    public bool IsCard(string nameOrId)
    {
        return string.Equals(cardId, nameOrId, System.StringComparison.OrdinalIgnoreCase) ||
            string.Equals(cardName.text, nameOrId, System.StringComparison.OrdinalIgnoreCase);
    }

    public bool DoesCardChangeGame(rwBase instigator)
    {
        return AlterEvent.DoesAlterChangeGame(instigator);
    }

    public void SpawnModIndicator(rwPlayer player, Vector3 position)
    {
        if (!modIndicatorPrefab)
        {
            return;
        }

        GameObject indicatorObj = rwStaticLoading.InstantiateInPool(rwPoolType.CARDS, modIndicatorPrefab, position, Quaternion.identity, null);
        modIndicator = indicatorObj.GetComponent<rwPlayerModIndicator>();
        if (modIndicator)
        {
            modIndicator.SetSprite(cardBack);
            modIndicator.SetPlayer(player);
        }
    }

    public void Play(rwBase instigator, rwScoreKeep scoreKeep)
    {
        Debug.LogFormat("Playing card {0}", cardName.text);

        rwPlayer player = instigator as rwPlayer;
        if (scoreKeep)
        {
            scoreKeep.SetPlayingCard(this, (player && player.team) ? player.team.GetTeamColor(0) : Color.white);
        }

        AlterEvent.ApplyAlter(instigator);

        if (player)
        {
            player.IncrementEvent(rwEventType.USE_CARD);
            player.PlayCardNotify(cardName.text);
        }
        if (modIndicator)
        {
            modIndicator.DoActivationFeedback();
            modIndicator = null;
        }
        if (scoreKeep && scoreKeep.playingCard == this)
        {
            scoreKeep.playingCard = null;
        }

        Destroy(gameObject);
    }
}
