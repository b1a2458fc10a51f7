/*
 * Bobs an object around a resting local position with two independent sine waves, one along its up
 * axis and one along its right axis, each with its own period and distance. StartOscillation
 * captures the resting position; until it is called, the motion centres on the local origin.
 */
using UnityEngine;

public class rwLocalOscillation : MonoBehaviour {

    float verticalOscillationCurrent;
    public float verticalOscillationPeriod = 2f;
    public float verticalOscillationDistance = 2f;

    float horizontalOscillationCurrent;
    public float horizontalOscillationPeriod = 4f;
    public float horizontalOscillationDistance = 1f;

    Vector3 localPos = Vector3.zero;

    // Update is called once per frame
    void Update ()
    {
        Vector3 pos = localPos;

        verticalOscillationCurrent += rwGameTime.DeltaTime;
        horizontalOscillationCurrent += rwGameTime.DeltaTime;

        // Subtracting one period keeps the timers small without changing the sine's value.
        if (verticalOscillationCurrent >= verticalOscillationPeriod)
        {
            verticalOscillationCurrent -= verticalOscillationPeriod;
        }

        if (horizontalOscillationCurrent >= horizontalOscillationPeriod)
        {
            horizontalOscillationCurrent -= horizontalOscillationPeriod;
        }

        float twoPI = 2.0f * Mathf.PI;
        // With period 2 and distance 2, at 0.5 seconds the sine is 1, giving an offset of 2 units
        // up.
        pos += transform.up * (Mathf.Sin(twoPI * (verticalOscillationCurrent / verticalOscillationPeriod)) * verticalOscillationDistance);
        pos += transform.right * (Mathf.Sin(twoPI * (horizontalOscillationCurrent / horizontalOscillationPeriod)) * horizontalOscillationDistance);

        transform.localPosition = pos;
	}

    public void StartOscillation()
    {
        localPos = transform.localPosition;
    }
}
