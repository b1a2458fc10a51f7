/*
 * The protection a character gets after spawning or a round reset. StartSpawnBlink makes the
 * character invincible for the invincibility period; with the default blink set up, its renderers
 * also flash on and off meanwhile. When the period ends the renderers are restored, the character
 * can be damaged again and this component removes itself. A blink runs only once, and starting one
 * ends any other blink still running on the same object so the renderers are never left hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwSpawnBlink : MonoBehaviour
{
    public float invincibilityPeriod = 2f;
    public float blinkInterval = 0.1f;
    public bool shouldBlink = false;

    private const float defaultBlinkInterval = 0.1f;

    protected rwBase blinkTarget;
    protected List<Renderer> blinkRenderers = new List<Renderer>();
    protected float timeRemaining;
    protected float blinkTimer;
    protected bool isVisible = true;
    protected bool isRunning;
    protected bool hasRun;

    public void SetInvincibiltyPeriod(float period)
    {
        invincibilityPeriod = period;
    }

    public void SetUpDefaultBlink()
    {
        shouldBlink = true;
        blinkInterval = defaultBlinkInterval;
    }

    public bool IsRunning { get { return isRunning; } }

    public void StartSpawnBlink(rwBase target)
    {
        if (hasRun)
        {
            return;
        }

        rwSpawnBlink[] others = GetComponents<rwSpawnBlink>();
        for (int i = 0; i < others.Length; ++i)
        {
            if (others[i] != this && others[i].isRunning)
            {
                others[i].EndBlink(false);
            }
        }

        hasRun = true;
        isRunning = true;
        blinkTarget = target ? target : GetComponent<rwBase>();
        timeRemaining = invincibilityPeriod;
        blinkTimer = 0f;
        isVisible = true;

        blinkRenderers.Clear();
        if (blinkTarget)
        {
            Renderer[] renderers = blinkTarget.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                if (renderers[i].enabled)
                {
                    blinkRenderers.Add(renderers[i]);
                }
            }

            rwCharacter character = blinkTarget as rwCharacter;
            if (character)
            {
                character.SetInvincibility(true);
            }
        }
    }

    void Update()
    {
        if (!isRunning)
        {
            return;
        }

        float dt = rwGameTime.DeltaTime;
        timeRemaining -= dt;
        if (timeRemaining <= 0f)
        {
            EndBlink(true);
            return;
        }

        if (shouldBlink)
        {
            blinkTimer += dt;
            if (blinkTimer >= blinkInterval)
            {
                blinkTimer -= blinkInterval;
                SetRenderersVisible(!isVisible);
            }
        }
    }

    private void SetRenderersVisible(bool visible)
    {
        isVisible = visible;
        for (int i = 0; i < blinkRenderers.Count; ++i)
        {
            if (blinkRenderers[i])
            {
                blinkRenderers[i].enabled = visible;
            }
        }
    }

    // Restores the renderers; the target becomes damageable again only when the period ran out.
    protected void EndBlink(bool endInvincibility)
    {
        isRunning = false;
        SetRenderersVisible(true);

        rwCharacter character = blinkTarget as rwCharacter;
        if (endInvincibility && character)
        {
            character.SetInvincibility(false);
        }
        Destroy(this);
    }
}
