/*
 * Marker for a player that shows when the player leaves the screen and, after the player returns,
 * lingers without its arrow for lingerOnScreenTime seconds before hiding. The linger runs on a
 * global timer whose ID is kept, so that the next off-screen change can cancel it. An alert image
 * can also be set, and it keeps the marker's rect updating while active.
 */
using UnityEngine;
using UnityEngine.UI;

public class rwPlayerLoc : rwPositionUILoc {

    public Image alertImage;

    public float lingerOnScreenTime = 2.5f;
    /// <summary>
    /// -1 means no linger timer is pending.
    /// </summary>
    private int timerID = -1;

    void ClearLingerTimer()
    {
        if(timerID != -1)
        {
            rwPersistanceManager.Instance.GetTimerManager().ClearTimerByID(timerID);
            timerID = -1;
        }
    }

    // a marker that goes while it lingers takes its timer with it
    void OnDestroy()
    {
        if (rwPersistanceManager.Instance)
        {
            ClearLingerTimer();
        }
    }

    protected override void OnOffscreenChanged()
    {
        base.OnOffscreenChanged();

        // Any pending linger is cleared first, so an earlier timer cannot hide the marker after
        // the player leaves the screen again.
        ClearLingerTimer();

        if(isOffScreen)
        {
            SetIndicatorVisibility(true);
        }
        else if (!isOffScreen)
        {
            offscreenArrowIndicator.enabled = false;
            timerID = rwPersistanceManager.Instance.GetTimerManager().AddGlobalTimerCallback(OnLingerComplete, lingerOnScreenTime);
        }
    }

    public override void SetIndicatorVisibility(bool isVisible)
    {
        base.SetIndicatorVisibility(isVisible);

        if(hasArrow)
        {
            if(isOffScreen && shouldBeVisible)
            {
                offscreenArrowIndicator.enabled = true;
            }
            else
            {
                offscreenArrowIndicator.enabled = false;
            }
        }

        // Moved to first sibling so it draws behind the other children of its parent.
        transform.SetAsFirstSibling();
    }

    public void SetAlertImage(Texture2D alertTexture)
    {
        if(alertImage)
        {
            alertImage.material.mainTexture = alertTexture;

            alertImage.enabled = (alertTexture != null) ? true : false;
        }
    }

    public void SetAlertActive(bool isActive)
    {
        if(alertImage)
        {
            alertImage.enabled = isActive;
            // The rect keeps updating while either the alert or the marker is shown.
            shouldUpdateRect = isActive || IsVisible;
        }
    }

    public void OnLingerComplete(float extTime)
    {
        // The timer has already fired, so its ID is dropped before hiding.
        timerID = -1;
        SetIndicatorVisibility(false);
    }
}
