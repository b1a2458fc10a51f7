/*
 * A bat item that damages and knocks back what it hits. OnPlayerAimChanged measures how far the
 * aim turns on each call and arms the swing once the running angle reaches minRadsForDamage.
 * OnUpdate disarms it after resetDelay seconds without an aim change. Interacting starts an auto
 * swing that rotates the user's aim each physics step. Collisions use the armed damage and the
 * bat's per-frame movement to hit what they touch.
 */
using UnityEngine;

public class rwSlugger : rwPickup
{
    protected float autoSwingTime;


    public float smashForceScalar = 10.0f;


    public float autoSwingSpeed = 1.0f;
    public float autoSwingMaxTime = 1.0f;

    [Tooltip("Max damage the bat can do to a player")]
    public float maxBatDamage = 1.0f;
    protected float damageToDeal = 0.0f;

    [Tooltip("The max radian value the bat has to move in a frame to produce full damage (maxBatDamage)")]
    public float minRadsForDamage = 0.3926991f;

    protected Vector3 lastAim = Vector3.zero;
    protected float resetDelay = 0.2f;


    protected float swingRads = 0.0f;
    protected rwPlayer user;



    /// <summary>
    /// Bat positions from the last two OnUpdate calls; their difference gives the movement
    /// direction used for knockback.
    /// </summary>
    protected Vector3 lastPos;
    protected Vector3 currentPos;

    void Start()
    {
        AddContainedObject(this);
        GetReferences();

        playerPickupCollider = GetComponent<Collider>();


        // smashForceScalar is registered on board so that new values reach SMSChanged; PreDestroy
        // removes the callback.
        board.InitValue<float>("rwSlugger_smashForceScalar", smashForceScalar, SMSChanged);
    }

    protected override void PreDestroy()
    {
        base.PreDestroy();
     
        board.RemCallback<float>("rwSlugger_smashForceScalar", smashForceScalar, SMSChanged);

    }

    protected virtual void OnUpdate()
    {
        lastPos = currentPos;
        currentPos = transform.position; 

        UpdatePickup(DeltaTime);
        sinceLastAim += DeltaTime;
        // A pause of resetDelay without aim changes ends the swing and zeroes its damage and
        // running angle.
        if(sinceLastAim >= resetDelay)
        {
            if(isSwingingChached)
            {
                isSwingingChached = false;

                damageToDeal = 0.0f;
                swingRads = 0.0f;
            }
        }
    }

    protected virtual void OnFixedUpdate()
    {
        if (IsHeld && autoSwingTime > 0.0f)
        {
            autoSwingTime -= FixedDeltaTime;

            Vector3 newAim = user.aimDir;
            // Quaternion.Euler takes degrees, so the aim turns autoSwingSpeed degrees about Y each
            // physics step. With speed 1, a max time of 1 and a 0.02 s fixed step, that is 50
            // steps, or about 50 degrees.
            Quaternion rotAmount = Quaternion.Euler(new Vector3(0.0f, autoSwingSpeed, 0.0f));

            newAim = rotAmount * newAim;

            user.Aim(newAim);
        }
    }

    void Update()
    {
        OnUpdate();
    }

    void FixedUpdate()
    {
        OnFixedUpdate();
    }

    protected float sinceLastAim;
    protected bool isSwingingChached;

    public override void OnPlayerAimChanged(Vector3 newAim)
    {
        // The turn angle is the arccosine of the dot product of the unit aims, and any change at
        // all restarts the reset timer.
        float cosTheta = Vector3.Dot(newAim.normalized, lastAim.normalized);
        float radTheta = Mathf.Abs(Mathf.Acos(cosTheta));
        lastAim = newAim;


        if (cosTheta != 1.0f)
        {
            sinceLastAim = 0.0f;
        }


        // Angles only build up once the running total reaches the threshold. With the default near
        // 0.39, a lone 0.2 rad turn is discarded and a 0.5 rad turn arms full damage; after that
        // every turn keeps adding.
        if (swingRads + radTheta >= minRadsForDamage)
        {
            swingRads += radTheta;
            isSwingingChached = true;
            damageToDeal = maxBatDamage;
        }
    }

    public void SMSChanged(object val)
    {
        smashForceScalar = (float)val;
    }

    public bool IsSwinging()
    {
        return isSwingingChached;
    }


    public override void OnPickupCollisionEnter(rwBase obj, Collision col)
    {

        base.OnPickupCollisionEnter(obj, col);
        if ( obj is rwPlayer)
        {
            rwPlayer asPlayer = (rwPlayer)obj;

            if (asPlayer == originator)
            {
                return;
            }

            // Only players on another team take damage, while the recoil and knockback below run
            // for any hit player.
            if (originator != null && asPlayer.TeamId != originator.TeamId)
            {
                asPlayer.TakeDamage(damageToDeal, originator, false);
                asPlayer.IncrementEvent(rwEventType.HIT_BY_BAT);
                asPlayer.PerformEventReaction(PlayerEventReactionType.HIT_BY_BAT);

                rwAudioMaster.PlayClip(rwCueName.COLLIDE_BAT_AND_PLAYER, asPlayer);

                if (originator)
                {
                    originator.IncrementEvent(rwEventType.HIT_OTHER_WITH_BAT);
                    asPlayer.PerformEventReaction(PlayerEventReactionType.HIT_WITH_BAT);
                }
                
            }


            if (IsHeld && IsSwinging())
            {
                // While a swing is armed, the holder is pushed away from the contact point with an
                // impulse as large as the collision's.
                originator.AddForce((originator.transform.position - col.contacts[0].point).normalized * col.impulse.magnitude, ForceMode.Impulse);
            }
            
        }

        Vector3 moveAmount = currentPos - lastPos;

        if (isHeld == false) { return;  }

        if (obj.PhysicsController != null)
        {
            // The direction is normalized, so the knockback impulse is always smashForceScalar in
            // size, and a bat that did not move gives a zero vector and no push. Only contacts on
            // the side the bat moved toward receive the hit.
            moveAmount.Normalize();
            float bFacingOtherWay = Vector3.Dot(moveAmount, (col.contacts[0].point - transform.position).normalized);
            Debug.DrawRay(transform.position, moveAmount, Color.red, 20.0f);
            if (bFacingOtherWay > 0.0f)
            {
                obj.PhysicsController.AddForceAtPosition(moveAmount * smashForceScalar, col.contacts[0].point, ForceMode.Impulse);
                originator.PerformEventReaction(PlayerEventReactionType.HIT_WITH_BAT);
            }
        }                
    }


    public override void OnPlayerInteract(rwPlayer inUser)
    {
        base.OnPlayerInteract(inUser);
        autoSwingTime = autoSwingMaxTime;
        user = inUser;

    }

    public override void OnPlayerPickup(rwPlayer user)
    {
        base.OnPlayerPickup(user);
    }

    public override void OnPlayerDrop(rwPlayer user)
    {
        base.OnPlayerDrop(user);
    }

}
