/*
 * A fuel-limited thrust item. Each interact call that finds fuel pushes the holder along the
 * item's forward, caps their speed for the next physics step, turns off ground checks and burns
 * DeltaTime of fuel. Update first counts down a recharge delay. It then refills fuel at
 * jetpackRechargeRate once the player has stopped interacting.
 */
using UnityEngine;

public class rwJetpack : rwPickup
{
    Animator jetpackAnimator;

    [Tooltip("Physics force mode to use when adding force to player")]
    public ForceMode jetpackForceMode;

    [Tooltip("How much force to add when BOOSTIN' YO")]
    public float boostForce = 4.0f;

    [Tooltip("max speed we can reach while usin' the jets")]
    public float maxJetSpeed = 4.0f;

    public ParticleSystem jetParticles;


    [Tooltip("How long the jetpack can be used for before fuel runs out")]
    public float jetpackUseTimeMax = 1.0f;
    float jetpackUseTimeCurrent;

    [Tooltip("Rate of recharge for the use time (1 means it recharges at DeltaTime speed)")]
    public float jetpackRechargeRate = 1.0f;
    [Tooltip("How long it takes for the jetpack to recharge")]
    public float jetpackRechargeTimeMax = 1.0f;
    float jetpackRechargeTimeCurrent;

    public ParticleSystem outOfFuelParticles;

    bool bHasStoppedUsing = true;

	void Start ()
	{
        AddContainedObject(this);
        GetReferences();

        if (!playerPickupCollider)
        {
            playerPickupCollider = GetComponent<Collider>();
        }
        
        jetpackAnimator = GetComponentInChildren<Animator>();

        jetpackUseTimeCurrent = jetpackUseTimeMax;
        jetpackRechargeTimeCurrent = jetpackRechargeTimeMax;
    }

    void Update () 
	{
        UpdatePickup(DeltaTime);
        // The delay counts down whenever fuel is below max, even during use, and is reset only
        // when fuel reaches zero. With both maxima at 1, a 0.3 s burst leaves 0.7 s of delay; once
        // that has run out, later partial uses refill as soon as the player releases.
        if(jetpackUseTimeCurrent < jetpackUseTimeMax && jetpackRechargeTimeCurrent > 0.0f)
        {
            jetpackRechargeTimeCurrent -= DeltaTime;
        }
        else if(jetpackRechargeTimeCurrent <= 0.0f 
            && jetpackUseTimeCurrent < jetpackUseTimeMax 
            && bHasStoppedUsing)
        {
            jetpackUseTimeCurrent = Mathf.Min(jetpackUseTimeCurrent + (jetpackRechargeRate * DeltaTime), jetpackUseTimeMax);
        }
    }

    public override void OnPlayerInteract(rwPlayer user)
    {
        if (jetpackUseTimeCurrent > 0.0f)
        {
            base.OnPlayerInteract(user);

            jetpackAnimator.SetTrigger("active");

            user.AddForce(transform.forward * boostForce, jetpackForceMode);
            user.PhysicsController.SetMaxVelocityMagNextStep(maxJetSpeed);

            jetParticles.Play();

            user.SetShouldDoGroundCheck(false);

            // Emptying the tank restarts the full recharge delay, so a drained jetpack waits
            // jetpackRechargeTimeMax before refilling.
            jetpackUseTimeCurrent = Mathf.Max(jetpackUseTimeCurrent - DeltaTime, 0.0f);
            if (jetpackUseTimeCurrent <= 0.0f)
            {
                jetpackRechargeTimeCurrent = jetpackRechargeTimeMax;
            }

            bHasStoppedUsing = false;
        }
        else
        {
            // With no fuel the base interact is skipped and ground checks are restored so the
            // player can land.
            user.SetShouldDoGroundCheck(true);
            if(outOfFuelParticles)
            {
                outOfFuelParticles.Play();
            }
        }
    }

    public override void OnPlayerStopInteract(rwPlayer user)
    {
        Debug.Log("Player stopped using jetpack!");
        base.OnPlayerStopInteract(user);
        user.SetShouldDoGroundCheck(true);

        // Refill waits for this flag, so holding the button on an empty tank holds off recharge.
        bHasStoppedUsing = true;
    }

    public override void OnPlayerDrop(rwPlayer user)
    {
        base.OnPlayerDrop(user);
        user.SetShouldDoGroundCheck(true);
    }

}
