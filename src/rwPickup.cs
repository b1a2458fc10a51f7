/*
 * Base for items a player can hold. Pickup makes the rigidbody kinematic, sets the originator,
 * rescales the item to the player and pauses any limited lifespan. Drop restores physics and
 * scale, resumes the lifespan at its original value and blocks re-pickup for
 * minPickupTimePostDrop. Drop also keeps the pickup collider off for inactivePickupColliderTime.
 * While the item is held, FixedUpdateResolve moves the body to the pose it is given, and
 * subclasses must call UpdatePickup each frame for the re-pickup timer to run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired.Integration.UnityUI;
using Rewired.UI.ControlMapper;

public class rwPickup : rwCharacter
{
    public bool scaleWithPlayer;
    public Transform rootTransform;

    public Vector3 originalScale;

    protected bool isHeld = false;
    public bool IsHeld {
        get
        {
            return isHeld;
        }
    }

    private bool canPickup = true;

    /// <summary>
    /// False while held and during the post-drop delay that UpdatePickup counts down.
    /// </summary>
    public bool CanPickup
    {
        get
        {
            return !isHeld && canPickup;
        }
    }

    public Rigidbody pickupRidgidbody;
    
    /// <summary>
    /// Set after pickup or rescale so that the next FixedUpdateResolve puts the rigidbody to sleep.
    /// </summary>
    protected bool shouldSleepNextFrame;
    public float minPickupTimePostDrop;
    private float untilPickup;

    public Collider playerPickupCollider;
    public float inactivePickupColliderTime = 0.2f;
    protected rwLimitedLifepsan limitedLifespan;
    protected float originalLifespan;

    private Quaternion overrideUpdateRot;

    public float maxAngularAccelleration = 100.0f;

    public bool bUseMovePositionForRigidbodyResolve;


    public float heldPlayerSpeedMod = 1.0f;

    public float heldPlayerTurnMod = 1.0f;


    public bool bCauseTurnLimiting = false;
    public virtual bool CauseTurnLimiting
    {
        get
        {
            return bCauseTurnLimiting;
        }
    }

    public float pickupLocDist = 1.0f;

    protected override bool GetReferences(bool bForce = false)
    {
        bool res = false;

        // When the base resolves, caches the rigidbody and lifespan, restarts the lifespan at its
        // current lifetime, and records the scale that Rescale and drop start from.
        if (base.GetReferences(bForce))
        {
            this.AddContainedObject(this);
            
            pickupRidgidbody = GetComponent<Rigidbody>();
            limitedLifespan = GetComponent<rwLimitedLifepsan>();
            if(limitedLifespan)
            {
                originalLifespan = limitedLifespan.lifetime;
                limitedLifespan.SetLifeSpan(originalLifespan);
            }

            res = true;

            originalScale = transform.localScale;
        }

        return res;
    }

    void Start() {
        GetReferences();
    }

    /// <summary>
    /// True only when obj contains a rwPlayer that is this item's originator; an object without a
    /// player gives false.
    /// </summary>
    public bool IsHolder(rwBase obj)
    {
        bool res = false;
        if(obj.HasContainedType<rwPlayer>())
        {
            res = obj.GetContainedObject<rwPlayer>() == GetOriginator();
        }

        return res;
    }

    public void FixedUpdateResolve(Vector3 setPosition, Quaternion setRot, bool bForceInstant = false)
    {
        if(shouldSleepNextFrame)
        {
            pickupRidgidbody.Sleep();
            shouldSleepNextFrame = false;
        }

        // Adds rootTransform's local offset, converted by this transform's rotation and scale, to
        // the target position.
        if (rootTransform != null)
        {
            setPosition += transform.TransformVector(rootTransform.localPosition);
        }


        if (pickupRidgidbody != null)
        {
 
            // Each call turns a quarter of the way toward setRot and then keeps only yaw, so the
            // item stays upright: turning from yaw 0 toward 80 it reaches 20, then 35 on the next
            // call.
            Quaternion rotLerp = Quaternion.Slerp(pickupRidgidbody.rotation, setRot, 0.25f);

            Vector3 newEuler = rotLerp.eulerAngles;
            newEuler.x = 0.0f;
            newEuler.z = 0.0f;
            rotLerp.eulerAngles = newEuler;

            // bForceInstant writes the pose straight to the rigidbody instead of going through the
            // Move calls.
            if (bForceInstant == false)
            {
                pickupRidgidbody.MoveRotation(rotLerp);

                if (bUseMovePositionForRigidbodyResolve)
                {
                    pickupRidgidbody.MovePosition(setPosition);
                }
                else
                {
                    pickupRidgidbody.position = setPosition;
                }
            }
            else
            {
                pickupRidgidbody.rotation = rotLerp;
                pickupRidgidbody.position = setPosition;
            }
        }
    }

    public virtual void OnPlayerAimChanged(Vector3 newAim)
    {

    }

    public virtual float SpeedMod()
    {
        return heldPlayerSpeedMod;
    }

    public virtual void ResetCharacter()
    {
    }

    public virtual float TurnMod()
    {
        return heldPlayerTurnMod;
    }

    /// <summary>
    /// Captures the current scale lazily if no scale has been recorded yet.
    /// </summary>
    Vector3 GetOriginalScale()
    {
        if(originalScale == Vector3.zero)
        {
            originalScale = transform.localScale;
        }
        return originalScale;
    }

    /// <summary>
    /// Multiplies the original scale per axis by the user's scale percentage, so (1,1,1) with a
    /// percentage of (1.5,1.5,1.5) becomes (1.5,1.5,1.5). The body sleeps now and again on the next
    /// resolve.
    /// </summary>
    public virtual void Rescale(rwPlayer user)
    {
        if(scaleWithPlayer)
        {
            pickupRidgidbody.Sleep();
            Vector3 scaleCopy = GetOriginalScale();
            Vector3 scalePercentage = user.GetScalePercentage();
            scaleCopy.x *= scalePercentage.x;
            scaleCopy.y *= scalePercentage.y;
            scaleCopy.z *= scalePercentage.z;
            transform.localScale = scaleCopy;
            shouldSleepNextFrame = true;
        }
    }

	public virtual void OnPlayerPickup(rwPlayer user)
	{
        isHeld = true;

        
        user.Aim(user.avatar.transform.forward);
        if(playerPickupCollider)
        {
           playerPickupCollider.enabled = false;
        }
        
        pickupRidgidbody.isKinematic = true;
        pickupRidgidbody.useGravity = false;
		pickupRidgidbody.velocity = Vector3.zero;
        pickupRidgidbody.angularVelocity = Vector3.zero;

        SetOriginator(user);
        Rescale(user);
        shouldSleepNextFrame = true;
        if(limitedLifespan)
        {
            limitedLifespan.Pause();
        }
    }

    public virtual void OnPlayerDrop(rwPlayer user)
    {
        isHeld = false;
        pickupRidgidbody.isKinematic = false;
        pickupRidgidbody.useGravity = true;

        SetOriginator(null);

        if (scaleWithPlayer)
        {
            pickupRidgidbody.Sleep();
            transform.localScale = GetOriginalScale();
        }

        // Re-pickup stays blocked until UpdatePickup has run untilPickup down. The collider
        // returns after inactivePickupColliderTime through EnableColliderCo.
        canPickup = false;
        untilPickup = minPickupTimePostDrop;
        StartCoroutine("EnableColliderCo");

        if(limitedLifespan)
        {
            limitedLifespan.SetLifeSpan(originalLifespan);
            limitedLifespan.Resume();
        }
    }

    protected void UpdatePickup(float deltaTime)
    {
        if(!canPickup)
        {
            untilPickup -= deltaTime;
            if(untilPickup <= 0.0f)
            {
                canPickup = true;
            }
        }
    }

    public virtual void OnPlayerInteract(rwPlayer user)
    {

    }

    public virtual void OnPlayerStopInteract(rwPlayer user)
    {

    }

    public virtual bool ShouldRotateWithAim()
    {
        return true;
    }

    #region Pickup Collision Methods

    /// <summary>
    /// A ball hit while there is an originator records the originator as a toucher; the subclasses
    /// here call this before their own handling.
    /// </summary>
    public virtual void OnPickupCollisionEnter(rwBase other, Collision col)
    {

        if(other is rwBall)
        {
            rwBall asBall = (rwBall)other;
            if(originator != null && asBall != null)
            {
                asBall.AddPlayerTouched(originator);
            }
        }
    }

    public virtual void OnPickupCollisionStay(rwBase other, Collision col)
    {

    }

    public virtual void OnPickupCollisionEnd(rwBase other, Collision col)
    {

    }

    #endregion


    /// <summary>
    /// Does nothing without a pickup collider; otherwise waits inactivePickupColliderTime seconds
    /// and then enables it.
    /// </summary>
    public IEnumerator EnableColliderCo()
    {
        if (playerPickupCollider)
        {
            yield return new WaitForSeconds(inactivePickupColliderTime);
            playerPickupCollider.enabled = true;
        }

        StopCoroutine("EnableColliderCo");
    }
}
