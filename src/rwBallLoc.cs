/*
 * Marker for the ball: its text and arrow show only while the ball is off screen. While the ball
 * is on screen and the marker is visible, the arrow is held at the fixed onScreenAngle instead of
 * pointing outward.
 */
using UnityEngine;
using UnityEngine.UI;

public class rwBallLoc : rwPositionUILoc {

    public float onScreenAngle = 90.0f;

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnOffscreenChanged()
    {
        base.OnOffscreenChanged();

        // Without a link the visibility is left unchanged.
        if(hasLink && isOffScreen)
        {
            SetIndicatorVisibility(true);
        }
        else if (hasLink && !isOffScreen)
        {
            SetIndicatorVisibility(false);
        }
    }
    protected override void OnUpdate()
    {
        base.OnUpdate();

        if(!isOffScreen && shouldBeVisible)
        {
            offscreenArrowIndicator.rectTransform.rotation = Quaternion.AngleAxis(onScreenAngle, Vector3.forward);
        }
    }

    public override void SetIndicatorVisibility(bool isVisible)
    {
        base.SetIndicatorVisibility(isVisible);

        // Text alpha follows the off-screen state rather than isVisible, so the text stays hidden
        // on screen even after the base call made the marker visible.
        if(isOffScreen)
        {
            indicatorText.ChangeAlpha(1.0f);
        }
        else
        {
            indicatorText.ChangeAlpha(0.0f);
        }
    }
}
