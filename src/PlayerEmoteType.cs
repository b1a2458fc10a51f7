// The moods an avatar can show in its emote bubble (rwPlayer.Emote, rwEmoteUI).
public enum PlayerEmoteType
{
    HAPPY,
    ANGRY,
    SAD,
    NEUTRAL
}
