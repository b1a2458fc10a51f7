/*
 * Plays the end of a victory-ball match. Scoring is disabled and time runs in slow motion for
 * slowMotionEndDuration real seconds; then the field's end-of-match sequence starts. The state
 * waits gameOverTimeout before clearing player and AI data and loading mode select. After slow
 * motion, the Ref rotation comes from the field's end-of-match spot, and so does the position when
 * the field asks for it.
 */
using UnityEngine;

public class rwVictoryBallGameOverState : rwGameState
{
	public float gameOverTimeout;
	private float stateDuration;

	public GameObject gameOverUIPrefab = null;
	private GameObject gameOverUI = null;

	public float slowMotionEndDuration = 4.0f;

	public float gameOverSlowMotionTimeScale = 0.65f;
	
	void Update() 
	{ 		
		UpdateGameState();
	}

	protected override bool StateBegin()
	{
		parentMode.ScoreKeeper.DisableScoring();
		
		if (slowMotionEndDuration > 0)
		{
			Time.timeScale = gameOverSlowMotionTimeScale;
			// Counted in unscaled time, so 4 seconds at a 0.65 scale still last 4 real seconds.
			slowMotionEndDuration -= Time.unscaledDeltaTime;
			return false;
		}
		Time.timeScale = 1f;

		stateDuration = 0f;
		BeginEndOfMatch ();

		return base.StateBegin ();
	}

	protected override bool StateActive()
	{
		stateDuration += Time.deltaTime;
		return (stateDuration > gameOverTimeout);
	}

	protected override bool StateEnd()
	{
		rwPersistantPlayerManager.Instance.ClearPersistantPlayerGameData ();
		rwPersistantPlayerManager.Instance.ClearPersistantAIList();

		rwLoadingScreen.LoadScene (rwLoadScene.MODE_SELECT);

		return true;
	}

	private void BeginEndOfMatch() {
		parentMode.gameField.BeginEndOfMatch ();
	}

	public override bool ActivateState(rwGameMode mode) {
		parentMode = mode;
		Debug.Log ("Attempting to activate gameover state");
		bool toReturn = base.ActivateState(mode);
		return toReturn;
	}

	public void SkipEnd() {
		// The check in StateActive is a strict comparison, so the state ends on the next frame
		// that adds time.
		stateDuration = gameOverTimeout;
	}

	public override bool WantsRefPositionOverride() {
		return parentMode.gameField.GetRefEOFPositionOverride();
	}

	public override Vector3 RefPositionOverride (Vector3 current, float hoverHeight) {
		return parentMode.gameField.GetRefEOMPosition();
	}

	public override bool WantsRefRotationOverride() {
		return slowMotionEndDuration <= 0f;
	}

	public override Quaternion RefRotationOverride (Quaternion current)
	{
		return parentMode.gameField.GetRefEOMRotation();
	}

	public override bool ShouldUseSmallSpeechBubble ()
	{
		return true;
	}
}
