/*
 * Catches a ball that touches the item while a player holds it, pins the ball at a hold point, and
 * fires it along the holder's aim on interact. Pickup and drop set and clear userCache, and
 * HoldBall needs userCache, so a ball can only be caught while the item is held. Firing turns off
 * ballPickupCollider and starts currentCooldown. Update counts the cooldown down only while no
 * ball is held and turns the collider back on at zero. HoldBall refuses balls until the cooldown
 * is spent.
 */
using UnityEngine;
using Rewired;

public class rwBlunderbuss : rwPickup
{
    public Transform blunderbussBallHoldLocation;
    private rwBall heldBall = null;
    public Collider ballPickupCollider;
    private float currentCooldown;

    public float blunderBussCooldown = 1.0f;

    public float forwardPushForce;

    private rwPlayer userCache = null;

    private void Start()
    {
        AddContainedObject(this);
        GetReferences();

        playerPickupCollider = GetComponent<Collider>();
        // In the dodgeball game mode the lifespan is cut to one second, and that value is recorded
        // as the one a drop restores.
        if (rwDodgeballGameMode.Instance != null)
        {
            limitedLifespan.SetLifeSpan(1.0f);
            originalLifespan = limitedLifespan.lifetime;
        }
    }

    void Update()
    {
        UpdatePickup(DeltaTime);

        // The >= 0 test stops the countdown on the frame it crosses zero, so a 1.0 s cooldown at
        // 60 fps ends after about 60 frames.
        if (currentCooldown >= 0.0f && heldBall == null)
        {
            currentCooldown -= DeltaTime;
            if (currentCooldown <= 0.0f)
            {
                ballPickupCollider.enabled = true;
            }
        }

    }

    public override void OnPlayerInteract(rwPlayer user)
    {
        base.OnPlayerInteract(user);

        if (heldBall != null)
        {

            heldBall.PhysicsController.Reset();
            heldBall.PhysicsController.actingRigidbody.constraints = RigidbodyConstraints.None;

            Vector3 aimCopy = user.aimDir.normalized;
            Debug.DrawLine(user.transform.position, user.transform.position + (aimCopy * forwardPushForce), Color.red, 10.0f);
            

            // Scaling the impulse by the ball's mass makes its velocity change equal
            // forwardPushForce whatever the mass: with forwardPushForce 20 the ball gains 20 units
            // per second along the normalized aim.
            heldBall.AddForce(aimCopy * forwardPushForce * heldBall.PhysicsController.GetMass(), ForceMode.Impulse);
            heldBall.transform.parent = null;
            heldBall.OnBallReleased();

            heldBall = null;
            ballPickupCollider.enabled = false;
            currentCooldown = blunderBussCooldown;
            rwAudioMaster.PlayClip(rwCueName.USE_BLUNDERBUSS, user, 0.0f);
        }
    }

    public override void OnPlayerPickup(rwPlayer user)
    {
        base.OnPlayerPickup(user);

        userCache = user;
    }

    public override void OnPlayerDrop(rwPlayer user)
    {
        base.OnPlayerDrop(user);

        userCache = null;
    }

    public override void OnPickupCollisionEnter(rwBase other, Collision col)
    {
        base.OnPickupCollisionEnter(other, col);
        
        if (other.HasContainedType<rwBall>())
        {
            HoldBall(other.GetContainedObject<rwBall>());
         }

    }

    public void HoldBall(rwBall ball)
    {
        if (heldBall == null && userCache != null && currentCooldown <= 0.0f)
        {
            ball.OnBallHeld(userCache.GetPersistantPlayer());

            heldBall = ball;
            heldBall.AddPlayerTouched(userCache);

            heldBall.PhysicsController.Reset();
            ball.transform.parent = blunderbussBallHoldLocation;
            ball.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            ball.PhysicsController.actingRigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
            // This counts as a catch when the ball was touched under a second ago, has more than
            // one player in its touch list, and its previous toucher is not this holder; otherwise
            // it is a plain pickup.
            if(ball.SinceLastTouch < 1.0f 
                && ball.GetNumPlayersTouched > 1 
                && userCache.GetPersistantPlayer() != ball.GetLastTouchedBeforeCurrent)
            {
                rwAudioMaster.PlayClip(rwCueName.DODGEBALL_CAUGHT, GetOriginator());
                userCache.IncrementEvent(rwEventType.DOGEBALL_CATCH);
            }
            else
            {
                rwAudioMaster.PlayClip(rwCueName.DODGEBALL_PICKUP, GetOriginator());
            }
        }
    }
}
