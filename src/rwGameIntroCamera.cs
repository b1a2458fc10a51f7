/*
 * Stays active for liveDuration after ActivateCamera, counting the time down in CamUpdate. With
 * animation on it triggers the animator's "activate"; otherwise it carries the camera along
 * cameraCurve from start to end over that span.
 */
using UnityEngine;

public class rwGameIntroCamera : rwCamera {

    Animator gameCameraAnimator = null;
    public pcCurve cameraCurve = null;
    public bool bUseAnimation = true;
    float activationLength = 0.0f;
    public float liveDuration = 0.0f;

    void Start()
    {
        OnAwake();
    }

    protected override void CamUpdate()
    {
        base.CamUpdate();

        if (IsCameraActive())
        {
            activationLength -= Time.deltaTime;
            if(!bUseAnimation && cameraCurve)
            {
                // Fraction of the live time that has passed. For example, liveDuration 4 with 1
                // second left gives 0.75 along the curve.
                float timeElapsed = (liveDuration - activationLength) / liveDuration;
                transform.position = cameraCurve.GetPositionAt(timeElapsed);
                transform.rotation = cameraCurve.GetRotationAt(timeElapsed);
            }
        }
    }

    public override bool IsCameraActive()
    {
        // Once the countdown reaches zero the camera reports inactive even if the base still
        // reports active, which also stops the countdown.
        return (activationLength > 0.0f) && base.IsCameraActive();
    }

    public override void ActivateCamera()
    {
        gameObject.SetActive(true);
        base.ActivateCamera();
        // The countdown restarts on every activation.
        activationLength = liveDuration;

        if (bUseAnimation)
        {
            //reset and reanimate
            if (!gameCameraAnimator)
                gameCameraAnimator = GetComponent<Animator>();

            gameCameraAnimator.enabled = true;
            gameCameraAnimator.SetTrigger("activate");
        }
    }

    public override void DeactivateCamera()
    {
        base.DeactivateCamera();

        //shut down the animation
        if(bUseAnimation)
        {
            gameCameraAnimator.enabled = false;
        }

        gameObject.SetActive(false);
    }

    public virtual void ResetIntroCamera()
    {

    }
}
