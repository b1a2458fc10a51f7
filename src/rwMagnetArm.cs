/*
 * While interacted with, shows activation particles, enables a box collider and pulls the balls of
 * the user's team toward a point. Update hides the particles and turns off the collider once 0.3 s
 * pass without an interact call.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwMagnetArm : rwPickup
{


    public Transform magnetPullLocation;
    public float magnetPullMaxDistance = 2.0f;
    [Tooltip("Multiplier on the force applied to the ball when the magnet is active")]
    public float magnetPullForceModifier = 1.0f;

    [Tooltip("Particle to play when the magnet is activated")]
    public GameObject activationParticles;
    [Tooltip("Box collider that gets enabled when we activate the magnet, and turned off after")]
    public BoxCollider magnetColldier;

    public float sinceInteract = 0.0f;

    private void Start()
    {
        AddContainedObject(this);
        GetReferences();
    }

    void Update()
    {
        UpdatePickup(DeltaTime);

        sinceInteract += DeltaTime;
        if(sinceInteract >= 0.3f && activationParticles.activeSelf)
        {
            activationParticles.SetActive(false);
            if(magnetColldier)
            {
                if(magnetColldier.enabled)
                {
                    magnetColldier.enabled = false;
                }
            }
        }
    }

    public override void OnPlayerInteract(rwPlayer user)
    {
        base.OnPlayerInteract(user);

        if(!activationParticles.activeSelf)
        {
            activationParticles.SetActive(true);
        }

        if(magnetColldier && !magnetColldier.enabled)
        {
            magnetColldier.enabled = true;
        }

        sinceInteract = 0.0f;

        List<rwBall> ballsInTeam = user.team.scorekeep.balls;
        for (int i = 0; i < ballsInTeam.Count; i++)
        {
            var ball = ballsInTeam[i];

            float dist = Vector3.Distance(ball.transform.position, magnetPullLocation.position);
            if (dist <= magnetPullMaxDistance)
            {
                // The pull points at magnetPullLocation and grows with the offset times the
                // distance left to the limit. With max 2 and modifier 1, a ball 1 unit away gets
                // acceleration 1, one 0.5 away gets 0.75, and one at 2 gets none.
                ball.AddForce((magnetPullLocation.position - ball.transform.position) * (magnetPullMaxDistance - dist) * magnetPullForceModifier, ForceMode.Acceleration);
            }
            
            // This touch check runs for every listed ball, whatever its distance. It records the
            // user as a toucher when someone else touched the ball last and
            // IsPlayerCloserThanTouchList holds.
            if(ball.GetLastTouchedPlayer() != user.GetPersistantPlayer()
                && ball.IsPlayerCloserThanTouchList(user)
            )
            {
                ball.AddPlayerTouched(user);
            }
        }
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
