/*
 * Stages of a player dias card flip: idle, then turning out and back in on the left or the right.
 * IDLE is 0 so an unset flip state is idle.
 */
public enum FlipType
{
    IDLE = 0,
    OUT_LEFT,
    IN_LEFT,
    OUT_RIGHT,
    IN_RIGHT,
}
