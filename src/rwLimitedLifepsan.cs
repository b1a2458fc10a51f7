/*
 * Removes its object when its lifetime runs out. SetLifeSpan sets the lifetime and restarts the
 * count; Pause stops the count (a held item does not expire) and Resume continues it. With the
 * default blink set up, the object's renderers flash during the last blinkDuration seconds. Time
 * only counts while the component is enabled. An object with an rwBase goes through DestroySelf so
 * its own clean-up runs.
 */
using UnityEngine;

public class rwLimitedLifepsan : MonoBehaviour
{
    public float lifetime = 5f;
    public float blinkDuration = 1f;
    public float blinkInterval = 0.1f;
    public bool shouldBlink = false;

    private const float defaultBlinkDuration = 1f;
    private const float defaultBlinkInterval = 0.1f;

    protected float timeRemaining;
    protected bool isPaused;
    protected float blinkTimer;
    protected bool isVisible = true;
    protected Renderer[] blinkRenderers;

    void Awake()
    {
        timeRemaining = lifetime;
    }

    public void SetLifeSpan(float lifeSpan)
    {
        lifetime = lifeSpan;
        timeRemaining = lifeSpan;
        blinkTimer = 0f;
        SetRenderersVisible(true);
    }

    public void SetUpDefaultBlink()
    {
        shouldBlink = true;
        blinkDuration = defaultBlinkDuration;
        blinkInterval = defaultBlinkInterval;
    }

    public void Pause()
    {
        isPaused = true;
        SetRenderersVisible(true);
    }

    public void Resume()
    {
        isPaused = false;
    }

    void Update()
    {
        if (isPaused)
        {
            return;
        }

        float dt = rwGameTime.DeltaTime;
        timeRemaining -= dt;
        if (timeRemaining <= 0f)
        {
            SetRenderersVisible(true);
            enabled = false;
            rwBase baseObj = GetComponent<rwBase>();
            if (baseObj)
            {
                baseObj.DestroySelf();
            }
            else
            {
                Destroy(gameObject);
            }
            return;
        }

        if (shouldBlink && timeRemaining <= blinkDuration)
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
        if (isVisible == visible)
        {
            return;
        }
        isVisible = visible;
        if (blinkRenderers == null)
        {
            blinkRenderers = GetComponentsInChildren<Renderer>();
        }
        for (int i = 0; i < blinkRenderers.Length; ++i)
        {
            if (blinkRenderers[i])
            {
                blinkRenderers[i].enabled = visible;
            }
        }
    }
}
