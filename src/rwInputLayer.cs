/*
 * Holds one rwPlayerActions set per accepted Rewired player. rwInputController attaches and
 * removes layers, and NotifyAttached and NotifyRemoved toggle canRecieve. Update calls
 * ProcessInput, which does nothing while input is suspended or a loading screen is up and
 * otherwise accumulates activeTime. Without bAcceptKeyboard, only players with a joystick are
 * added.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class rwInputLayer : MonoBehaviour
{
	public bool startActive;
	public bool canRecieve;
	/// <summary>
	/// Seconds spent receiving input; reset to zero on activation, deactivation, suspension and
	/// clearing.
	/// </summary>
	protected float activeTime;
	public bool bAcceptKeyboard;

	public List<rwPlayerActions> actions = new List<rwPlayerActions>();

	// Default Functions
	protected virtual void OnStart()
	{
		if(startActive)
		{
			ActivateAndAttach();
		}
	}
	protected virtual void OnUpdate()
	{
		ProcessInput();
	}
	/// <summary>
	/// Detaching on destroy keeps the controller from holding a destroyed layer.
	/// </summary>
	void OnDestroy()
	{
		rwInputController.Instance.RemoveLayer(this);
	}

	// Internal Functions
	private bool IsValidDevice(Player device)
	{
		bool bReturnValue = false;

		if (bAcceptKeyboard)
		{
			bReturnValue = true;
		}
		else
		{
			// Without keyboard support, a player needs at least one joystick.
			bReturnValue = device.controllers.joystickCount > 0;
		}

		return bReturnValue;
	}

	private void AddPlayer(Player device)
	{
		if(!IsValidDevice(device))
		{
			return;
		}

		actions.Add(rwPlayerActions.CreateFromPlayer(device));
	}

	private void AddDevice(rwInputDevice device)
	{
		if ((!bAcceptKeyboard && !device.IsGamepad()) || !IsValidDevice(device.GetDevice()))
		{
			return;
		}

		actions.Add(rwPlayerActions.CreateFromPlayer(device.GetDevice()));
	}

	void Update()
	{
		OnUpdate();
	}

	/// <summary>
	/// Linear search returning the first set with a matching ID, or null.
	/// </summary>
	public rwPlayerActions GetActionsByID(int id)
	{
		for (int i = 0; i < actions.Count; i++)
		{
			if(actions[i].ID == id)
			{
				return actions[i];
			}
		}

		return null;
	}

	public void ActivateAndAttach()
	{
		rwInputController.Instance.AttachLayer(this);
		// canRecieve is left to NotifyAttached.
		activeTime = 0.0f;
	}

	public void DeactivateAndDetach()
	{
		rwInputController.Instance.RemoveLayer(this);
		canRecieve = false;
		activeTime = 0.0f;
	}

	public void ClearLayer()
	{
		actions.Clear();
		canRecieve = false;
		activeTime = 0.0f;
	}

	public bool SuspendInput()
	{
		if(canRecieve)
		{
			canRecieve = false;
			activeTime = 0.0f;
			return true;
		}
		return false;
	}

	public bool ResumeInput()
	{
		if(!canRecieve)
		{
			canRecieve = true;
			return true;
		}
		return false;
	}

	public virtual void InitLayer(List<rwInputDevice> currentInputs)
	{
		// The list is rebuilt from scratch, and receiving is switched on even if no device
		// qualified.
		actions.Clear();

		for (int i = 0; i < currentInputs.Count; i++)
		{
			if (currentInputs[i].HasDevice())
			{
				if(currentInputs[i].IsGamepad() || bAcceptKeyboard)
				{
					AddDevice(currentInputs[i]);
				}
			}
		}

		canRecieve = true;
	}

	public virtual bool DeviceAdded(Player additionalDevice, int index)
	{
		if (!IsValidDevice(additionalDevice))
		{
			Debug.LogErrorFormat("Device prohibited: {0}", additionalDevice.descriptiveName);
			return false;
		}
		
		// An exception while adding is logged and reported as false instead of propagating.
		try
		{
			AddPlayer(additionalDevice);
			return true;
		}
		catch
		{
			Debug.LogError("Failed to add device");
		}

		return false;
	}

	public virtual bool DeviceRemoved(Player device, int index)
	{
		if(!IsValidDevice(device))
		{
			return false;
		}

		try
		{
			// Matches by device reference; index is only cross-checked, so with the device at 2
			// and index 1 the mismatch is logged and entry 2 is still removed.
			int correctIndex = -1;

			for (int i = 0; i < actions.Count; i++)
			{
				if (actions[i].Device == device)
				{
					correctIndex = i;
					if(correctIndex != index)
					{
						Debug.LogErrorFormat("INCORRECT INDEX UPON REMOVAL: {0}", index);
					}
					break;
				}
			}

			// -1 means the device was not found, giving false.
			if(correctIndex >= 0 && correctIndex < actions.Count)
			{
				actions.RemoveAt(correctIndex);
				return true;
			}
		}
		catch
		{
			Debug.LogErrorFormat("Failed to remove action #{0}", index);
		}

		return false;
	}

	public virtual void NotifyAttached()
	{
		canRecieve = true;
	}

	public virtual void NotifyRemoved()
	{
		canRecieve = false;
	}

	public bool CanReceive()
	{
		return canRecieve && !rwLoadingScreen.IsLoading;
	}

	public virtual void ProcessInput()
	{
		if(!CanReceive())
		{
			return;
		}

		activeTime += Time.deltaTime;
	}
}
