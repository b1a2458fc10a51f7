// Game events an avatar reacts to with controller rumble (rwPlayer.PerformEventReaction).
public enum PlayerEventReactionType
{
    BALL_KICK,
    ITEM_PICKUP,
    PLAYER_HIT,
    ROUND_OVER,
    PLAYER_DIE,
    HIT_BY_BAT,
    HIT_BY_SHOT,
    SHOT_BULLET,
    HIT_WITH_BAT,
    JUMP
}
