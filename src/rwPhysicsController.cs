/*
 * Buffers forces requested during a frame and applies them to the Rigidbody in FixedUpdate, with a
 * separate accumulator for each ForceMode. Requests made at positions also sum their positions and
 * apply the total force at the averaged point. Requests staged for the next frame are promoted
 * after the current ones are applied and wiped. Suspension pins the pose and stores velocities
 * until it is lifted, and the applied mass is the base mass times a modifier.
 */
using UnityEngine;

/***
 * Standard Implementation of Basic physics, others can expand on top of this.
 * The Rigidbody on this object can be multiple highers
 */
public class rwPhysicsController : MonoBehaviour {
    //Setting for autoReset after the Fixed Update Cycle
    public bool autoWipeAfterFixed = true;
    /// <summary>
    /// One-shot wipe request, set by WipeAfterNext and cleared after use.
    /// </summary>
    private bool wipeNextFixedUpdate;

    //Physics Values
    private Vector3 acceleration = Vector3.zero;
    /// <summary>
    /// The nextFrame buffers hold staged requests, which are copied into the current buffers only
    /// after those have been applied.
    /// </summary>
    private Vector3 nextFrameAcceleration = Vector3.zero;
    private Vector3 velocityChange = Vector3.zero;
    private Vector3 nextFrameVelocityChange = Vector3.zero;
    private Vector3 force = Vector3.zero;
    private Vector3 nextFrameForce = Vector3.zero;
    private Vector3 impulse = Vector3.zero;
    private Vector3 nextFrameImpulse = Vector3.zero;

    private bool addForceNextFrame;
    //Physics Values at certain positions
    private Vector3 accelerationAtPos = Vector3.zero;
    /// <summary>
    /// These counts divide the summed positions to get the average application point.
    /// </summary>
    private int accelerationAtPosCount = 0;
    private Vector3 accelerationPosition;
    private Vector3 velocityChangeAtPos = Vector3.zero;
    private int velocityChangeAtPosCount = 0;
    private Vector3 velocityChangePosition;
    private Vector3 forceAtPos = Vector3.zero;
    private int forceAtPosCount = 0;
    private Vector3 forcePosition;
    private Vector3 impulseAtPos = Vector3.zero;
    private int impulseAtPosCount = 0;
    private Vector3 impulsePosition;
    /// <summary>
    /// Speed cap for one step; 0 means no cap.
    /// </summary>
    private float maxVelocityMagNextStep = 0f;

    public Rigidbody actingRigidbody;
    private bool isActive = true;

    //Suspended
    private Vector3 suspendedVelocity;
    private Vector3 suspendedAngularVelocity;
    private Vector3 suspendedPosition;
    private Quaternion suspendedRotation;

    private bool isSuspended;
    /// <summary>
    /// The applied mass is always originalMass times massMod.
    /// </summary>
    private float originalMass = 1;
    private float massMod = 1;
    private bool hasRigidbody = false;

    private void Start () {
        FindRigidbody();
    }

