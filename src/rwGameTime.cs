/*
 * Supplies gameplay frame and fixed-step durations, scaled by the active component's clamped speed
 * modifier, returning zero while paused and raw engine time when no component is registered.
 */
using UnityEngine;

public class rwGameTime : MonoBehaviour
{
    // Active instance used by the static time properties
    private static rwGameTime instance;
    
    private float transitionMod;
    protected float globalModifier = 1f;
    
    // Start method
    void Start()
    {
        instance = this;
        transitionMod = globalModifier;
    }

    // OnDestroy method
    void OnDestroy()
    {
        // Clears the static reference only when this object is the registered one, so destroying
        // an older duplicate keeps the newer instance.
        if (instance == this)
        {
            instance = null;
        }
    }

    // Public methods
    public void SetModifier(float mod)
    {
        // For example, 5 becomes 2 and 0 becomes 0.1, so the modifier alone never stops time.
        globalModifier = Mathf.Clamp(mod, 0.1f, 2f);
    }

    // Properties
    public static float DeltaTime
    {
        get 
        {
            if (rwPauseManager.IsPaused) return 0f;
            return instance ? Time.deltaTime * instance.globalModifier : Time.deltaTime;
        }
    }

    public static float FixedDeltaTime
    {
        get
        {
            if (rwPauseManager.IsPaused) return 0f;
            return instance ? Time.fixedDeltaTime * instance.globalModifier : Time.fixedDeltaTime;
        }
    }
}
