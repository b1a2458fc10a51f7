/*
 * Fires a pooled projectile from the held item at up to shotsPerSecond, spawning it three units
 * ahead of the item and giving it the interacting player as originator. shotsPerSecond is
 * registered on board so that a value pushed there reaches SPSChanged, and the callback is removed
 * on destroy.
 */
using UnityEngine;

public class rwBoomStick : rwPickup
{
    public float shotsPerSecond;
    private float untilNextRound;
    public GameObject projectilePrefab;
    public ParticleSystem muzzleFlash;

    Animator boomStickAnimator;

    void Start()
    {

        AddContainedObject(this);
        GetReferences();

        playerPickupCollider = GetComponent<Collider>();
        boomStickAnimator = GetComponentInChildren<Animator>();

        board.InitValue<float>("rwBoomStick_shotsPerSecond", shotsPerSecond, SPSChanged);
    }

    protected override void OnDestroyCleanup()
    {
        board.RemCallback<float>("rwBoomStick_shotsPerSecond", shotsPerSecond, SPSChanged);
        base.OnDestroyCleanup();
    }

    public void SPSChanged(object val)
    {
        shotsPerSecond = (float)val;
    }

    void Update()
    {
        // The timer stops at or just below zero, and while it is spent the attack animation flag
        // is cleared every frame.
        if (untilNextRound > 0.0f)
        {
            untilNextRound -= DeltaTime;
        }
        else
        {
            boomStickAnimator.SetBool("attack", false);
        }

        UpdatePickup(DeltaTime);

    }

    public override void OnPlayerInteract(rwPlayer user)
    {
        base.OnPlayerInteract(user);

        if (untilNextRound <= 0.0f)
        {
            // Adding rather than assigning carries Update's overshoot into the next interval: at 4
            // shots per second with the timer at -0.01, the next shot waits 0.24 s.
            untilNextRound += 1.0f / shotsPerSecond;

            boomStickAnimator.SetBool("attack", true);

            if (muzzleFlash)
                muzzleFlash.Play();

            var obj = rwStaticLoading.InstantiateInPool(rwPoolType.PROJECTILE, projectilePrefab, transform.position + transform.forward * 3.0f, transform.rotation);


            var bul = obj.GetComponent<rwBase>();
            // Shot events and the sound go to the current originator, while the projectile's
            // originator is the interacting user.
            if (originator)
            {
                originator.IncrementEvent(rwEventType.SHOT_BULLET);
                originator.PerformEventReaction(PlayerEventReactionType.SHOT_BULLET);
                rwAudioMaster.PlayClip(rwCueName.USE_BOOMSTICK, originator);
            }

            if (bul != null)
            {
                bul.SetOriginator(user);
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
