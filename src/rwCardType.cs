/*
 * What a slap card changes, as named by a card's "card_type"; it picks the card's back.
 */
public enum rwCardType
{
    UNKNOWN = 0,
    BALL,
    PLAYER,
    RULE,
    ITEM
}
