/*
 * Implements a ball that, on hitting a player, pushes them with its own momentum at the first
 * contact point and deals damage scaled by its speed.
 */
using UnityEngine;

public class rwMetalSpikeBall : rwBall
{
    public float damageToDeal = 5;

    protected override void OnCollision(Collision other)
    {
        rwBase rw = other.gameObject.GetComponent<rwBase>();
        if (rw == null)
            return;

        bool isPlayer = rw.HasContainedType<rwPlayer>();

        if (isPlayer)
        {
            rw.AddForceAtPosition(PhysicsController.Velocity * PhysicsController.GetMass(), other.contacts[0].point, ForceMode.Impulse);
            // Damage is damageToDeal times speed, so 5 at 4 units per second deals 20, credited to
            // the last toucher, or the ball itself before anyone has touched it.
            rw.GetContainedObject<rwPlayer>().TakeDamage(damageToDeal * PhysicsController.Velocity.magnitude, GetLastTouchedPlayer() ? (rwBase)GetLastTouchedPlayer() : this, true);
        }

        base.OnCollision(other);
    }
}
