/*
 * Carries an object along a three-point arc and releases it at the low point. StartDrop builds the
 * curve around the target position, places the bot at the entrance, and takes over the object by
 * disabling its physics and interaction. Update then moves the bot along the curve with an eased
 * time fraction and drags the carried object beneath it. At the halfway fraction it restores
 * physics, sets the final orientation and starts a spawn blink for players. The bot hides itself
 * at the end of the curve, which is also when IsFree reports true again.
 */
using UnityEngine;

public class rwSpawnDropBot : rwBase
{
    protected pcCurve dropCurve;
    public AnimationCurve easingFunc;
    protected float dropHeight = 4f;
    protected float arcDist = 20f;
    protected float arcHeight = 20f;
    /// <summary>
    /// Seconds since StartDrop. It is divided by dropTimeMax to get the curve parameter.
    /// </summary>
    protected float dropTimeCurrent;
    public float dropTimeMax = 3f;
    /// <summary>
    /// True from StartDrop until the curve ends. IsFree reports its negation.
    /// </summary>
    protected bool bHasSpawn;
    protected bool hasDropped;

    public float staticOffset = 1f;

    public string animationTriggerName;
    public float preReleaseAnimTime = 0.22f;
    public Animator dropAnimator;
    private bool hasAnimator;

    public float carryingObjectVerticalOffset;
    public rwBase carryingObject;
    Quaternion endRot;

    rwSpawnBlink invincibilityBlink;

    private void Start()
    {
        GetReferences(false);
    }

    private void Update()
    {
        if (bHasSpawn)
        {
            dropTimeCurrent += DeltaTime;
            // Eased fraction of the flight. Release happens when it reaches 0.5.
            float percentage = easingFunc.Evaluate(dropTimeCurrent / dropTimeMax);
            transform.position = dropCurve.GetPositionAt(percentage);
            transform.rotation = dropCurve.GetRotationAt(percentage);

            // Fires once time remaining falls to half the flight plus preReleaseAnimTime. With 3 s
            // and 0.22 s, that is 1.72 s left, about 1.28 s in. The trigger is set again each
            // frame until release.
            if(hasAnimator && !hasDropped && dropTimeMax - dropTimeCurrent <= (dropTimeMax / 2f + preReleaseAnimTime))
            {
                dropAnimator.SetTrigger(animationTriggerName);
            }

            if (!hasDropped && percentage >= 0.5f)
            {
                hasDropped = true;
                if (carryingObject)
                {
                    carryingObject.SetPhysicsEnabled(true);
                    carryingObject.SetOrientation(endRot);
                    carryingObject.EnableInteraction(true);
                    if(invincibilityBlink)
                    {
                        invincibilityBlink.StartSpawnBlink(carryingObject);
                    }
                    carryingObject = null;
                    // The early return skips the end-of-flight check for this frame only.
                    return;
                }
            }else if(!hasDropped && carryingObject)
            {
                // Holds the object below the bot, since carryingObjectVerticalOffset is negative.
                carryingObject.SetPosition(transform.position + transform.up * carryingObjectVerticalOffset);
                carryingObject.SetOrientation(transform.rotation);
            }

            if(dropTimeCurrent >= dropTimeMax)
            {
                bHasSpawn = false;
                gameObject.SetActive(false);
            }
        }
    }

    protected override bool GetReferences(bool bForce = false)
    {
        bool supersSuccess = base.GetReferences(false);

        // The curve is created once, on its own new GameObject, and the animator check happens
        // alongside it.
        if(supersSuccess && !dropCurve)
        {
            var dropObj = new GameObject();
            dropCurve = dropObj.AddComponent<pcCurve>();
            hasAnimator = dropAnimator != null;
        }

        return supersSuccess;
    }

    public bool IsFree()
    {
        return !bHasSpawn;
    }

    public float ArcHeight()
    {
        return arcHeight;
    }

    public void StartDrop(rwBase toDrop, Vector3 pos, Quaternion rot)
    {
        carryingObject = null;
        invincibilityBlink = null;
        endRot = rot;
        gameObject.SetActive(true);
        dropCurve.ClearPoints();
        dropCurve.AddPoint();
        pcCurvePoint entranceCurveNode = dropCurve.GetLastPoint();
        // The entrance sits arcHeight above the target and half of arcDist behind it. With
        // defaults, that is 20 m up and 10 m back.
        Vector3 entrancePos = pos + Vector3.up * arcHeight;
        entrancePos = entrancePos + rot * Vector3.forward * -arcDist * 0.5f;
        entranceCurveNode.transform.position = entrancePos;
        dropCurve.AddPoint();
        pcCurvePoint midPoint = dropCurve.GetLastPoint();
        // With defaults the middle point is 16 m below the target, since arcHeight minus
        // dropHeight is 20 minus 4.
        Vector3 midPos = pos - Vector3.up * (arcHeight - dropHeight);
        midPoint.transform.position = midPos;
        midPoint.transform.rotation = rot;

        dropCurve.AddPoint();
        pcCurvePoint exitCurveNode = dropCurve.GetLastPoint();
        Vector3 exitPos = pos + Vector3.up * (arcHeight);
        exitPos = exitPos + rot * Vector3.forward * arcDist * 0.5f;
        exitCurveNode.transform.position = exitPos;

        entranceCurveNode.transform.LookAt(midPoint.transform.position);
        // The exit node looks along the direction from the middle point outward, continuing the
        // arc.
        exitCurveNode.transform.LookAt(exitCurveNode.transform.position + (exitCurveNode.transform.position - midPoint.transform.position).normalized);
        
        transform.position = entranceCurveNode.transform.position;
        transform.rotation = entranceCurveNode.transform.rotation;

        dropTimeCurrent = 0;
        bHasSpawn = true;
        hasDropped = false;

        if (toDrop)
        {
            carryingObject = toDrop;
            carryingObject.SetPhysicsEnabled(false);
            // The object hangs its own height plus staticOffset below the bot.
            carryingObjectVerticalOffset = -(carryingObject.ObjectHeight() + staticOffset);
            carryingObject.SetPosition(transform.position);
            carryingObject.EnableInteraction(false);

            if(carryingObject.HasContainedType<rwPlayer>())
                invincibilityBlink = carryingObject.GetContainedObject<rwPlayer>().AddSpawnBlink();
        }
    }
}