    private void FixedUpdate() {
        if (!hasRigidbody)
        {
            return;
        }
        // While inactive, velocity is zeroed and the body is put to sleep on every step.
        if (!isActive) {
            actingRigidbody.velocity = Vector3.zero;
            actingRigidbody.Sleep();
            return;
        }

        if (isSuspended) {
            // While suspended, the pose is pinned on every step. Buffered forces stay untouched
            // until the suspension is lifted.
            actingRigidbody.transform.position = suspendedPosition;
            actingRigidbody.transform.rotation = suspendedRotation;
        }
        else {
            //Check for Forces @ Fixed Time to ensure timestep integration
            if (acceleration.sqrMagnitude > 0) {
                actingRigidbody.AddForce(acceleration, ForceMode.Acceleration);
            }
            if (accelerationAtPos.sqrMagnitude > 0) {
                // The summed force is applied at the mean position; for example, two calls at
                // (0,0,0) and (2,0,0) apply their total at (1,0,0).
                accelerationPosition /= accelerationAtPosCount;
                actingRigidbody.AddForceAtPosition(accelerationAtPos, accelerationPosition, ForceMode.Acceleration);
            }
            if (force.sqrMagnitude > 0) {
                actingRigidbody.AddForce(force, ForceMode.Force);
            }
            if (forceAtPos.sqrMagnitude > 0) {
                forcePosition /= forceAtPosCount;
                actingRigidbody.AddForceAtPosition(forceAtPos, forcePosition, ForceMode.Force);
            }
            if (impulse.sqrMagnitude > 0) {
                actingRigidbody.AddForce(impulse, ForceMode.Impulse);
            }
            if (impulseAtPos.sqrMagnitude > 0) {
                impulsePosition /= impulseAtPosCount;
                actingRigidbody.AddForceAtPosition(impulseAtPos, impulsePosition, ForceMode.Impulse);
            }
            if (velocityChange.sqrMagnitude > 0) {
                actingRigidbody.AddForce(velocityChange, ForceMode.VelocityChange);
            }
            if (velocityChangeAtPos.sqrMagnitude > 0) {
                velocityChangePosition /= velocityChangeAtPosCount;
                actingRigidbody.AddForceAtPosition(velocityChangeAtPos, velocityChangePosition, ForceMode.VelocityChange);
            }
            if (maxVelocityMagNextStep > 0) {
                if (actingRigidbody.velocity.magnitude > maxVelocityMagNextStep) {
                    // Rescales velocity to the cap while keeping its direction, then the cap is
                    // cleared.
                    actingRigidbody.velocity = (actingRigidbody.velocity / actingRigidbody.velocity.magnitude) * maxVelocityMagNextStep;
                }
                maxVelocityMagNextStep = 0f;
            }
            // With autoWipeAfterFixed off and no wipe requested, the buffers persist and are
            // reapplied on every step until Reset is called.
            if (wipeNextFixedUpdate || autoWipeAfterFixed) {
                Reset();
                wipeNextFixedUpdate = false;
            }
            // Promotion happens after the wipe, so staged forces survive into the next step's
            // buffers.
            if (addForceNextFrame) {
                addForceNextFrame = false;
                acceleration = nextFrameAcceleration;
                force = nextFrameForce;
                impulse = nextFrameImpulse;
                velocityChange = nextFrameVelocityChange;
                nextFrameAcceleration = nextFrameForce = nextFrameImpulse = nextFrameVelocityChange = Vector3.zero;
            }
        }
    }

    public void Bump(Vector3 bumpForce, bool ignoreMass = false) {
        // Clears the current buffers, arms a one-shot wipe and stages a velocity change, so the
        // bump lands on the following physics step.
        Reset();
        WipeAfterNext();
        AddForce(bumpForce, ForceMode.VelocityChange, true);
    }

    public void FindRigidbody() {
        // Searches this object and its children, and only until a rigidbody has been found.
        if (!hasRigidbody) {
            actingRigidbody = GetComponentInChildren<Rigidbody>();
            hasRigidbody = actingRigidbody != null;
            if (actingRigidbody) {
                originalMass = actingRigidbody.mass;
            }
        }
    }

    public Vector3 Velocity {
        get {
            return hasRigidbody ? actingRigidbody.velocity : Vector3.zero;
        }
    }

    //Add A force this step (For movement, use impulse, impulse add on top of EachOther, velocityChange overwrites)
    public void AddForce(Vector3 force, ForceMode forceMode, bool nextFrame = false) {
        // Requests are dropped while suspended or inactive. Otherwise every mode adds into its
        // buffer, velocity changes included, so repeated calls in one step sum. Unlisted modes
        // fall into the Force buffer.
        if (isSuspended || !IsActive) {
            return;
        }
        if (!nextFrame) {
            switch (forceMode) {
                case ForceMode.Acceleration:
                    acceleration += force;
                    break;
                case ForceMode.Force:
                    this.force += force;
                    break;
                case ForceMode.Impulse:
                    impulse += force;
                    break;
                case ForceMode.VelocityChange:
                    velocityChange += force;
                    break;
                default:
                    this.force += force;
                    break;
            }
        }
        else {
            addForceNextFrame = true;
            switch (forceMode) {
                case ForceMode.Acceleration:
                    nextFrameAcceleration += force;
                    break;
                case ForceMode.Force:
                    nextFrameForce += force;
                    break;
                case ForceMode.Impulse:
                    nextFrameImpulse += force;
                    break;
                case ForceMode.VelocityChange:
                    nextFrameVelocityChange += force;
                    break;
                default:
                    nextFrameForce += force;
                    break;
            }
        }
    }

    //What is the characters current MASS?
    public float GetMass() {
        if (hasRigidbody) {
            return actingRigidbody.mass;
        }
        else {
            // Without a rigidbody, a mass of 1 is reported.
            return 1f;
        }
    }

