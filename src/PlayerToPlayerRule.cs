/*
 * Resolves a collision between two players: it picks a hitter and a victim, records collision
 * events, then applies dash damage, knockback impulses and stuns. Both classes share the same
 * choice of roles and outcomes and differ in how force is applied: rwPlayerCollideRule makes
 * players Drop and pushes through PhysicsController, while rwPlayerCollideNoDrop never calls Drop
 * and uses the player's own AddForce. The collision sound plays first, on every contact, before
 * any decision. Roles come from how directly each player was moving at the other, and when that
 * ties, from the stepped impact force.
 */
using UnityEngine;

public class rwPlayerCollideNoDrop : rwRuleTemplate<rwPlayer, rwPlayer>
{
    /// <summary>
    /// Counts a dash hit only when the hitter is over its max speed and the hittee's last
    /// PLAYER_COLLISION was more than 0.1 s ago; that check runs before this call adds
    /// PLAYER_COLLISION to both players. A dash hit is recorded as HIT_OTHER_WITH_DASH across teams
    /// and HIT_FRIEND_WITH_DASH within one team.
    /// </summary>
    protected void DoCollisionEventIncrements(rwPlayer hitter, rwPlayer hittee)
    {
        if (hitter.IsMovingFasterThanMax() && hittee.GetPersistantPlayer().SecondsSinceEvent(rwEventType.PLAYER_COLLISION) > 0.1f)
        {
            hitter.IncrementEvent(hittee.TeamId != hitter.TeamId ? rwEventType.HIT_OTHER_WITH_DASH : rwEventType.HIT_FRIEND_WITH_DASH);
        }
        hittee.IncrementEvent(rwEventType.PLAYER_COLLISION);
        hitter.IncrementEvent(rwEventType.PLAYER_COLLISION);
    }

