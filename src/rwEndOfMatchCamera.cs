/*
 * Plays a timed camera move along eomCameraCurve for liveDuration seconds after activation, then
 * switches on an rwLocalOscillation component if one is present.
 */
using UnityEngine;

public class rwEndOfMatchCamera : rwCamera
{
	public pcCurve eomCameraCurve;
	public AnimationCurve easingCurve;
	float activationLength;
	public float liveDuration;

	rwLocalOscillation oscillationController;

	// Use this for initialization
	void Start()
	{
		OnAwake();
		oscillationController = GetComponent<rwLocalOscillation>();

		if (oscillationController)
		{
			oscillationController.enabled = false;
		}
	}

	protected override void CamUpdate()
	{
		base.CamUpdate();

		if (IsCameraActive())
		{
			activationLength -= Time.deltaTime;

            if (activationLength <= 0.0F && oscillationController)
            {
                oscillationController.enabled = true;
                oscillationController.StartOscillation();
            }

            if (eomCameraCurve)
            {
                // Progress runs from 0 at activation to 1 at the end: with liveDuration 4 and 3
                // seconds left it is (4-3)/4 = 0.25, reshaped by easingCurve before the curve is
                // sampled.
                float lerpVal = (liveDuration - activationLength) / (liveDuration);
                transform.position = eomCameraCurve.GetPositionAt(easingCurve.Evaluate(lerpVal));
                transform.rotation = eomCameraCurve.GetRotationAt(easingCurve.Evaluate(lerpVal));
            }
        }
    }

    public override bool IsCameraActive()
    {
        // Reports inactive once the timer reaches zero, which also stops the CamUpdate motion even
        // though the Camera stays enabled.
        return activationLength > 0 && base.IsCameraActive();
    }

    public override void ActivateCamera()
    {
        gameObject.SetActive(true);
        base.ActivateCamera();
        activationLength = liveDuration;
    }

    public override void DeactivateCamera()
    {
        base.DeactivateCamera();
        gameObject.SetActive(false);
    }
}
