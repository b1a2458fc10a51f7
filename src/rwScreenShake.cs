/*
 * Shakes the camera's rotation around a stored base rotation by an amount from 0 to 1. The amount
 * decays by screenShakeReduceAmt per second, and the shake is applied every Update and whenever
 * the base rotation changes, but only while isEnabled is set.
 */
using UnityEngine;

public class rwScreenShake : MonoBehaviour {

    public float maxDeviation = 0.0f;

    [Tooltip("If false, the shake script will not run")]
    public bool isEnabled = false;

    public float screenShakeReduceAmt;

    Camera shakeCamera = null;
    Quaternion originalRotation;
    bool bHasCamera = false;

    public float screenShakeAmt = 0.5f;

	// Use this for initialization
	void Start ()
    {
        shakeCamera = GetComponent<Camera>();
        originalRotation = shakeCamera.transform.rotation;
        bHasCamera = (shakeCamera != null);
	}
	
    public void AddScreenShake(float amt) 
    {
        screenShakeAmt += amt;
        // Added amounts accumulate but are capped at 1.
        screenShakeAmt = Mathf.Clamp(screenShakeAmt, 0.0f, 1.0f);
    }

    public void UpdateOriginalRotation(Quaternion newBase)
    {
        originalRotation = newBase;
        // The new base is shaken at once, instead of waiting for the next Update.
        PerformShake();
    }

    void PerformShake()
    {
        if (bHasCamera && isEnabled)
        {
            // Squaring softens small amounts: 0.5 becomes 0.25 and 0.1 becomes 0.01. Each of the
            // four quaternion components is offset by up to ± this value times the Perlin sample
            // times maxDeviation.
            float screenShake = screenShakeAmt * screenShakeAmt;
            // Sampling Perlin noise along time gives a smoothly varying factor that scales all
            // four offsets together.
            float perlinFear = Mathf.PerlinNoise(Time.time, 0.0f);
            shakeCamera.transform.rotation = (new Quaternion(originalRotation.x + Random.Range(-screenShake, screenShake) * perlinFear * maxDeviation,
                                                    originalRotation.y + Random.Range(-screenShake, screenShake) * perlinFear * maxDeviation,
                                                    originalRotation.z + Random.Range(-screenShake, screenShake) * perlinFear * maxDeviation,
                                                    originalRotation.w + Random.Range(-screenShake, screenShake) * perlinFear * maxDeviation));
        }
    }

	void Update ()
    {
        if (screenShakeAmt > 0.0f)
        {
            // Linear decay: with screenShakeReduceAmt 0.5, a full amount of 1 takes about 2
            // seconds to reach zero.
            screenShakeAmt -= screenShakeReduceAmt * Time.deltaTime;
        }

        PerformShake();
    }
}
