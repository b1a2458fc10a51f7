/*
 * Turns the in-game camera toward a scoreboard while the game is suspended, and back to its field
 * view on resume. Suspend moves a small state machine through PAUSING, PAUSED, UNPAUSING and
 * IN_GAME. CamUpdate advances the timed transition and turns the resulting blend value into a
 * rotation between originalDirection and the scoreboard direction. Instance exposes the most
 * recently awakened camera.
 */
using UnityEngine;

public class rwGameCamera : rwCamera 
{
	public float pauseTransitionMaxTime = 1.0F;
	public float scoreboardLookatLerp;
	float lastScoreboardLookatLerp;
	public GameObject scoreBoard;

	Vector3 scoreboardDirection;
	Vector3 originalDirection;

	public AnimationCurve pauseLookAtScoreboardCurve;
	public AnimationCurve unpauseLookAtFieldCurve;
	private static rwGameCamera instance;
	float pauseTransitionTime;
	Vector3 currentForward;
	protected rwScreenShake screenShake;
	protected rwGameCameraState cameraState;
	float restingFOV;

	[Tooltip("The margin in screen space (0-0.5)")]
	[Range(0.0F, 0.5F)]
	public float cameraActionMargins = 0.1F;

	void Awake()
	{
		// Even when it is disabled in menus, the object still registers as instance and
		// initialises its camera fields.
		if (rwPersistantGameManager.Instance.IsInMenus())
		{
			this.gameObject.SetActive(false);
		}

		instance = this;
		OnAwake();
	}

	void Start()
	{
		OnAwake();

		if (scoreBoard)
		{
			scoreboardDirection = (scoreBoard.transform.position - transform.position).normalized;
		}
		else
		{
			Debug.LogError("No scoreboard assigned to camera");
		}

		screenShake = GetComponent<rwScreenShake>();
		originalDirection = transform.forward;
		restingFOV = selfCamera.fieldOfView;
	}

	protected override void CamUpdate()
	{
		base.CamUpdate();

		// Time is clamped to pauseTransitionMaxTime, so the curve is sampled from 0 to 1: with a 1
		// second maximum, 0.25 seconds in samples at 0.25. At the end the blend is forced to
		// exactly 1, or 0 when unpausing, so the IsLooking checks can compare exactly.
		if (cameraState == rwGameCameraState.PAUSING && pauseTransitionTime <= pauseTransitionMaxTime)
		{
			pauseTransitionTime = Mathf.Min(pauseTransitionMaxTime, pauseTransitionTime + Time.deltaTime);
			scoreboardLookatLerp = pauseLookAtScoreboardCurve.Evaluate(pauseTransitionTime / pauseTransitionMaxTime);

			if (pauseTransitionTime >= pauseTransitionMaxTime)
			{
				scoreboardLookatLerp = 1.0F;
				SetCameraState(rwGameCameraState.PAUSED);
			}
		}
		else if (cameraState == rwGameCameraState.UNPAUSING && pauseTransitionTime <= pauseTransitionMaxTime)
		{
			pauseTransitionTime = Mathf.Min(pauseTransitionMaxTime, pauseTransitionTime + Time.deltaTime);
			scoreboardLookatLerp = unpauseLookAtFieldCurve.Evaluate(pauseTransitionTime / pauseTransitionMaxTime);

			if (pauseTransitionTime >= pauseTransitionMaxTime)
			{
				scoreboardLookatLerp = 0.0F;
				SetCameraState(rwGameCameraState.IN_GAME);
			}
		}

		// The scoreboard direction is recomputed because the camera may have moved. SlerpUnclamped
		// lets curve values outside 0 to 1 overshoot past either end. scoreBoard must be assigned
		// by the time the blend changes.
		if (scoreboardLookatLerp != lastScoreboardLookatLerp)
		{
			scoreboardDirection = (scoreBoard.transform.position - transform.position).normalized;
			Vector3 targetForward = Vector3.SlerpUnclamped(originalDirection, scoreboardDirection, scoreboardLookatLerp);

			if (targetForward != currentForward)
			{
				Quaternion lookAt = gameObject.transform.rotation;
				currentForward = targetForward;
				lookAt.SetLookRotation(targetForward);
				gameObject.transform.rotation = lookAt;
			}

			lastScoreboardLookatLerp = scoreboardLookatLerp;
		}
	}

	protected virtual void SetCameraState(rwGameCameraState state)
	{
		if (state != cameraState)
		{
			pauseTransitionTime = 0;
			cameraState = state;

			// Only a pause begun while fully facing the field captures the current forward as the
			// return direction. A pause that interrupts an unpause keeps the earlier direction.
			if (cameraState == rwGameCameraState.PAUSING && IsLookingAtFeild())
			{
				originalDirection = selfCamera.transform.forward;
			}
		}
	}

	// Properties
	public static rwGameCamera Instance

	{
		get { return instance; }
	}



	// Public overrides and functions
	public override void Suspend(bool bSuspend)
	{
		if (bSuspend == IsSuspended)
		{
			return;
		}

		// Resuming from PAUSED or PAUSING starts the return turn, and suspending from IN_GAME or
		// UNPAUSING starts the turn to the scoreboard, both before base Suspend runs.
		if (!bSuspend && (cameraState == rwGameCameraState.PAUSED || cameraState == rwGameCameraState.PAUSING))
		{
			SetCameraState(rwGameCameraState.UNPAUSING);
		}
		else if (bSuspend && (cameraState == rwGameCameraState.IN_GAME || cameraState == rwGameCameraState.UNPAUSING))
		{
			SetCameraState(rwGameCameraState.PAUSING);
		}

		base.Suspend(bSuspend);
	}
	public bool IsLookingAtScoreboard()
	{
		return scoreboardLookatLerp == 1.0F;
	}
	public bool IsLookingAtFeild()
	{
		return scoreboardLookatLerp == 0.0F;
	}
	/// <summary>
	/// Reports inactive in any pause state, so ActivateCamera on another rwCamera will not
	/// deactivate this one then.
	/// </summary>
	public override bool IsCameraActive()
	{
		return base.IsCameraActive() && cameraState == rwGameCameraState.IN_GAME;
	}
	/// <summary>
	/// Restores the field of view from Start and the facing captured at Start or at the last pause,
	/// then gives screenShake the new base rotation.
	/// </summary>
	public override void ResetCamera()
	{
		ResetCameraRail();

		selfCamera.fieldOfView = restingFOV;
		Quaternion lookAt = gameObject.transform.rotation;
		lookAt.SetLookRotation(originalDirection);
		gameObject.transform.rotation = lookAt;

		if (screenShake != null)
		{
			screenShake.UpdateOriginalRotation(gameObject.transform.rotation);
		}
	}
}
