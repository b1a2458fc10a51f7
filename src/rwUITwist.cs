/*
 * Rocks a UI element back and forth around z over a fixed period, following a curve built in
 * Start. If the element has an rwUIDropText, Start also adds a twist to its backdrop with
 * dropTextParalaxTwist extra amplitude, so the shadow swings further.
 */
using UnityEngine;
using UnityEngine.UI;

public class rwUITwist : MonoBehaviour
{
    public float maxTwist = 2.0f;
    public float twistInterval = 2.0f;
    public float dropTextParalaxTwist = 0.0f;

    private float currentTime = 0;
    private RectTransform rect;
    private AnimationCurve twistCurve;

    private rwUIDropText dropText;
    
	// Use this for initialization
	void Start ()
    {
        rect = GetComponent<RectTransform>();
        twistCurve = new AnimationCurve();
        // One period goes 0, then +maxTwist at a quarter, 0 at half, -maxTwist at three quarters,
        // and back to 0.
        twistCurve.AddKey(0, 0);
        twistCurve.AddKey(0.25f, maxTwist);
        twistCurve.AddKey(0.5f, 0);
        twistCurve.AddKey(0.75f, -maxTwist);
        twistCurve.AddKey(1, 0);

        dropText = GetComponent<rwUIDropText>();
        if (dropText != null)
        {
            rwUITwist twist = dropText.GetBackdropObject().AddComponent<rwUITwist>();
            // These fields are set right after AddComponent; the new component's Start runs later,
            // so it builds its curve from these values.
            twist.maxTwist = this.maxTwist + this.dropTextParalaxTwist;
            twist.twistInterval = this.twistInterval;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        currentTime += Time.deltaTime;
        
        if (currentTime >= twistInterval)
        {
            // Subtracting keeps the leftover time: with an interval of 2 and 2.1 elapsed, playback
            // continues at 0.1.
            currentTime = currentTime - twistInterval;
        }
        Quaternion rotation = Quaternion.identity;
        Vector3 angles = rotation.eulerAngles;
        // Time is normalized to 0–1: at 0.5 s of a 2 s interval, t is 0.25 and the angle is
        // maxTwist degrees.
        angles.z = twistCurve.Evaluate(currentTime / twistInterval);
        rotation.eulerAngles = angles;

        rect.localRotation = rotation;
    }
}
