/*
 * Each frame, reads the main camera's aspect ratio and sets the canvas scaler's reference
 * resolution to whichever of three fixed resolutions has the closest aspect. When that resolution
 * changes, it calls back every registered player-select manager. The scaler reference is shared by
 * Update and GetCurrentScalarResolution, and the callback delegate is built up through the
 * register and remove methods.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class rwAutoResolutionAdjust : MonoBehaviour
{
    public delegate void OnScaleChanged();

    //Allows other objects to get the resolution that this script determined for their own scale reset functions
    public Vector2 GetCurrentScalarResolution()
    {
        // The scaler is fetched lazily, so a caller that runs before Start still gets a value.
        if (scaler == null)
            scaler = GetComponent<CanvasScaler>();

        return scaler.referenceResolution;
    }

    CanvasScaler scaler;
    private Vector2 gameResolution;

    private static Vector2 SixteenNineRes                   = new Vector2(896.0f, 504.0f);
    private static Vector2 SixteenTenRes                    = new Vector2(800.0f, 500.0f);
    private static Vector2 FourThreeRes                     = new Vector2(800.0f, 600.0f);
       
    public  Vector2 DefaultResolution                       = new Vector2(896, 504);

    // Use this for initialization
    void Start()
    {
        scaler = GetComponent<CanvasScaler>();
    }

    OnScaleChanged ScaleChangedCallback;

    public void RegisterManagerScaleChangedCallback(rwPlayerSelectManager manager)
    {
        ScaleChangedCallback += manager.ScaleChanged;
    }

    public void RemoveManagerScaleChangedCallback(rwPlayerSelectManager manager)
    {
        ScaleChangedCallback -= manager.ScaleChanged;
    }

    // Update is called once per frame
    void Update()
    {
        // Falls back to 16:9 when neither camera is available.
        float AspectX = 16.0f / 9.0f;
        //find main camera
        if (rwCamera.MainCamera)
            AspectX = rwCamera.MainCamera.aspect;
        else if (Camera.main)
            AspectX = Camera.main.aspect;
                
        float Aspect = AspectX;

        // An aspect of exactly 1.0 is skipped, and the current resolution is kept.
        if (Aspect == 1.0f)
            return;

        Vector2 newScalarResolution = GetReferenceResolutionForAspect(Aspect);

        // The resolution is assigned and listeners are notified only on a change, so callbacks
        // fire once per switch and not every frame.
        if (scaler.referenceResolution != newScalarResolution)
        {
            scaler.referenceResolution = newScalarResolution;
            if (ScaleChangedCallback != null)
                ScaleChangedCallback();
        }
    }

    /// <summary>
    /// Picks the nearest ratio. For example, aspect 1.6 gives deltas of 0 for 16:10 (800/500),
    /// about 0.178 for 16:9 (896/504) and about 0.267 for 4:3, so 16:10 is returned. The
    /// comparisons are strict, so a tie for smallest delta falls through to DefaultResolution.
    /// </summary>
    Vector2 GetReferenceResolutionForAspect(float aspect)
    {
        //only supporting three aspect ratios for now so we don't have to keep track of non-even aspect ratios and their weird positioning
        float SixteenTenDelta = Mathf.Abs(SixteenTenRes.x / SixteenTenRes.y - aspect);
        float SixteenNineDelta = Mathf.Abs(SixteenNineRes.x / SixteenNineRes.y - aspect);
        float FourThreeDelta = Mathf.Abs(FourThreeRes.x / FourThreeRes.y - aspect);

        if (SixteenTenDelta < SixteenNineDelta && SixteenTenDelta < FourThreeDelta)
            return SixteenTenRes;
        else
        if (SixteenNineDelta < SixteenTenDelta && SixteenNineDelta < FourThreeDelta)
            return SixteenNineRes;
        else
        if (FourThreeDelta < SixteenNineDelta && FourThreeDelta < SixteenTenDelta)
            return FourThreeRes;

        return DefaultResolution;
    }

    /// <summary>
    /// Overload for whole-number ratio pairs such as (16, 9). It matches exact values only, and
    /// anything else logs an error and returns DefaultResolution.
    /// </summary>
    Vector2 GetReferenceResolutionForAspect(Vector2 Aspect)
    {
        if (Aspect.x == 16)
        {
            if (Aspect.y == 9)
                return SixteenNineRes;
            else if (Aspect.y == 10)
                return SixteenTenRes;
        }
        else if (Aspect.x == 4 && Aspect.y == 3)
            return FourThreeRes;

        Debug.LogError("Unknown aspect " + Aspect + "! Defaulting to " + DefaultResolution);
        return DefaultResolution;
    }

}
