/*
 * Keeps a sprite icon following one player's avatar. It retargets its chase component whenever
 * that player's persistent record reports a new avatar, and clears the target when the avatar is
 * destroyed. SetPlayer must run first, since it subscribes to those events and sets the initial
 * target. OnDestroy removes those subscriptions. Activation hides both sprites, plays a particle
 * burst and schedules the object's own destruction after two seconds on a global timer.
 */
using UnityEngine;
using TwitchChatter;
using System;

public class rwPlayerModIndicator : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public rwPlayerPersistance owningPlayer;
    public rwChaseTransform chase;
    public ParticleSystem chaseParticles;
    public ParticleSystem activationParticles;
    public SpriteRenderer bg;
    private int playerId;

    void OnDestroy()
    {
        // Skips unsubscribing when SetPlayer never ran, since there are then no handlers attached.
        if (owningPlayer)
        {
            owningPlayer.avatarReceived -= PersistentPlayerSpawn;
            owningPlayer.avatarDestroyed -= PersistentPlayerDie;
        }
    }

    public void SetSprite(Sprite inSprite)
    {
        spriteRenderer.sprite = inSprite;
    }

    public void SetPlayer(rwPlayer toChase)
    {
        owningPlayer = toChase.GetPersistantPlayer();
        owningPlayer.avatarReceived += PersistentPlayerSpawn;
        owningPlayer.avatarDestroyed += PersistentPlayerDie;
        playerId = toChase.playerId;

        chase.SetTarget(toChase.GetModIndicatorChaseTransform());
    }

    public void DoActivationFeedback()
    {
        spriteRenderer.enabled = false;
        bg.enabled = false;
        // The timer passes its leftover time to DestroyModIndicator, which ignores it.
        rwPersistanceManager.Instance.GetTimerManager().AddGlobalTimerCallback(DestroyModIndicator, 2.0f);
        activationParticles.Play(true);        
    }

    public void DestroyModIndicator(float leftoverTime)
    {
        if (gameObject != null)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    public void PersistentPlayerSpawn() 
    {
        chase.SetTarget(owningPlayer.CurrentPlayer.GetModIndicatorChaseTransform());
    }

    public void PersistentPlayerDie()
    {
        chase.SetTarget(null);
    }
}