    public override void InteractCollisionEnter(rwPlayer init, rwPlayer other, Collision col)
    {
        rwAudioMaster.PlayClip(rwCueName.COLLIDE_PLAYER_AND_PLAYER, init, 0);
        Vector3 initPos = init.transform.position;
        Vector3 otherPos = other.transform.position;
        // initDir points from other to init and otherDir from init to other, both of unit length,
        // so each dot below measures how far a player's movement normal points at the other
        // player.
        Vector3 initDir = (initPos - otherPos).normalized;
        Vector3 otherDir = (otherPos - initPos).normalized;

        float initDot = Vector3.Dot(otherDir, init.GetMovementNormal);
        float otherDot = Vector3.Dot(initDir, other.GetMovementNormal);

        // A player barely moving toward the other, with a dot under 0.1, has its dot remapped by
        // rwGameFeelHelper.StepFloat with these fixed arguments before the two dots are compared.
        if (initDot < 0.1f)
        {
            otherDir = Vector3.zero;
            initDot = rwGameFeelHelper.StepFloat(initDot, 0, 0.2f, 5, false);
        }

        if (otherDot < 0.1f)
        {
            initDir = Vector3.zero;
            otherDot = rwGameFeelHelper.StepFloat(otherDot, 0, 0.2f, 5, false);
        }

        rwPlayer victim;
        rwPlayer hitter;

        // Whichever player moves less directly at the other is the victim: with initDot 0.8 and
        // otherDot 0.3, other is the victim and init the hitter. Events are counted here, before
        // the force section below.
        if(initDot < otherDot)
        {
            victim = init;
            hitter = other;
            DoCollisionEventIncrements(hitter, victim);
        }
        else if(otherDot < initDot)
        {
            victim = other;
            hitter = init;
            DoCollisionEventIncrements(hitter, victim);
        }
        else
        {
            //Tie!
            victim = other;
            // With equal dots the roles start as init hitter and other victim, and stepped impact
            // force decides who is knocked back; calcedNormal points from hitter to victim.
            hitter = init;
            Vector3 calcedNormal = (victim.transform.position - hitter.transform.position).normalized;
            // Stronger hitter: the victim is pushed away and up, takes dash damage only if the
            // hitter is over max speed, and gets the large stun while the hitter gets the small
            // one.
            if(hitter.GetSteppedImpactForce > victim.GetSteppedImpactForce)
            {
                DoCollisionEventIncrements(hitter, victim);
                if (hitter.IsMovingFasterThanMax())
                {
                    victim.TakeDamage(hitter.GetDashDamage(), hitter, false);
                }
                victim.AddForce(calcedNormal * hitter.GetSteppedImpactForce, ForceMode.Impulse);
                victim.AddForce(Vector3.up * hitter.GetVerticalKickImpactVPlayer, ForceMode.Impulse);
                victim.StunPlayer(victim.GetLargeStunTime(), true);
                hitter.StunPlayer(hitter.GetSmallStunTime(), false);
            }
            else if (hitter.GetSteppedImpactForce < victim.GetSteppedImpactForce)
            {
                // Stronger victim: the roles flip, so events, damage and knockback go the other
                // way, with the hitter pushed along -calcedNormal.
                DoCollisionEventIncrements(victim, hitter);
                if (victim.IsMovingFasterThanMax())
                {
                    hitter.TakeDamage(victim.GetDashDamage(), victim, false);
                }
                hitter.AddForce(-calcedNormal * victim.GetSteppedImpactForce, ForceMode.Impulse);
                hitter.AddForce(Vector3.up * victim.GetVerticalKickImpactVPlayer, ForceMode.Impulse);
                hitter.StunPlayer(hitter.GetLargeStunTime(), true);
                victim.StunPlayer(victim.GetSmallStunTime(), false);
            }
            else
            {
                // Equal forces: both sides count events, each may take the other's dash damage,
                // and each is pushed by half the other's force and given the large stun.
                DoCollisionEventIncrements(hitter, victim);
                DoCollisionEventIncrements(victim, hitter);

                if (hitter.IsMovingFasterThanMax())
                {
                    victim.TakeDamage(hitter.GetDashDamage(), hitter, false);
                }
                if (victim.IsMovingFasterThanMax())
                {
                    hitter.TakeDamage(victim.GetDashDamage(), victim, false);
                }

                victim.AddForce(calcedNormal * (hitter.GetSteppedImpactForce * 0.5f), ForceMode.Impulse);
                victim.AddForce(Vector3.up * hitter.GetVerticalKickImpactVPlayer, ForceMode.Impulse);
                victim.StunPlayer(victim.GetLargeStunTime(), true);

                hitter.AddForce(-calcedNormal * (victim.GetSteppedImpactForce * 0.5f), ForceMode.Impulse);
                hitter.AddForce(Vector3.up * victim.GetVerticalKickImpactVPlayer, ForceMode.Impulse);
                hitter.StunPlayer(hitter.GetLargeStunTime(), true);
            }
            // Returning here keeps the non-tie section from applying a second round of forces.
            return;
        }

        // finalNormal points from hitter to victim. In every branch below the victim is knocked
        // along it with the hitter's force and a vertical kick, and gets the large stun.
        Vector3 finalNormal = (victim.transform.position - hitter.transform.position).normalized;
        if (hitter.GetSteppedImpactForce > victim.GetSteppedImpactForce)
        {
            if (hitter.IsMovingFasterThanMax())
            {
                victim.TakeDamage(hitter.GetDashDamage(), hitter, false);
            }
            victim.AddForce(finalNormal * hitter.GetSteppedImpactForce, ForceMode.Impulse);
            victim.AddForce(Vector3.up * hitter.GetVerticalKickImpactVPlayer, ForceMode.Impulse);
            victim.StunPlayer(victim.GetLargeStunTime(), true);
            hitter.StunPlayer(hitter.GetSmallStunTime(), false);
        }
        else if (hitter.GetSteppedImpactForce < victim.GetSteppedImpactForce)
        {
            // Weaker hitter: besides knocking the victim, the hitter recoils along -finalNormal
            // with the victim's force scaled by otherDot, the other player's possibly remapped
            // dot, whichever role that player holds.
            if (hitter.IsMovingFasterThanMax())
            {
                victim.TakeDamage(hitter.GetDashDamage(), hitter, false);
            }
            victim.AddForce(finalNormal * hitter.GetSteppedImpactForce, ForceMode.Impulse);
            victim.AddForce(Vector3.up * hitter.GetVerticalKickImpactVPlayer, ForceMode.Impulse);
            victim.StunPlayer(victim.GetLargeStunTime(), true);

            hitter.AddForce(-finalNormal * victim.GetSteppedImpactForce * (otherDot / 1), ForceMode.Impulse);
            hitter.StunPlayer(hitter.GetSmallStunTime(), false);
        }
        else
        {
            // Equal forces: the hitter recoils as in the weaker case and also gets half of its own
            // vertical kick upward.
            if (hitter.IsMovingFasterThanMax())
            {
                victim.TakeDamage(hitter.GetDashDamage(), hitter, false);
            }
            victim.AddForce(finalNormal * hitter.GetSteppedImpactForce, ForceMode.Impulse);
            victim.AddForce(Vector3.up * hitter.GetVerticalKickImpactVPlayer, ForceMode.Impulse);
            victim.StunPlayer(victim.GetLargeStunTime(), true);

            hitter.AddForce(-finalNormal * victim.GetSteppedImpactForce * (otherDot / 1), ForceMode.Impulse);
            hitter.AddForce(Vector3.up * hitter.GetVerticalKickImpactVPlayer * 0.5f, ForceMode.Impulse);
            hitter.StunPlayer(hitter.GetSmallStunTime(), false);
        }
    }
}

