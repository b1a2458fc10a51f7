/*
 * Counts a game-time budget down each frame and destroys its GameObject once the budget reaches
 * zero. Registered callbacks run once each, when a given fraction of the starting time has
 * elapsed. Start records the inspector-set timeRemaining as the full duration, and callback
 * thresholds are fractions of it.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwAutoDestroyGameObject : MonoBehaviour
{
    public float timeRemaining;
    private float maxTime;

    protected List<TimeRemainingCallbackInfo> callbacks = new List<TimeRemainingCallbackInfo>();

    private void Start()
    {
        // This is the snapshot of the full duration. Changing timeRemaining later shifts when
        // callbacks fire.
        maxTime = timeRemaining;
    }
    
    private void Update ()
    {
        timeRemaining -= rwGameTime.DeltaTime;
        if(callbacks.Count > 0)
        {
            // Example: maxTime 2 and timeRemaining 0.5 give 1 - 0.25 = 0.75, which fires every
            // unfired callback registered at 0.75 or less.
            float percentageElapsed = 1.0f - (timeRemaining / maxTime);
            for(int i = 0; i < callbacks.Count; i++)
            {
                // hasFired limits each callback to one call, even though the elapsed fraction
                // stays above its threshold on later frames.
                if((callbacks[i].hasFired == false) && (percentageElapsed >= callbacks[i].percentage))
                {
                    callbacks[i].callback();
                    callbacks[i].hasFired = true;
                }
            }
        }
	    // This check runs after the callbacks, so on the last frame any callback at 1 or below
	    // still fires before destruction.
	    if (timeRemaining <= 0)
	    {
	        DestroyImmediate(this.gameObject);
	    }
    }

    public delegate void AtTimeCallback();

    public class TimeRemainingCallbackInfo
    {
        public AtTimeCallback callback;
        public float percentage;
        public bool hasFired;
    }

    /// <summary>
    /// percentage is a fraction of the full duration, where 0 is the start and 1 is the frame the
    /// timer runs out.
    /// </summary>
    public void SetCallbackAt(AtTimeCallback func, float percentage)
    {
        TimeRemainingCallbackInfo callbackInfo = new TimeRemainingCallbackInfo();
        callbackInfo.callback = func;
        callbackInfo.hasFired = false;
        callbackInfo.percentage = percentage;
        callbacks.Add(callbackInfo);
    }
}
