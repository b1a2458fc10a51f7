/*
 * Implements a ball that arms when a player touches, holds or hits it, or when it hits another
 * ball. Once its detonate delay has run out, it explodes on the next player it hits. Arming starts
 * the spark particles. DoDetonateCountdown, called from elsewhere, drains the delay and then the
 * bomb lifetime, and DoPulse scales the ball and its flash. Detonate spawns the named explosion
 * credited to the last holder, detaches the sparks and destroys the ball.
 */
using UnityEngine;

public class rwBombBall : rwBall
{
    public float maxPulseTime = 0.5f, maxPulseGain = 1f;

    public float detonateDelay = 0.1f;

    public float bombLifeTimeMax;

    protected float bombLifeTimeCurrent;

    public string explosionName;

    public float pulseGained;

    private bool bIsReadyToDetonate;

    private bool bCanDetonate = true;

    public GameObject bombFlashPrefab;

    [Tooltip("The amount of time the ball will have it's white 'flash'")]
    public float flashTime = 0.2f;

    [Tooltip("The max scale multiplier the flash object will receive")]
    public float maxflashGrow = 1.2f;

    public Vector3 originalFlashScale;

    public ParticleSystem bombSparksParticles;

    protected override bool GetReferences(bool bForce = false)
    {
        bool result;
        // Only a successful base lookup registers the ball and captures the flash scale, so
        // DoPulse scales the flash from its starting size; the sparks stay stopped until the ball
        // is armed.
        if (result = base.GetReferences(bForce))
        {
            AddContainedObject<rwBombBall>(this);

            if (bombFlashPrefab)
                originalFlashScale = bombFlashPrefab.transform.localScale;

            if (bombSparksParticles)
            {
                bombSparksParticles.Stop();
                bombSparksParticles.Clear();
            }
        }

        return result;
    }

    protected override void SetupBehaviorComponent()
    {
        bombLifeTimeCurrent = bombLifeTimeMax;

        rwDodgeBallBehaviorBase dodger = gameObject.AddComponent<rwDodgeBallBehaviorBase>();
        dodger.AssignTarget(this);
    }

    protected override void OnCollision(Collision other)
    {
        base.OnCollision(other);

        rwBase rw = other.gameObject.GetComponent<rwBase>();
        if (rw == null)
            return;

        bool isBall = rw.HasContainedType<rwBall>();
        // Hitting another ball counts as a hit here, so ball contact arms the bomb, but the isBall
        // check below keeps it from detonating.
        bool didHitPlayer = rw.HasContainedType<rwPlayer>() || isBall;

        if (didHitPlayer)
        {
            if (IsReadyToDetonate)
            {
                if (!isBall)
                {
                    Detonate();
                }
            }
            else
            {
                SetReadyToDetonate();
            }
        }
    }

    protected virtual void SetReadyToDetonate()
    {
        // While interaction is disabled, arming is ignored; each arming call restarts the sparks
        // from time zero.
        if (bCanDetonate)
        {
            bIsReadyToDetonate = true;

            if (bombSparksParticles)
            {
                bombSparksParticles.Clear(true);
                bombSparksParticles.time = 0;
                bombSparksParticles.Play(true);
            }
        }
    }

    public bool IsReadyToDetonate { get { return IsCountingDown && detonateDelay <= 0; } }
    public bool IsCountingDown { get { return bIsReadyToDetonate; } }

    public void DoDetonateCountdown()
    {
        float dt = DeltaTime;

        if (detonateDelay > 0)
        {
            detonateDelay -= dt;

            // Time beyond the remaining delay carries into the lifetime: a delay of 0.1 with dt
            // 0.25 leaves the delay at -0.15 and takes 0.15 from the lifetime.
            dt = -Mathf.Min(detonateDelay, 0);
        }

        if (detonateDelay <= 0)
            bombLifeTimeCurrent -= dt;
    }

    public float BombLifetime { get { return bombLifeTimeCurrent; } }

    public override void EnableInteraction(bool bEnabled)
    {
        // This disarms whether interaction is being enabled or disabled, so the bomb must be armed
        // again afterwards.
        bCanDetonate = bEnabled;
        bIsReadyToDetonate = false;
    }

    public void Detonate()
    {
        GameObject explosion = rwStaticLoading.SpawnItem(explosionName, transform.position, transform.rotation);

        rwExplosion expl = explosion.GetComponentInChildren<rwExplosion>();
        if (expl)
            expl.SetOriginator(GetLastHeld);

        if (bombSparksParticles)
        {
            // The sparks are unparented and given a two-second lifespan so they keep fading after
            // DestroySelf removes the ball.
            bombSparksParticles.transform.SetParent(null, true);
            rwLimitedLifepsan sparks = bombSparksParticles.gameObject.AddComponent<rwLimitedLifepsan>();
            bombSparksParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            sparks.SetLifeSpan(2f);
        }

        DestroySelf();
    }

    public override void AddPlayerTouched(rwPlayer playa)
    {
        base.AddPlayerTouched(playa);

        if (!IsReadyToDetonate)
            SetReadyToDetonate();
    }

    public void DoPulse(float time)
    {
        if(time < maxPulseTime)
        {
            // Gain rises linearly and then falls back to zero at time 1: with maxPulseTime 0.5 and
            // maxPulseGain 1, time 0.25 gives gain 0.5 and 1.5 times the scale, and time 0.75
            // gives 0.5 again.
            pulseGained = maxPulseGain * time / maxPulseTime;

            transform.localScale = scaleCurrent + (scaleCurrent * pulseGained);

            // The flash is enlarged only during the first flashTime of each pulse.
            if(time < flashTime)
                bombFlashPrefab.transform.localScale = originalFlashScale * maxflashGrow;
            else
                bombFlashPrefab.transform.localScale = originalFlashScale;
        }
        else if(pulseGained > 0)
        {
            pulseGained = maxPulseGain - (maxPulseGain * (time - maxPulseTime) / (1f - maxPulseTime));

            transform.localScale = scaleCurrent + (scaleCurrent * pulseGained);
        }
    }

    public override void OnBallHeld(rwPlayerPersistance pers)
    {
        base.OnBallHeld(pers);

        SetReadyToDetonate();
    }
}
