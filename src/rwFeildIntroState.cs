/*
 * Plays the field's intro before a match. It locks all player input, starts the field's intro
 * flythrough and shows the field name, and stays active until the flythrough completes. It then
 * hides the name and lifts the input lock; skipping jumps the flythrough to its end and runs the
 * same cleanup.
 */
using UnityEngine;
using Rewired;

public class rwFeildIntroState : rwGameState {
	public rwFeildObj feild;

	// Use this for initialization
	void Start () {
		feild = FindObjectOfType<rwFeildObj>();
	}
		
	// Update is called once per frame
	void Update () {
		UpdateGameState();
	}

	protected override bool StateBegin() {
		rwPersistantPlayerManager.Instance.SetPlayerInputRestrictions(rwInputRestrictions.ALL);
		
		if (feild) {
			if (feild.GetFlythroughManager()) {
				feild.GetFlythroughManager().BeginIntroFlythrough();
			}
			feild.ActivateFieldName();
		}

		return true;
	}

	protected override bool StateActive() {
		bool toReturn = true;

		// Without a field or a flythrough manager, toReturn stays true, so the state leaves Active
		// on its first frame.
		if (feild && feild.GetFlythroughManager()) {
			toReturn = feild.GetFlythroughManager().IsComplete();
		}

		// Re-applied every frame while the flythrough runs, so a lock lifted elsewhere during the
		// intro is restored on the next frame.
		if (!toReturn) {
			rwPersistantPlayerManager.Instance.SetPlayerInputRestrictions(rwInputRestrictions.ALL);
		}
		return toReturn;
	}

	protected override bool StateEnd() {
		if (feild) {
			feild.DeactivateFieldName();
		}

		rwPersistantPlayerManager.Instance.SetPlayerInputRestrictions(rwInputRestrictions.NONE);
		return true;
	}
	
	public override void SkipState() {
		if (feild && feild.GetFlythroughManager()) {
			feild.GetFlythroughManager().Skip();
		}
		StateEnd();
		base.SkipState();

		rwPersistantPlayerManager.Instance.SetPlayerInputRestrictions(rwInputRestrictions.NONE);
	}

	public override void StartPressed () {
	}
	
	public override bool IsSkippable() {
		return true;
	}
}
