/*
 * Holds a playfield's scene setup and the profile loaded for it by name, and links game states to
 * the field's UI, corners and end-of-match presentation. LoadFeildProfile picks or spawns the game
 * mode, applies the profile's color scheme and music, finds the corner manager and then starts the
 * mode. GetName, FeildName and the team-side checks read that profile, so LoadFeildProfile must
 * run first. End-of-match queries and match-over callbacks are routed to endOfMatchManager.
 */
using UnityEngine;

[RequireComponent(typeof(rwGameModeKickoff))]
public class rwFeildObj : MonoBehaviour {
	public string fieldName;
	private rwFeildProfile profile;

	public rwIntroFlythroughManager flythroughManager;
	private rwGameMode currentGameMode;

	public GameObject gameModeDefault;

	public GameObject fieldNameUI;
	public GameObject tickerBase;

	public rwEndOfMatchManager endOfMatchManager;

	public rwTicker ticker;

	public Canvas gameCanvas;
	public Camera mainCamera;

	public bool bUseCornerTech = true;
	
	private bool hasCalledLoadField = false;

	private rwCornerManager cornerManager;

	public delegate void EndOfMatchCallbackFunc();

	protected EndOfMatchCallbackFunc onMatchEndedEvent;

	/// <summary>
	/// Runs at most once per object, and only outside menus, while no loading screen is up and no
	/// game mode is set; later calls do nothing.
	/// </summary>
	public void LoadFeildProfile () {
		if (!rwLoadingScreen.IsLoading && !currentGameMode
		    && !rwPersistantGameManager.Instance.IsInMenus() && !hasCalledLoadField) {
			hasCalledLoadField = true;
			rwGameMode mode = null;
            if (mode != null)
            {
                Debug.LogWarningFormat("rwFeildObj: DEBUG ONLY: Using present game mode {0}", mode.name);
                currentGameMode = mode;
			} else if (rwPersistantGameManager.Instance.HasValidGameMode()) {
				Debug.LogFormat("rwFeildObj: Attempting to load game mode from persistence");
				currentGameMode = rwPersistantGameManager.Instance.SpawnGameMode();
			} else {
				Debug.LogFormat("rwFeildObj: Spawning default game mode");
				currentGameMode = Instantiate(gameModeDefault).GetComponent<rwGameMode>();
			}
			// The profile is looked up by the inspector-set fieldName before StartGameMode runs,
			// so its color scheme and music are applied before the mode starts.
			profile = rwStaticLoading.GetFeildProfile(fieldName);

			rwPersistantGameManager.Instance.SetColorScheme(profile.colorScheme);

			rwMusicManager.Instance.SetContext(rwMusicContext.IN_GAME);
			// Each listed track is queued in list order; an empty list queues nothing.
			if (profile.musicNames.Count > 0) {
				for(int i = 0; i < profile.musicNames.Count; i++) {
					rwMusicManager.Instance.QueueMusic(rwStaticLoading.GetLoadedMusic(profile.musicNames[i]));
				}
			}
			cornerManager = FindObjectOfType<rwCornerManager>();
			// Corners are only ever disabled here; when no corner manager is found,
			// GetRandomPointOnFeild falls back to the field's own position.
			if (!bUseCornerTech && cornerManager) {
				cornerManager.DisableCorners();
			}
			currentGameMode.StartGameMode();
		}
	}

	/// <summary>
	/// Shows the name banner with the profile's field name and hides the ticker;
	/// DeactivateFieldName reverses both.
	/// </summary>
	public void ActivateFieldName() {
		if (fieldNameUI) {
			fieldNameUI.SetActive(true);
			rwUIDropText text = fieldNameUI.GetComponent<rwUIDropText>();
			if(text != null) {
				text.SetTextActive(true);
				text.ChangeText(GetName());
			}
		}
		else {
			Debug.LogWarningFormat("Feild {0} has no UI name to activate!", GetName());
		}

		if (tickerBase) {
			tickerBase.SetActive(false);
		}
	}

    public string FeildName
    {
        get { return profile.feild_name; }
    }

	/// <summary>
	/// True when this team's goal has the smallest x among all team slots, ties included. With goal
	/// x values -10 and 10, team 0 is left and team 1 is not; an index at or past max_teams gives
	/// false.
	/// </summary>
	public bool IsLeftTeam(int teamIndex) {
		bool toReturn = false;
		if (teamIndex >= profile.max_teams) {
			return toReturn;
		}
		toReturn = true;
		for (int i = 0; i < profile.team_slots.Count; i++) {
			if(profile.team_slots[teamIndex].goalLocation.x > profile.team_slots[i].goalLocation.x) {
				toReturn = false;
			}
		}
		return toReturn;
	}

	/// <summary>
	/// Mirror of IsLeftTeam that picks the largest goal x, so teams whose goals share one x are
	/// both left and right.
	/// </summary>
	public bool IsRightTeam(int teamIndex) {
		bool toReturn = false;
		if (teamIndex >= profile.max_teams) {
			return toReturn;
		}
		toReturn = true;
		for (int i = 0; i < profile.team_slots.Count; i++) {
			if(profile.team_slots[teamIndex].goalLocation.x < profile.team_slots[i].goalLocation.x) {
				toReturn = false;
			}
		}
		return toReturn;
	}
		
	/// <summary>
	/// cornerManager is set only by LoadFeildProfile, so before that call this returns the field's
	/// position.
	/// </summary>
	public Vector3 GetRandomPointOnFeild() {
		Vector3 toReturn = transform.position;
		if (cornerManager) {
			toReturn = cornerManager.GetRandomPointBetweenCorners();
		}
		return toReturn;
	}
	
	public void DeactivateFieldName() {
		if (fieldNameUI) {
			fieldNameUI.SetActive(false);
			rwUIDropText text = fieldNameUI.GetComponent<rwUIDropText>();
			if(text != null) {
				text.SetTextActive(false);
			}
		}
		else {
			Debug.LogWarningFormat("Feild {0} has no UI name to deactivate!", GetName());
		}

		if (tickerBase) {
			tickerBase.SetActive(true);
		}
	}

	public string GetName() {
		return profile.feild_name;
	}

	public rwIntroFlythroughManager GetFlythroughManager() {
		return flythroughManager;
	}

	public rwTicker Ticker {
		get { return ticker; }
	}

	/// <summary>
	/// Registered callbacks run before endOfMatchManager starts its own sequence.
	/// </summary>
	public void BeginEndOfMatch() {
		if (onMatchEndedEvent != null) {
			onMatchEndedEvent();
		}
		endOfMatchManager.BeginEndOfMatch();
	}

	public Vector3 GetRefEOMPosition() {
		return endOfMatchManager.refGameOverSpot.position;
	}

	public bool GetRefEOFPositionOverride() {
		return endOfMatchManager.ShouldRepositionRef();
	}

	public Quaternion GetRefEOMRotation() {
		return endOfMatchManager.refGameOverSpot.rotation;
	}

	/// <summary>
	/// Callbacks are combined with +=, so adding the same function twice makes it run twice.
	/// </summary>
	public void AddOnMatchOverCallback(EndOfMatchCallbackFunc func) {
		onMatchEndedEvent += func;
	}
}