    //Set the physics object mass
    public void SetMass(float mass) {
        if (hasRigidbody) {
            // Sets the new base mass and reapplies the current modifier; for example, a mass of 2
            // with a modifier of 1.5 gives 3.
            actingRigidbody.mass = originalMass = mass;
            ModMass(massMod); //reset the mask if there is a mod.
        }
    }

    //Set a mass mod to apply on top of the mass.
    public void ModMass(float mod) {
        if (hasRigidbody) {
            massMod = mod;
            actingRigidbody.mass = originalMass * massMod;
        }
    }

    public bool IsActive {
        get { return isActive; }
        set {
            // Either way, the current buffers are cleared.
            isActive = value;
            Reset();
        }
    }

    //Add A Force at a specific position.
    public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode forceMode) {
        // Like AddForce, these requests are dropped while suspended or inactive; each one adds to
        // its mode's force sum, position sum and count.
        if (isSuspended || !IsActive) {
            return;
        }
        switch (forceMode) {
            case ForceMode.Acceleration:
                accelerationAtPos += force;
                accelerationAtPosCount += 1;
                accelerationPosition += position;
                break;
            case ForceMode.Force:
                forceAtPos += force;
                forceAtPosCount += 1;
                forcePosition += position;
                break;
            case ForceMode.Impulse:
                impulseAtPos += force;
                impulseAtPosCount += 1;
                impulsePosition += position;
                break;
            case ForceMode.VelocityChange:
                velocityChangeAtPos += force;
                velocityChangeAtPosCount += 1;
                velocityChangePosition += position;
                break;
            default:
                forceAtPos += force;
                forceAtPosCount += 1;
                accelerationPosition += position;
                break;
        }
    }

    public void Suspend(bool bSuspend) {
        if (!hasRigidbody) {
            return;
        }
        // Acts only on an actual state change. Suspending stores the velocities and pose, then
        // stops all motion. Resuming restores the stored velocities, while the pose is the one
        // pinned during the suspension.
        if (bSuspend && bSuspend != isSuspended) {
            isSuspended = bSuspend;
            suspendedVelocity = actingRigidbody.velocity;
            suspendedAngularVelocity = actingRigidbody.angularVelocity;
            actingRigidbody.velocity = Vector3.zero;
            actingRigidbody.angularVelocity = Vector3.zero;
            suspendedPosition = actingRigidbody.transform.position;
            suspendedRotation = actingRigidbody.transform.rotation;
        }
        else if (!bSuspend && bSuspend != isSuspended) {
            isSuspended = bSuspend;
            actingRigidbody.velocity = suspendedVelocity;
            actingRigidbody.angularVelocity = suspendedAngularVelocity;
        }
    }

    public void WipeAfterNext() {
        wipeNextFixedUpdate = true;
    }

    public bool UseGravity {
        get { return actingRigidbody.useGravity; }
        set { actingRigidbody.useGravity = value; }
    }

    public bool DetectCollisions {
        // Reports false and ignores writes when there is no rigidbody.
        get { return hasRigidbody ? actingRigidbody.detectCollisions : false; }
        set { if(hasRigidbody) actingRigidbody.detectCollisions = value; }
    }

    public void SetMaxVelocityMagNextStep(float nextStep) {
        // The largest cap requested before the next step wins.
        if (nextStep > maxVelocityMagNextStep) {
            maxVelocityMagNextStep = nextStep;
        }
    }
    //Reset the physics vectors, when calculating impmulse
    public void Reset() {
        // Clears only the current buffers and counts; staged next-frame forces are kept.
        acceleration = Vector3.zero;
        force = Vector3.zero;
        impulse = Vector3.zero;
        velocityChange = Vector3.zero;

        velocityChangeAtPos = Vector3.zero;
        velocityChangePosition = Vector3.zero;
        velocityChangeAtPosCount = 0;
        forceAtPos = Vector3.zero;
        forcePosition = Vector3.zero;
        forceAtPosCount = 0;
        impulseAtPos = Vector3.zero;
        impulsePosition = Vector3.zero;
        impulseAtPosCount = 0;
        accelerationAtPos = Vector3.zero;
        accelerationPosition = Vector3.zero;
        accelerationAtPosCount = 0;
    }

    public void ResetCurrentPhysics() {
        if (hasRigidbody) {
            // Stops current motion directly on the body without touching the buffers.
            actingRigidbody.velocity = Vector3.zero;
            actingRigidbody.angularVelocity = Vector3.zero;
        }
    }
}
