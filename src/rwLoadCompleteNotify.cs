/*
 * Defers a load-complete hook. After SetLoadComplete, the first Update that sees it only marks a
 * tick as passed, and the next Update calls OnLoadComplete. That call repeats each frame until the
 * base sets bHasTriggered.
 */
using UnityEngine;

public class rwLoadCompleteNotify : MonoBehaviour
{
    protected bool bIsReady = false;
    protected bool bHasTriggered = false;
    private bool isOneTickPast = false;

    
    void Update()
    {
        if(bIsReady && !bHasTriggered && isOneTickPast == true)
        {
            OnLoadComplete();
        }
        else if(bIsReady && !isOneTickPast)
        {
            isOneTickPast = true;
        }
    }
    
    protected virtual void OnLoadComplete()
    {
        bHasTriggered = true;
    }

    public void SetLoadComplete()
    {
        bIsReady = true;
    }
}
