/*
 * Moves a camera along two curves. The point and rotation of the horizontal curve place the
 * vertical curve, and the vertical curve places the camera, each sampled at a parameter from 0 to
 * 1. While tracking, each frame projects the game mode's points of interest into viewport space.
 * It then steers the horizontal target toward the middle of their bounding box and steps the
 * vertical target down when points crowd the screen edges, or up when they don't. Both parameters
 * ease toward their targets with SmoothDamp, and the camera only moves while the rail camera is
 * active.
 */
using UnityEngine;

public class rwGameCameraRail : MonoBehaviour
{
    public pcCurve horizontalCurve;
    public pcCurve verticalCurve;
    [Range (0.0f, 1.0f)]
    public float verticalSet;
    [Range(0.0f, 1.0f)]
    public float horizontalSet = 0.5f;

    public rwCamera railCamera;

    //rail cameras have default values to fall back to when the game isn't running
    public float defaultHorizontalSet = 0.5f;
    public float defaultVerticalSet;

    /// <summary>
    /// These are the targets. horizontalSet and verticalSet hold the current values, which Update
    /// eases toward the targets.
    /// </summary>
    private float desiredHorizontalSet = 0.5f;
    private float desiredVerticalSet;
    /// <summary>
    /// SmoothDamp velocity state, zeroed when tracking stops and on reset so old motion does not
    /// carry over.
    /// </summary>
    private float horizontalMoveVel;
    private float verticalMoveVel;

    public float horizontalMoveAccel = 0.1f;
    public float verticalMoveAccel = 0.1f;

    public float horizontalMoveSpeedMax = 0.2f;
    public float verticalMoveSpeedMax = 0.2f;

    //margins for zoom
    public float verticalZoomHorizontalMargin = 0.3f;
    public float verticalZoomVerticalMargin = 0.2f;

    //margins for move
    public float horizontalOffsetMin = 0.05f;
    public float verticalOffsetMin = 0.05f; //currently not used

    public float rotationDeviationMax = 10.0f;

    //the maximum amount of time a camera has to be away from its extremes before it
    //starts changing u/d direction
    [Tooltip("The amount of time it takes for a camera to 'reset' in order to swtich from zooming in / out")]
    public float maxZoomInFlipTimer = 0.5f;

    //the maximum amount of times a camera can change u/d direction before activating the 
    //flip timer
    [Tooltip("Number of times we can switch from zooming in / out before activating the flip timer")]
    public int maxVerticalDirectionSwitchCount = 1;

    //the time off from its extremes before it changes left/right direction
    [Tooltip("The amount of time it takes for a camera to 'reset' in order to swtich from moving left/right")]
    public float maxSideToSideFlipTimer = 0.5f;

    //the maximum amount of times a camera can change left/right direction before activating the
    //flip timer
    [Tooltip("Number of times we can switch from moving left/right before activating the flip timer")]
    public int maxSideToSideDirectionSwitchCount = 1;

    private float zoomInFlipTimer = 0.0f;
    private int verticalDirectionSwitchCount = 0;

    private float sideToSideFlipTimer = 0.0f;
    private int sideToSideDirectionSwitchCount = 0;

    private bool bIsTracking = false;

	// Use this for initialization
	void Start ()
    {
        // Current and target values both start at the defaults, so the camera begins at rest with
        // no easing.
        desiredHorizontalSet = horizontalSet = defaultHorizontalSet;
        desiredVerticalSet = verticalSet = defaultVerticalSet;

        if(railCamera)
        {
            railCamera.SetRailControl(this);
        }
	}

    private Vector3 extremeLeftBottom;
    private Vector3 extremeRightTop;
    private Vector3 focalPoint;

    protected virtual void GetFocalPoints()
    {
        System.Collections.Generic.List<Vector3> focalPoints = rwGameMode.Instance.GetModeInterestPoints();
        System.Collections.Generic.List<rwPlayerPersistance> players = rwPersistantPlayerManager.Instance.GetCurrentPlayers();

        //reset values
        extremeRightTop = extremeLeftBottom = new Vector3(0.5f, 0.5f, 0.0f);
        // This local shadows the focalPoint field. The field is written only once, at the end,
        // through this.
        Vector3 focalPoint = Vector3.zero;

        for (int i = 0; i < focalPoints.Count; ++i)
        {
            // Viewport space runs from 0 to 1 across the screen. The box starts at the centre
            // (0.5, 0.5), so it always contains the centre, and with no points of interest the
            // focal point is the centre.
            focalPoint = railCamera.Cam.WorldToViewportPoint(focalPoints[i]);

            if(focalPoint.x < extremeLeftBottom.x)
            {
                extremeLeftBottom.x = focalPoint.x;
            }
            if(focalPoint.x > extremeRightTop.x)
            {
                extremeRightTop.x = focalPoint.x;
            }
            if(focalPoint.y < extremeLeftBottom.y)
            {
                extremeLeftBottom.y = focalPoint.y;
            }
            if(focalPoint.y > extremeRightTop.y)
            {
                extremeRightTop.y = focalPoint.y;
            }
        }

        // Midpoint of the box. For example, points at x 0.2 and 0.9 give a focal x of 0.55.
        this.focalPoint = extremeLeftBottom + (extremeRightTop - extremeLeftBottom) * 0.5f;
    }

