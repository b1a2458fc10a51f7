/*
 * Switches between scene cameras so that at most one rwCamera is tracked as active at a time.
 * Switching enables that camera's Camera and any AudioListener on the same object, and disables
 * the ones it replaces. The static currentActiveCamera is shared by every instance: ActivateCamera
 * deactivates the old holder and takes the slot, and DeactivateCamera hands the slot to nextCamera
 * or clears it. Subclasses add per-frame work through CamUpdate and may narrow IsCameraActive.
 * Capture requests go through the static captureManager and are gated by the UseCaptureCameras
 * setting.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class rwCamera : rwBase
{
	public delegate void OnCameraActivated();

	public delegate void OnCameraDeactivated();

	/// <summary>
	/// Unity's object truth test makes a destroyed camera read as absent, so this yields null
	/// rather than a dead reference.
	/// </summary>
	public static rwCamera ActiveInstance
	{
		get
		{
			if (currentActiveCamera)
			{
				return currentActiveCamera;
			}

			return null;
		}
	}

	/// <summary>
	/// With no active rwCamera this falls back to whichever Camera FindObjectOfType returns, so
	/// callers still get a camera if any exists.
	/// </summary>
	public static Camera MainCamera
	{
		get
		{
			if (currentActiveCamera)
			{
				return currentActiveCamera.selfCamera;
			}

			return Object.FindObjectOfType<Camera>();
		}
	}

	protected Camera selfCamera;
	AudioListener cameraListener;
	/// <summary>
	/// ActivateCamera clears this on the camera being replaced, so that handover does not chain on
	/// to yet another camera.
	/// </summary>
	public rwCamera nextCamera;
	protected rwGameCameraRail cameraRail;
	protected OnCameraActivated activatedCallback;
	protected OnCameraDeactivated deactivatedCallback;
	protected bool bHasDoneAwake;
	public bool startActive;

	void Awake()
	{
		OnAwake();
	}

	/// <summary>
	/// The body runs once. The flag lets ActivateCamera and subclass Start methods call it again
	/// just to make sure selfCamera is set.
	/// </summary>
	protected virtual void OnAwake()
	{
		if (bHasDoneAwake)
		{
			return;
		}

		selfCamera = GetComponent<Camera>();
		cameraListener = GetComponent<AudioListener>();
		selfCamera.enabled = startActive;

		if (cameraListener)
		{
			cameraListener.enabled = startActive;
		}

		bHasDoneAwake = true;
	}

	void Start()
	{
		// Get references
		GetReferences(false);
	}

	void StartVideoCapture()
	{
		if (captureManager && captureManager.CanCapture())
		{
			captureManager.StartCapture(this);
		}
		else
		{
			Debug.LogWarningFormat("Camera {0} can't start video capture:", this.name);

			if (!captureManager)
			{
				Debug.LogWarningFormat("\tBecause the control reference is null");
			}
			else
			{
				Debug.LogWarningFormat("\tBecause the vid controller is in an invalid state");
			}
		}
	}

	void StopVideoCapture()
	{
		if ( captureManager && IsCapturing() )
		{
			captureManager.StopCapture(this);
		}
		else
		{
			Debug.LogWarningFormat("Camera {0} can't stop video capture:", this.name);
			Debug.LogWarningFormat("\tBecause the control reference is null, or we're not actually caputring");
		}
	}

	bool IsCapturing()
	{
		if (captureManager)
		{
			return captureManager.IsCapturing(this);
		}
		else
		{
			Debug.LogWarningFormat("Camera {0} has no capture control reference, so we can't get capture state", this.name);
		}
		return false;
	}

	protected virtual void CamUpdate() { }
	// Update is called once per frame
	void Update()
	{
		CamUpdate();
	}

	/// <summary>
	/// When another camera is capturing, the first toggle only stops that one, and a further toggle
	/// is needed to start capture here.
	/// </summary>
	public void ToggleCapture()
	{

		if (rwSettingsManager.Settings.UseCaptureCameras)
		{
			if (!IsCapturing())
			{
				Debug.LogFormat("Debug command for camera caputre input: starting on {0}", this.name);

				if ( captureManager && captureManager.CapturingCamera != null && captureManager.CapturingCamera != this)
				{
					Debug.LogFormat("Stopping capture of previous camera, instead: {0}", captureManager.CapturingCamera.name);
					captureManager.StopCapture(captureManager.CapturingCamera);
				}
				else
				{
					StartVideoCapture();
				}
			}
			else
			{
				Debug.LogFormat("Debug command for camera caputre input: stopping on {0}", this.name);
				StopVideoCapture();
			}
		}
		else
		{
			Debug.LogWarning("Settings: Use of capture cameras is not enabled");
		}
	}

	public void RegisterActivationCallback(OnCameraActivated callback)
	{
		activatedCallback += callback;
	}

	public void RegisterDeactivatedCallback(OnCameraDeactivated callback)
	{
		deactivatedCallback += callback;
	}

	public virtual void ActivateCamera()
	{
		OnAwake();

		// The previous camera's nextCamera is cleared before it is deactivated, so its
		// DeactivateCamera empties the static slot instead of activating a third camera. A
		// callback registered twice runs twice, because registration adds to a multicast delegate.
		if (currentActiveCamera && currentActiveCamera != this && currentActiveCamera.IsCameraActive())
		{
			currentActiveCamera.nextCamera = null;
			currentActiveCamera.DeactivateCamera();
		}

		selfCamera.enabled = true;

		if (cameraListener)
		{
			cameraListener.enabled = true;
		}

		currentActiveCamera = this;

		if (activatedCallback != null)
		{
			activatedCallback();
		}
	}

	public virtual void DeactivateCamera()
	{
		if ( rwSettingsManager.Settings.UseCaptureCameras && IsCapturing() )
		{
			StopVideoCapture();
		}
		// The Camera is disabled before nextCamera activates, so when that camera checks this one,
		// it already reports inactive and is not deactivated a second time.
		selfCamera.enabled = false;

		if (cameraListener)
		{
			cameraListener.enabled = false;
		}

		if (nextCamera)
		{
			nextCamera.ActivateCamera();
		}
		else
		{
			currentActiveCamera = null;
		}

		// Deactivation callbacks run after any nextCamera handover, when currentActiveCamera
		// already points at the successor or is null.
		if (deactivatedCallback != null)
		{
			deactivatedCallback();
		}
	}

	public virtual bool IsCameraActive()
	{
		return selfCamera && selfCamera.enabled;
	}

	public virtual void ResetCamera()
	{
		ResetCameraRail();
	}

	// Properties
	public Camera Cam
	{
		get
		{
			if (selfCamera == null)
			{
				selfCamera = GetComponent<Camera>();
			}
			return selfCamera;
		}
	}
	public void SetRailControl(rwGameCameraRail rail)
	{
		cameraRail = rail;
	}
	public void SetRailTracking(bool bShouldTrack)
	{
		if (cameraRail)
		{
			cameraRail.SetIsTracking(bShouldTrack);
		}
	}
	public void ResetCameraRail()
	{
		if (cameraRail)
		{
			cameraRail.ResetRailToDefaults();
		}
	}

	// Statics
    static rwCamera currentActiveCamera;
    /// <summary>
    /// Shared by all cameras. While it is null, capture calls only log warnings and IsCapturing
    /// reports false.
    /// </summary>
    public static rwRockVRCameraManager captureManager;

}
