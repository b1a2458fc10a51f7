/*
 * When a bullet hits a player, the player is stunned for the bullet's stunTime and reacts, the
 * bullet plays its hit effect and destroys itself, and SHOT_OTHER_PLAYER goes to the originator
 * only when one exists and holds a rwPlayer.
 */
using UnityEngine;
public class rwPlayerVBullet : rwRuleTemplate<rwPlayer, rwBullet>
{
    public override void InteractCollisionEnter(rwPlayer init, rwBullet bullet, Collision col)
    {
        init.StunPlayer(bullet.stunTime, true);
        bullet.PlayBulletHitVFX();
        bullet.DestroySelf();
        init.IncrementEvent(rwEventType.IVE_BEEN_SHOT);
        init.PerformEventReaction(PlayerEventReactionType.HIT_BY_SHOT);
        if (bullet.GetOriginator() != null && bullet.GetOriginator().HasContainedType<rwPlayer>())
        {
            bullet.GetOriginator().GetContainedObject<rwPlayer>().IncrementEvent(rwEventType.SHOT_OTHER_PLAYER);
        }
    }
}
