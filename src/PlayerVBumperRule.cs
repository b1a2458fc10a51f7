/*
 * Handles a player hitting a bumper: the first contact's normal is turned to face the player and
 * becomes a horizontal push of bumpForce, with bumpVertForce as the vertical part, and the
 * bumper's rigidbody is put to sleep. rwPlayerVBumper stuns the player for 0.2, applies the push
 * through Bump and then drops it, while the no-drop variant scales the horizontal push by the
 * player's mass and applies it as an impulse.
 */
using UnityEngine;

public class rwPlayerVBumper : rwRuleTemplate<rwPlayer, rwBumper>
{
    public override void InteractCollisionEnter(rwPlayer init, rwBumper bumper, Collision col)
    {
        Vector3 impactPos = col.contacts[0].point;
        Vector3 collisionNormal = col.contacts[0].normal;

        Vector3 impactLineOne = impactPos + collisionNormal;
        Vector3 impactLineTwo = impactPos - collisionNormal;

        // The contact normal's sign isn't fixed, so whichever end of impactPos ± normal is nearer
        // the collider center shows which way faces the player; if impactPos + normal is farther,
        // the normal is flipped.
        if(Vector3.Distance(impactLineOne, init.GetColliderCenter()) > Vector3.Distance(impactLineTwo, init.GetColliderCenter()))
        {
            collisionNormal = -collisionNormal;
        }

        Vector3 calculatedForce = collisionNormal.normalized * bumper.bumpForce;
        // y is overwritten after scaling, so the normal's vertical part is replaced and the
        // vertical push is always bumpVertForce.
        calculatedForce.y = bumper.bumpVertForce;
        init.StunPlayer(0.2f, true);
        init.Bump(calculatedForce, false);
        bumper.GetComponent<Rigidbody>().Sleep();
        init.Drop(Vector3.up * 10, false);
        init.IncrementEvent(rwEventType.BUMPER_COLLIDED);
    }
}

public class rwPlayerVBumperNoDrop : rwRuleTemplate<rwPlayer, rwBumper>
{
    public override void InteractCollisionEnter(rwPlayer init, rwBumper bumper, Collision col)
    {
        Vector3 impactPos = col.contacts[0].point;
        Vector3 collisionNormal = col.contacts[0].normal;

        Vector3 impactLineOne = impactPos + collisionNormal;
        Vector3 impactLineTwo = impactPos - collisionNormal;

        if (Vector3.Distance(impactLineOne, init.GetColliderCenter()) > Vector3.Distance(impactLineTwo, init.GetColliderCenter()))
        {
            collisionNormal = -collisionNormal;
        }

        // Only the horizontal part is multiplied by mass; y is then set to the unscaled
        // bumpVertForce.
        Vector3 calculatedForce = collisionNormal.normalized * bumper.bumpForce * init.PlayerRigidbody.mass;
        calculatedForce.y = bumper.bumpVertForce;
        init.AddForce(calculatedForce, ForceMode.Impulse);
        bumper.GetComponent<Rigidbody>().Sleep();
        init.IncrementEvent(rwEventType.BUMPER_COLLIDED);
    }
}
