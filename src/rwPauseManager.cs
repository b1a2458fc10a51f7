/*
 * Toggles pause on Escape by suspending every rwBase in the scene and swapping the pause menu's
 * input layer in or out, while the game cameras are handled separately. Pausing finishes at once.
 * Resuming first releases the cameras, then Update waits until the first camera looks at the field
 * before resuming everything else, and IsTransitioning is true in the meantime.
 */
using UnityEngine;

public class rwPauseManager : MonoBehaviour
{
	private bool isComplete = true;

	private bool isPaused;

	private static rwPauseManager instance;

	public rwUIInputLayer pauseInputLayer;

	private rwGameCamera[] pauseCameras;

	public static bool IsTransitioning => instance ? (!instance.isComplete) : false;

	public static bool IsPaused => instance ? instance.isPaused : false;

	private void Start()
	{
		instance = this;
		pauseCameras = Object.FindObjectsOfType<rwGameCamera>();
	}

	private void Update()
	{
		if (!isComplete && !isPaused && pauseCameras[0].IsLookingAtFeild())
		{
			CompletePause(isPaused);
		}
		// Escape is ignored while a resume is still waiting, so a new pause cannot start halfway
		// through one.
		if (Input.GetKeyDown(KeyCode.Escape) && isComplete)
		{
			Pause(!isPaused);
		}
	}

	private void OnDestroy()
	{
		// leaving the scene while paused resumes what outlives it (rwGlobal)
		if (isPaused)
		{
			CompletePause(false);
		}
		if (instance == this)
		{
			instance = null;
		}
	}

	public static void Pause(bool bPaused, rwPlayerActions instigator = null)
	{
		if (instance)
		{
			instance.DoPause(bPaused, instigator);
		}
		else
		{
			Debug.LogError("Attempting to pause without a pause manager");
		}
		// The cursor follows the requested state even when no manager exists.
		Cursor.visible = bPaused;
	}

	public void DoPause(bool bPaused, rwPlayerActions instigator = null)
	{
		pauseInputLayer.SetInstigator(instigator);
		if (isPaused != bPaused)
		{
			isComplete = false;
			foreach (rwGameCamera pauseCamera in pauseCameras)
			{
				pauseCamera.Suspend(bPaused);
			}
			if (bPaused)
			{
				rwAudioMaster.PlayClip(rwCueName.PAUSE, null);
				CompletePause(bPaused);
				isPaused = bPaused;
			}
			else
			{
				isPaused = bPaused;
			}
		}
	}

	private void CompletePause(bool bPaused)
	{
		rwBase[] allBases = Object.FindObjectsOfType<rwBase>();
		foreach (rwBase baseObject in allBases)
		{
			// Cameras are skipped here because DoPause already suspends or resumes them.
			bool shouldSuepend = true;
			foreach (rwGameCamera cam in pauseCameras)
			{
				if (baseObject == cam)
				{
					shouldSuepend = false;
					break;
				}
			}
			if (shouldSuepend)
			{
				baseObject.Suspend(bPaused);
			}
		}
		if (bPaused)
		{
			rwInputController.Instance.AttachLayer(pauseInputLayer);
		}
		else
		{
			rwInputController.Instance.RemoveLayer(pauseInputLayer);
		}
		isComplete = true;
	}
}