public class rwPlayerCollideRule : rwRuleTemplate<rwPlayer, rwPlayer>
{
    /// <summary>
    /// Same counting as in the no-drop rule: the dash check reads the hittee's last collision
    /// before both players get PLAYER_COLLISION.
    /// </summary>
    protected void DoCollisionEventIncrements(rwPlayer hitter, rwPlayer hittee)
    {
        if (hitter.IsMovingFasterThanMax() && hittee.GetPersistantPlayer().SecondsSinceEvent(rwEventType.PLAYER_COLLISION) > 0.1f)
        {
            hitter.IncrementEvent(hittee.TeamId != hitter.TeamId ? rwEventType.HIT_OTHER_WITH_DASH : rwEventType.HIT_FRIEND_WITH_DASH);
        }
        hittee.IncrementEvent(rwEventType.PLAYER_COLLISION);
        hitter.IncrementEvent(rwEventType.PLAYER_COLLISION);
    }

    /// <summary>
    /// Roles are chosen exactly as in rwPlayerCollideNoDrop; only how each outcome moves the
    /// players differs.
    /// </summary>
    public override void InteractCollisionEnter( rwPlayer init, rwPlayer other, Collision col )
    {
        rwAudioMaster.PlayClip(rwCueName.COLLIDE_PLAYER_AND_PLAYER, init, 0);
        Vector3 initPos = init.transform.position;
        Vector3 otherPos = other.transform.position;
        Vector3 initDir = (initPos - otherPos).normalized;
        Vector3 otherDir = (otherPos - initPos).normalized;

        float initDot = Vector3.Dot(otherDir, init.GetMovementNormal);
        float otherDot = Vector3.Dot(initDir, other.GetMovementNormal);

        if (initDot < 0.1f)
        {
            otherDir = Vector3.zero;
            initDot = rwGameFeelHelper.StepFloat(initDot, 0, 0.2f, 5, false);
        }

        if (otherDot < 0.1f)
        {
            initDir = Vector3.zero;
            otherDot = rwGameFeelHelper.StepFloat(otherDot, 0, 0.2f, 5, false);
        }

        rwPlayer victim;
        rwPlayer hitter;

        if (initDot < otherDot)
        {
            victim = init;
            hitter = other;
            DoCollisionEventIncrements(hitter, victim);
        }
        else if (otherDot < initDot)
        {
            victim = other;
            hitter = init;
            DoCollisionEventIncrements(hitter, victim);
        }
        else
        {
            //Tie!
            victim = other;
            hitter = init;
            Vector3 calcedNormal = (victim.transform.position - hitter.transform.position).normalized;
            // Tie, stronger hitter: the victim is made to Drop with (up + calcedNormal) * 10
            // before its impulses, then takes damage and stuns as in the no-drop rule.
            if (hitter.GetSteppedImpactForce > victim.GetSteppedImpactForce)
            {
                DoCollisionEventIncrements(hitter, victim);
                victim.Drop((Vector3.up + calcedNormal) * 10, false);
                victim.PhysicsController.AddForce(calcedNormal * hitter.GetSteppedImpactForce, ForceMode.Impulse, false);
                victim.PhysicsController.AddForce(Vector3.up * hitter.GetVerticalKickImpactVPlayer, ForceMode.Impulse, false);
                if (hitter.IsMovingFasterThanMax())
                {
                    victim.TakeDamage(hitter.GetDashDamage(), hitter, false);
                }
                victim.StunPlayer(victim.GetLargeStunTime(), true);
                hitter.StunPlayer(hitter.GetSmallStunTime(), false);
            }
            else if (hitter.GetSteppedImpactForce < victim.GetSteppedImpactForce)
            {
                // Stronger victim: the hitter drops and is pushed along -calcedNormal instead.
                DoCollisionEventIncrements(victim, hitter);
                hitter.Drop((Vector3.up + calcedNormal) * 10, false);
                hitter.PhysicsController.AddForce(-calcedNormal * victim.GetSteppedImpactForce, ForceMode.Impulse, false);
                hitter.PhysicsController.AddForce(Vector3.up * victim.GetVerticalKickImpactVPlayer, ForceMode.Impulse, false);
                if (victim.IsMovingFasterThanMax())
                {
                    hitter.TakeDamage(victim.GetDashDamage(), victim, false);
                }
                hitter.StunPlayer(hitter.GetLargeStunTime(), true);
                victim.StunPlayer(victim.GetSmallStunTime(), false);
            }
            else
            {
                // Equal forces: both players drop, each is pushed by half the other's force, and
                // both get the large stun.
                DoCollisionEventIncrements(hitter, victim);
                DoCollisionEventIncrements(victim, hitter);
                victim.Drop((Vector3.up + calcedNormal) * 10, false);
                victim.PhysicsController.AddForce(calcedNormal * (hitter.GetSteppedImpactForce * 0.5f), ForceMode.Impulse, false);
                victim.PhysicsController.AddForce(Vector3.up * hitter.GetVerticalKickImpactVPlayer, ForceMode.Impulse, false);
                if (hitter.IsMovingFasterThanMax())
                {
                    victim.TakeDamage(hitter.GetDashDamage(), hitter, false);
                }
                victim.StunPlayer(victim.GetLargeStunTime(), true);

                hitter.Drop((Vector3.up + calcedNormal) * 10, false);
                hitter.PhysicsController.AddForce(-calcedNormal * (victim.GetSteppedImpactForce * 0.5f), ForceMode.Impulse, false);
                hitter.PhysicsController.AddForce(Vector3.up * victim.GetVerticalKickImpactVPlayer, ForceMode.Impulse, false);
                if (victim.IsMovingFasterThanMax())
                {
                    hitter.TakeDamage(victim.GetDashDamage(), victim, false);
                }
                hitter.StunPlayer(hitter.GetLargeStunTime(), true);
            }
            return;
        }

        Vector3 finalNormal = (victim.transform.position - hitter.transform.position).normalized;
        // The victim drops in every outcome; the hitter also drops only when it is weaker, not
        // when forces are equal.
        if(hitter.GetSteppedImpactForce > victim.GetSteppedImpactForce)
        {
            victim.Drop((Vector3.up + finalNormal) * 10, false);
            victim.PhysicsController.AddForce(finalNormal * hitter.GetSteppedImpactForce, ForceMode.Impulse, false);
            victim.PhysicsController.AddForce(Vector3.up * hitter.GetVerticalKickImpactVPlayer, ForceMode.Impulse, false);
            if (hitter.IsMovingFasterThanMax())
            {
                victim.TakeDamage(hitter.GetDashDamage(), hitter, false);
            }
            victim.StunPlayer(victim.GetLargeStunTime(), true);
            hitter.StunPlayer(hitter.GetSmallStunTime(), false);
        }
        else if (hitter.GetSteppedImpactForce < victim.GetSteppedImpactForce)
        {
            victim.Drop((Vector3.up + finalNormal) * 10, false);
            victim.PhysicsController.AddForce(finalNormal * hitter.GetSteppedImpactForce, ForceMode.Impulse, false);
            victim.PhysicsController.AddForce(Vector3.up * hitter.GetVerticalKickImpactVPlayer, ForceMode.Impulse, false);
            if (hitter.IsMovingFasterThanMax())
            {
                victim.TakeDamage(hitter.GetDashDamage(), hitter, false);
            }
            victim.StunPlayer(victim.GetLargeStunTime(), true);

            hitter.Drop((Vector3.up + finalNormal) * 10, false);
            // Recoil is scaled by otherDot, as in the no-drop rule.
            hitter.PhysicsController.AddForce(-finalNormal * victim.GetSteppedImpactForce * (otherDot / 1), ForceMode.Impulse, false);
            hitter.StunPlayer(hitter.GetSmallStunTime(), false);
        }
        else
        {
            victim.Drop((Vector3.up + finalNormal) * 10, false);
            victim.PhysicsController.AddForce(finalNormal * hitter.GetSteppedImpactForce, ForceMode.Impulse, false);
            victim.PhysicsController.AddForce(Vector3.up * hitter.GetVerticalKickImpactVPlayer, ForceMode.Impulse, false);
            if (hitter.IsMovingFasterThanMax())
            {
                victim.TakeDamage(hitter.GetDashDamage(), hitter, false);
            }
            victim.StunPlayer(victim.GetLargeStunTime(), true);

            // Equal forces: the hitter recoils without a Drop and adds half of its own vertical
            // kick.
            hitter.PhysicsController.AddForce(-finalNormal * victim.GetSteppedImpactForce * (otherDot / 1), ForceMode.Impulse, false);
            hitter.PhysicsController.AddForce(Vector3.up * hitter.GetVerticalKickImpactVPlayer * 0.5f, ForceMode.Impulse, false);
            hitter.StunPlayer(hitter.GetSmallStunTime(), false);
        }
    }
}
