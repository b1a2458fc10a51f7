/*
 * Moves an object around a horizontal circle with a vertical bob, facing along its path. Start
 * fixes the circle's plane from the object's initial up and forward vectors, uses the initial
 * position as the centre, and randomizes the start angle and bob settings. SetTransformCenter can
 * make the centre follow another transform instead.
 */
using UnityEngine;

public class rwMoveInCircles : MonoBehaviour
{
    public float radius;
    public float radsPerSec;

    float accumulatedTime;
    /// <summary>
    /// accumulatedTime wraps at this value so it stays bounded.
    /// </summary>
    float accumulatedTimeReset = 100f;

    float currentRad;

    Vector3 globalUp;
    Vector3 globalForward;

    Vector3 center;
    Transform centerTransform;
    bool useTransform;

    public float verticalOscilationMax = 1;
    public float verticalOscilationPeriod = 0.2f;
    public float verticalOscilationMaxDeviation = 0.3f;
    public float verticalOscilationPeriodDeviation = 0.1f;

    // Use this for initialization
    void Start()
    {
        // A random start angle spreads several movers around their circles.
        currentRad = Random.Range(0, Mathf.PI * 2.0f);
        globalUp = transform.up;
        globalForward = transform.forward;

        center = transform.position;
        // Each instance gets its own bob frequency and height within the deviations; the defaults
        // give a value between 0.1 and 0.3 and a height between 0.7 and 1.3.
        verticalOscilationPeriod += Random.Range(-verticalOscilationPeriodDeviation, verticalOscilationPeriodDeviation);
        verticalOscilationMax += Random.Range(-verticalOscilationMaxDeviation, verticalOscilationMaxDeviation);
    }

    // Update is called once per frame
    void Update()
    {
        currentRad += radsPerSec * rwGameTime.DeltaTime;
        accumulatedTime += rwGameTime.DeltaTime;

        if (accumulatedTime >= accumulatedTimeReset)
        {
            accumulatedTime -= accumulatedTimeReset;
        }

        Vector3 
            movOutDir = globalForward * radius,
            oscMod = transform.up * (verticalOscilationMax * Mathf.Sin(2 * Mathf.PI * verticalOscilationPeriod * accumulatedTime));

        // currentRad is converted to degrees for AngleAxis and rotates the radius vector about the
        // up axis captured at start.
        Quaternion radChange = Quaternion.AngleAxis(
            currentRad * 180.0f / Mathf.PI,
            globalUp);

        // Get the change for this frame
        movOutDir = radChange * movOutDir;

        Vector3 centerSpot = center;
        
        if (useTransform)
        {
            centerSpot = centerTransform.position;
        }
        
        transform.position = centerSpot + (movOutDir + oscMod);
        // The cross of the outward direction and up is tangent to the circle, so the object faces
        // along its path.
        transform.forward = Vector3.Cross(movOutDir.normalized, globalUp).normalized;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Vector3 position = transform.position;
        Gizmos.DrawSphere(position, 1);
        Gizmos.DrawLine(position, position + (transform.up * 5));

        Gizmos.DrawWireSphere(transform.position, radius);
    }

    public void SetTransformCenter(Transform t)
    {
        centerTransform = t;
        if (centerTransform != null)
        {
            useTransform = true;
        }
    }
}
