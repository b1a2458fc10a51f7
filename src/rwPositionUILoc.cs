/*
 * Base marker that tracks a linked canvas position and can show a text label plus an arrow
 * pointing toward an off-screen target. OnStart records whether an arrow exists and applies
 * startVisible, and OnUpdate rotates the arrow while the target is off screen and the marker is
 * visible. SetIndicatorVisibility is the single switch for visibility, rect updates, the arrow and
 * the text alpha. Clearing or nulling the translator hides the marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class rwPositionUILoc : rwLinkedCanvasPos {
    
    public rwUIDropText indicatorText;
    public Image offscreenArrowIndicator;
    protected bool hasArrow;

    public Vector3 originalArrowDirection = Vector3.down;

    public bool startVisible = false;

    protected bool shouldBeVisible = true;

    protected override void OnStart()
    {
        base.OnStart();

        // hasArrow is set only here, so an arrow assigned after start is ignored.
        hasArrow = (offscreenArrowIndicator != null) ? true : false;
        if(hasArrow)
        {
            originalArrowDirection.Normalize();
        }

        SetIndicatorVisibility(startVisible);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if(!shouldBeVisible)
        {
            return;
        }

        if(isOffScreen && hasArrow)
        {
            // Vector2.Angle is unsigned, from 0 to 180, so the sign of the cross product's z picks
            // the side, and angles on that side become 360 minus the angle; 90 becomes 270.
            float angle = Vector2.Angle(originalArrowDirection, new Vector2(offScreenDir.x, offScreenDir.y));

            // if z is the direction screen but i wanna use xy coordinate system

            if(Vector3.Cross(offScreenDir, originalArrowDirection).z > 0)
            {
                angle = 360 - angle;
            }

            var rotToSet = Quaternion.AngleAxis(angle, Vector3.forward);

            // The rotation is only written when it changes.
            if(offscreenArrowIndicator.rectTransform.rotation != rotToSet)
                offscreenArrowIndicator.rectTransform.rotation = rotToSet;
        }
    }

    public virtual void SetIndicatorVisibility(bool isVisible)
    {
        // startVisible is overwritten as well, so it tracks the latest visibility.
        startVisible = shouldBeVisible = isVisible;
        shouldUpdateRect = shouldBeVisible;

        if(hasArrow)
        {
            offscreenArrowIndicator.enabled = shouldBeVisible;
        }

        indicatorText.ChangeAlpha((shouldBeVisible) ? 1.0f : 0.0f);
    }

    public bool IsVisible { get { return shouldBeVisible; } }

    public override void SetLinkedTranslator(rwWorldToCanvasTranslator translator)
    {
        // A null translator hides the marker before the base link is changed.
        if(translator == null)
        {
            SetIndicatorVisibility(false);
        }

        base.SetLinkedTranslator(translator);
    }

    public override void ClearLinkedTranslator()
    {
        SetIndicatorVisibility(false);
        base.ClearLinkedTranslator();
    }
}