    protected virtual void CalculateDesiredVerticalSet()
    {
        //get the (absolute) viable margins that we're working with
        bool zoomOut = false;

        //we need to zoom out if we go too high
        if (extremeLeftBottom.x < verticalZoomHorizontalMargin)
        {
            zoomOut = true;
        }
        if (extremeLeftBottom.y < verticalZoomVerticalMargin)
        {
            zoomOut = true;
        }
        // With a horizontal margin of 0.3, a point at x 0.25 or x 0.75 lies inside the margin and
        // forces a zoom out.
        if(1.0 - extremeRightTop.x < verticalZoomHorizontalMargin)
        {
            zoomOut = true;
        }
        if(1.0 - extremeRightTop.y < verticalZoomVerticalMargin)
        {
            zoomOut = true;
        }

        // The target rises by 0.01 each frame when the points are clear of every margin and falls
        // by 0.02 otherwise. These steps are per frame and are not scaled by time.
        if (!zoomOut)
        {
            desiredVerticalSet += 0.01f;
        }
        else
        {
            desiredVerticalSet -= 0.02f;
        }
     
        desiredVerticalSet = Mathf.Clamp(desiredVerticalSet, 0.0f, 1.0f);
    }

    protected virtual void CalculateDeisredHorizontalSet()
    {
        // For example, a focal x of 0.7 gives an offset of 0.2, which is above 0.05, so the target
        // becomes horizontalSet + 0.2, clamped. Offsets of 0.05 or less leave the target
        // unchanged.
        float offsetFromCenter = focalPoint.x - 0.5f;
        float offsetAbs = Mathf.Abs(offsetFromCenter);

        if(offsetAbs > horizontalOffsetMin)
        {
            desiredHorizontalSet = Mathf.Clamp(horizontalSet + offsetFromCenter, 0.0f, 1.0f);

        }
    }

    protected virtual void SetPosition()
    {
       
        if (railCamera && railCamera.IsCameraActive())
        {
            // The vertical curve's transform is moved first, so that sampling it afterwards yields
            // positions along the curve at its new place.
            verticalCurve.transform.position = horizontalCurve.GetPositionAt(horizontalSet);
            verticalCurve.transform.rotation = horizontalCurve.GetRotationAt(horizontalSet);
           
            railCamera.transform.position = verticalCurve.GetPositionAt(verticalSet);
            railCamera.transform.rotation = verticalCurve.GetRotationAt(verticalSet);

        }
    }

    void Update ()
    {
        // While the camera is inactive nothing eases or moves, and the targets stay frozen.
        if (!railCamera.IsCameraActive())
            return;

        if (bIsTracking)
        {
            // The rail re-registers itself with the camera on every tracking frame.
            railCamera.SetRailControl(this);
            GetFocalPoints();
            CalculateDeisredHorizontalSet();
            CalculateDesiredVerticalSet();
        }

        float dt = rwGameTime.DeltaTime;

        // This overload of SmoothDamp uses Time.deltaTime with a smooth time of 0.5 and updates
        // the velocity through ref.
        horizontalSet = Mathf.SmoothDamp(horizontalSet, desiredHorizontalSet, ref horizontalMoveVel, 0.5f);

        verticalSet = Mathf.SmoothDamp(verticalSet, desiredVerticalSet, ref verticalMoveVel, 0.5f);

        SetPosition();
    }

    void OnDrawGizmos()
    {
        // The camera is also placed from the editor's gizmo pass, whenever the rail camera reports
        // active.
        SetPosition();
    }

    public virtual void SetIsTracking(bool isTracking)
    {
        bIsTracking = isTracking;
        // The targets are kept when tracking stops, so Update keeps easing toward the last targets
        // from zero velocity.
        if (!bIsTracking)
        {
            Debug.LogFormat("Camera {0} is no longer tracking", name);
            horizontalMoveVel = 0.0f;
            verticalMoveVel = 0.0f;
        }
    }

    public virtual void ResetRailToDefaults()
    {
        // Current values, targets and velocities all return to their defaults, and the camera is
        // placed right away.
        horizontalSet = desiredHorizontalSet = defaultHorizontalSet;
        verticalSet = desiredVerticalSet = defaultVerticalSet;
        horizontalMoveVel = 0.0f;
        verticalMoveVel = 0.0f;
        SetPosition();
    }
}
