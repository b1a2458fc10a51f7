/*
 * Base for one phase of a game mode, run as a per-frame state machine. Beginning, Active and
 * Ending each call their hook every Update until it returns true, then step on; Ending finishes by
 * deactivating. The default hooks finish each phase at once and leave Ref position and rotation
 * unchanged. While a state started by InterruptWith is not yet Inactive, this state's updates are
 * skipped, so it resumes where it paused.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwGameState : MonoBehaviour {
	public delegate void OnStateEnded ();

	private rwGameStateStatus status;

	public OnStateEnded stateEndedDelegate;
	public rwGameState nextState;
	public List<GameObject> objectsForStateDuration;

	protected rwGameState interruptedState;
	protected rwGameMode parentMode;
	protected bool bIsFeildPauseable;

	void Update()
	{
		UpdateGameState();
	}

	protected virtual void UpdateGameState()
	{
		if (IsBeingInterrupted ()) {
			return;
		}
		switch (status)
		{
		case rwGameStateStatus.Beginning:
			if (StateBegin())
				status = rwGameStateStatus.Active;
			break;
		case rwGameStateStatus.Active:
			if (StateActive())
				status = rwGameStateStatus.Ending;
			break;
		case rwGameStateStatus.Ending:
			if (StateEnd())
				DeactivateState();
			break;
		case rwGameStateStatus.Inactive:
			break;
		}
	}

	public rwGameStateStatus CurrentStatus {
		get { return status; }
	}

	public bool IsBeingInterrupted() {
		return interruptedState != null && interruptedState.CurrentStatus != rwGameStateStatus.Inactive;
	}

	protected virtual bool StateBegin()
	{
		return true;
	}

	/// <summary>
	/// Only an Inactive state moves to Beginning and returns true; otherwise status stays as it is
	/// and false is returned, but parentMode and the duration objects are still set.
	/// </summary>
	public virtual bool ActivateState(rwGameMode mode)
	{
		parentMode = mode;
		bool toReturn = false;
		if (status == rwGameStateStatus.Inactive)
		{
			status = rwGameStateStatus.Beginning;
			toReturn = true;
		}
		SetStateObjectsActive (true);
		return toReturn;
	}

	protected virtual bool StateEnd()
	{
		return true;
	}


	protected virtual bool StateActive()
	{
		return true;
	}

	public virtual void SkipState() {
		DeactivateState ();
	}

	protected virtual void SetStateObjectsActive(bool bValue) {
		for (int i = 0; i < objectsForStateDuration.Count; i++) {
			objectsForStateDuration[i].SetActive(bValue);
		}
	}

	/// <summary>
	/// Status becomes Inactive before the delegate runs, and an already Inactive state returns
	/// false without calling it, so the delegate fires once per activation.
	/// </summary>
	protected virtual bool DeactivateState()
	{
		bool toReturn = false;
		if (status != rwGameStateStatus.Inactive)
		{
			status = rwGameStateStatus.Inactive;
			if (stateEndedDelegate != null)
			{
				stateEndedDelegate();
			}
			SetStateObjectsActive (false);
			toReturn = true;
		}
		return toReturn;
	}

	public rwGameState GetNextState() {
		return nextState;
	}

	public bool IsFeildPauseable {
		get { return bIsFeildPauseable; }
	}

	public virtual bool IsSkippable() {
		return false;
	}

	// If we want to queue up this state for after the current state has finished
	public virtual bool InterruptWith(rwGameState tempState) {
		// Only one interruption can run at a time. The temporary state's nextState is cleared so
		// it ends without chaining, and it runs against this state's parentMode.
		if (IsBeingInterrupted ()) {
			Debug.LogErrorFormat("Cannot interrupt, state {0} is already being interrupted", name);
			return false;
		}
		//interrupted out of queue.
		tempState.nextState = null;
		this.interruptedState = tempState;

		return interruptedState.ActivateState(parentMode);	
	}

	public virtual void StartPressed() {

	}

	public virtual bool WantsRefPositionOverride()
	{
		return false;
	}
	
	public virtual Vector3 RefPositionOverride(Vector3 current, float hoverHeight)
	{
		return current;
	}

	public virtual bool WantsRefRotationOverride()
	{
		return false;
	}

	public virtual Quaternion RefRotationOverride(Quaternion current)
	{
		return current;
	}

	public virtual bool ShouldUseSmallSpeechBubble() {
		return false;
	}
}
