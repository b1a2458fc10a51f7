/*
 * Cycles an Image through the game-mode control sprites that the game manager supplies, and plays
 * a short scale-and-tilt bounce each time the sprite changes. Start builds or stretches both
 * offset curves so they span transitionTime, loads the starting sprite and records the rest
 * rotation and scale. Update waits out startDelay with the image hidden, then advances currentTime
 * and, when looping, steps to the next sprite every transitionTime seconds. UpdateBounce adds the
 * curves' values at currentTime to the recorded rest pose.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class rwGameModeControlsImage : MonoBehaviour {

	public int startControlsIndex = 0;
	public bool shouldLoop = false;
	public float transitionTime = 2.0f;
	public float startDelay = 0.0f;
	/// <summary>
	/// Seconds since the last sprite switch, or since Start while waiting out startDelay; both
	/// curves are sampled at this time.
	/// </summary>
	private float currentTime = 0.0f;
	private int controlsIndex = 0;
	private Image imgComp;

	[Tooltip("When the image chagnes this curve takes effect")]
	public AnimationCurve rotationOffsetCurve;
	private Vector3 originalRotEuler;

	[Tooltip("When the image chagnes this curve takes effect")]
	public AnimationCurve sizeOffsetCurve;
	private Vector3 originalScale;

	// Use this for initialization
	void Start () {

		controlsIndex = startControlsIndex;

		// A curve with zero or one key is replaced by a built-in default whose last key sits at
		// transitionTime, so the bounce returns to zero by the next switch; an authored curve is
		// stretched to the same length instead.
		if(rotationOffsetCurve.keys.Length <= 1)
		{
			rotationOffsetCurve = new AnimationCurve();
			rotationOffsetCurve.AddKey(0,0);
			rotationOffsetCurve.AddKey(0.25f,1);
			rotationOffsetCurve.AddKey(0.4f,-1.5f);
			rotationOffsetCurve.AddKey(0.7f,0);
			rotationOffsetCurve.AddKey(0.9f,0);
			rotationOffsetCurve.AddKey(transitionTime,0);
		}
		else
		{
			rotationOffsetCurve = pcUtils.ResizeCurveToLength(rotationOffsetCurve, transitionTime);
		}

		if(sizeOffsetCurve.keys.Length <= 1)
		{
			sizeOffsetCurve = new AnimationCurve();
			sizeOffsetCurve.AddKey(0,0);
			sizeOffsetCurve.AddKey(0.15f,-0.3f);
			sizeOffsetCurve.AddKey(0.4f,0.08f);
			sizeOffsetCurve.AddKey(0.6f,0);
			sizeOffsetCurve.AddKey(0.7f,0);
			sizeOffsetCurve.AddKey(transitionTime,0);
		}
		else
		{
			sizeOffsetCurve = pcUtils.ResizeCurveToLength(sizeOffsetCurve, transitionTime);
		}

		imgComp = GetComponent<Image>();
		var newSprite = rwPersistanceManager.Instance.GetGameManager().GetGameModeControlsSprite(controlsIndex);
		if(newSprite)
		{
			imgComp.sprite = newSprite;
		}

		// The rest pose is captured once; every bounce offsets from it, so it must be read before
		// the transform is first changed.
		originalRotEuler = imgComp.transform.localRotation.eulerAngles;
		originalScale = imgComp.transform.localScale;

		if(startDelay > 0)
		{
			imgComp.enabled = false;
		}
	}

	// Update is called once per frame
	void Update () {
		currentTime += Time.deltaTime;

		// While the image is hidden, the timer counts the delay; once the delay elapses, the timer
		// restarts at zero so the first bounce plays from the start of the curves.
		if(!imgComp.enabled)
		{
			if(currentTime >= startDelay)
			{
				imgComp.enabled = true;
				currentTime = 0;
			}

			return;
		}

		// Without shouldLoop the index never advances, so the bounce plays once and then holds the
		// curves' values past their last key.
		if(currentTime >= transitionTime && shouldLoop)
		{
			float overdueTime = currentTime - transitionTime;
			controlsIndex++;
			OnSwitchSprite(overdueTime);
			currentTime = 0;
		}

		UpdateBounce();
	}

	protected void UpdateBounce()
	{
		Vector3 localScale = originalScale;
		// The size value is added equally to every axis; with the default curve at time 0.15 the
		// value is -0.3, so a rest scale of 1 becomes 0.7.
		localScale += Vector3.one*sizeOffsetCurve.Evaluate(currentTime);
		imgComp.transform.localScale = localScale;

		Vector3 rotEuler = originalRotEuler;
		// The rotation value is added as degrees around z only.
		rotEuler.z += rotationOffsetCurve.Evaluate(currentTime);
		Quaternion rot = Quaternion.identity;
		rot.eulerAngles = rotEuler;
		imgComp.transform.localRotation = rot;
	}

	public void OnSwitchSprite(float overdueTime)
	{
		// Wraps back to index 0 once the index reaches the sprite count held by the game manager.
		if(controlsIndex >= rwPersistanceManager.Instance.GetGameManager().GetGameModeControlSpritesCount())
		{
			controlsIndex = 0;
		}

		var newSprite = rwPersistanceManager.Instance.GetGameManager().GetGameModeControlsSprite(controlsIndex);
		if(newSprite)
		{
			imgComp.sprite = newSprite;
		}

		currentTime = 0f;
		UpdateBounce();
	}

	/// <summary>
	/// Returns to startControlsIndex, shows that sprite and, whenever startDelay is zero or more,
	/// hides the image so that Update runs the delay wait again.
	/// </summary>
	public void Reset()
	{
		controlsIndex = startControlsIndex;
		OnSwitchSprite(0);

		if(startDelay >= 0)
		{
			imgComp.enabled = false;
		}

		currentTime = 0;
	}
}
