/*
 * Keeps the score and match state for a round: the team list, the live balls, score history,
 * player and team profiles, and the slap card being played. Profiles load once in Awake, and
 * references and config are fetched in Start. Team queries check the teams list and the persisted
 * player data. Ball spawns go through the spawn controller and return to AddBall. Score cards mark
 * the newest history entry as shown, which drives IsLastScoreEntryNew. Card-firing methods reset
 * the timer that Update advances, and SinceLastSlapCard exposes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(rwGameInputLayer))]
public class rwScoreKeep : rwBase
{    
	public GameObject playerPersistancePrefab;
	public GameObject teamManagerPrefab;
	public GameObject ScoreCardPrefab;
	public GameObject slapCardPickupPrefab;
	public float postScoreWait = 1f;
	public float cardLaunchForce = 20f; 
	/// <summary>
	/// Entries are appended in order, and GetPlayerScoreSummary relies on rounds never decreasing
	/// along this list.
	/// </summary>
	public List<rwScoreHistoryEntry> scoreHistory = new List<rwScoreHistoryEntry>();
	/// <summary>
	/// Index of the history entry last shown on a score card; -1 means none has been shown yet.
	/// </summary>
	private int lastScoreHistoryIndex = -1;
	public List<GameObject> ballTypes = new List<GameObject>();
	/// <summary>
	/// Runs parallel to ballTypes, one entry per prefab at the same index, as built by
	/// SetBallTypes.
	/// </summary>
	public List<rwBallTypeSpawnInfo> ballSpawnInfo = new List<rwBallTypeSpawnInfo>();
	/// <summary>
	/// Set by LoadProfiles so the static profile lists are fetched only once.
	/// </summary>
	private bool bHasLoadedAllProfiles;
	public List<rwPlayerProfile> allPlayerProfiles = new List<rwPlayerProfile>();
	public List<rwTeam> teams;
	public List<rwBall> balls;
	public List<rwTeamProfile> allTeamProfiles;
	public rwSpawnController spawnController;
	public GameObject playerObj;
	public GameObject playerAIObj;
	public rwSlapDeck deck;
	public int scoreValue = 1;
	public int roundStartBallSpawnCount;
	public int roundStartNegaBallSpawnCount;
	public rwSlapCard playingCard;
	public int inactiveCardSpawnLimitSeconds = 30;

	/// <summary>
	/// Set by StartRound or SetIsPlaying; cleared on reference setup. CanPlaySlapCard only allows a
	/// card while this is true.
	/// </summary>
	protected bool isPlaying;
	/// <summary>
	/// When set, GetRuleAdjustedPhraseType swaps "good" and "bad".
	/// </summary>
	protected bool shouldFlipRuleYelling;
	protected rwGameInputLayer inputLayer;
	/// <summary>
	/// Seconds since a card was last fired; Update adds game-time deltas and the fire methods set
	/// it back to 0.
	/// </summary>
	protected float sinceLastCard;

	// Use this for initialization
	void Awake () 
	{
		// Done in Awake so the profile lists exist before other objects' Start methods query team
		// ids.
		this.LoadProfiles();
	}
	
	void Start()
	{
		GetReferences();
	}

	protected override bool GetReferences(bool bForce = false)
	{

		// Setup below runs only when the base setup succeeds, so a failed base leaves inputLayer
		// unset.
		bool bResult = base.GetReferences(bForce);

		if (bResult)
		{
			inputLayer = GetComponent<rwGameInputLayer>();
			AddContainedObject(this);
			isPlaying = false;

			// Registers the config key with the inspector value as its default, then takes back
			// whatever value the config holds.
			inactiveCardSpawnLimitSeconds = (int)rwGlobalConfig.Instance.RegisterAndReceiveConfig<int>("inactive_card_spawn_seconds", inactiveCardSpawnLimitSeconds);
		}

		return bResult;
	}

	protected override void OnDestroyCleanup()
	{
		// Pairs ballSpawnInfo[i] with ballTypes[i], so the key matches only while both lists keep
		// the order SetBallTypes gave them.
		for (int i = 0; i < ballSpawnInfo.Count; ++i)
		{
			board.RemCallback(string.Format("score_keep_spawn_count_{0}", ballTypes[i].name), ballSpawnInfo[i].spawnCount, ballSpawnInfo[i].ChangeSpawnCount);
		}
		base.OnDestroyCleanup();
	}

	void BlowUpOtherTeams(int teamNotToBlowUp)
	{
		List<rwTeam> teams = GetTeamList();
		for (int i = 0; i < teams.Count; ++i)
		{
			if (teams[i].TeamId != teamNotToBlowUp)
			{
				// Walks the roster backwards, which stays correct if a death call removes that
				// player from the roster.
				for (int j = teams[i].roster.Count - 1; j >= 0; --j)
				{
					teams[i].roster[j].StartDieHorribly();
				}
			}
		}
	}

	void Update()
	{
		// Uses game time rather than frame time, so the card timer follows whatever scaling
		// rwGameTime applies.
		sinceLastCard += rwGameTime.DeltaTime;
	}

    public float SinceLastSlapCard
    {
		get { return sinceLastCard; }
    }

	public void SpawnCards(float overDueTime)
	{
		var playerManager = rwPersistanceManager.Instance.GetPlayerManager();
		if (playerManager.GetPlayerCount() > 0)
		{
			// Does nothing when no players exist. Otherwise it logs the forced-spawn event on the
			// first available player, then lets a deck rule template act on this keeper, if one is
			// registered.
			playerManager.GetFirstAvailablePlayer ().IncrementEvent (rwEventType.SCORE_KEEP_FORCE_SPAWN);

			var ruleCardTeach = rwGlobal.RuleMaster.GetRuleTemplate<rwScoreKeep, rwSlapDeck>();
			if (ruleCardTeach != null)
			{
				ruleCardTeach.Interact(this, deck);
			}
		}
	}

    public rwGameInputLayer GameInputLayer
    {
		get { return inputLayer; }
    }

    public bool IsPlaying
    {
		get { return isPlaying; }
    }

    public void BlowUpTeam(int teamIDToBlowUp)
	{
		List<rwTeam> teams = GetTeamList();
		for (int i = 0; i < teams.Count; ++i)
		{
			if (teams[i].TeamId == teamIDToBlowUp)
			{
				for (int j = teams[i].roster.Count - 1; j >= 0; --j)
				{
					teams[i].roster[j].StartDieHorribly();
				}
			}
		}
	}

	/// <summary>
	/// Matches by substring of the GameObject name, so a search for "Ball" also returns any ball
	/// whose name merely contains it.
	/// </summary>
	public List<rwBall> BallsOfType(string name)
	{
		List<rwBall> result = new List<rwBall>();
		for (int i = 0; i < balls.Count; ++i)
		{
			if (balls[i].name.Contains(name))
			{
				result.Add(balls[i]);
			}
		}
		return result;
	}

	public int BallCountOfType(string name)
	{
		int result = 0;
		for(int i = 0; i < balls.Count; ++i)
		{
			if (balls[i].name.Contains(name))
				++result;
		}
		return result;
	}

	/// <summary>
	/// Selects by contained component type rather than by name, so it is not affected by clone
	/// suffixes.
	/// </summary>
	public List<rwBall> BallsOf<T>()
	{
		List<rwBall> result = new List<rwBall>();
		for (int i = 0; i < balls.Count; ++i)
		{
			if (balls[i].HasContainedType(typeof(T)))
				result.Add(balls[i]);
		}
		return result;
	}

	public void ClearAllBalls()
	{
		// Destroys from the end, and the final Clear empties the list whether or not DestroySelf
		// also removes entries through DecBallCount.
		for (int i = balls.Count - 1; i >= 0; --i)
		{
			rwBall ball = balls[i];
			ball.DestroySelf();
		}
		balls.Clear();
	}

	public void SetPlayingCard(rwSlapCard card, Color tickerColor)
	{
		// Stored even when null, which makes CanPlaySlapCard true again while the game is playing.
		playingCard = card;
		if (card == null)
		{
			Debug.LogError("Could not play card because no card was passed to us");
		}
		// Posts "name: flavor" to the ticker only when there is a card and a ticker exists.
		if (card != null && rwGameMode.Instance.Ticker != null)
		{
			rwGameMode.Instance.Ticker.AddToTicker(card.cardName.text + ": " + card.flavorText.text, tickerColor, 1);
		}
	}

	public void WipeBallTypes()
	{
		for (int i = 0; i < ballSpawnInfo.Count; ++i)
		{
			// Unregisters each blackboard key before clearing the list, so a later SetBallTypes
			// can register the same names again.
			board.RemCallback(string.Format("score_keep_spawn_count_{0}", ballSpawnInfo[i].ballPrefab.name), ballSpawnInfo[i].spawnCount, ballSpawnInfo[i].ChangeSpawnCount);
		}
		ballSpawnInfo.Clear();
	}
	/// <summary>
	/// Appends to ballSpawnInfo and then indexes it by i, so the list must be empty first, which
	/// WipeBallTypes ensures.
	/// </summary>
	public void SetBallTypes(List<GameObject> ballPrefabs)
	{
		ballTypes = ballPrefabs;
		for (int i = 0; i < ballTypes.Count; ++i)
		{
			ballSpawnInfo.Add(new rwBallTypeSpawnInfo());
			ballSpawnInfo[i].scoreKeep = this;
			// Only the first prefab starts with a spawn count of 1; for example, with three types
			// the counts are 1, 0, 0.
			ballSpawnInfo[i].spawnCount = (i == 0) ? 1 : 0;
			ballSpawnInfo[i].ballPrefab = ballTypes[i];
			// Without a blackboard it logs and stops. Entries added so far stay in the list, but
			// they are not registered.
			if (board == null)
			{
				Debug.LogErrorFormat("{0} had no blackboard", name);
				return;
			}
			// Each type gets a blackboard int "score_keep_spawn_count_<prefab name>", and
			// ChangeSpawnCount is registered as its callback.
			board.InitValue<int>(string.Format("score_keep_spawn_count_{0}", ballTypes[i].name), ballSpawnInfo[i].spawnCount, ballSpawnInfo[i].ChangeSpawnCount);
		}
	}

	public rwBallTypeSpawnInfo GetBallSpawnInfo(GameObject ballPrefab)
	{
		for(int i = 0; i < ballSpawnInfo.Count; ++i)
		{
			// Compares prefab references, not names, and returns null when the prefab was never
			// passed to SetBallTypes.
			if (ballSpawnInfo[i].ballPrefab == ballPrefab)
				return ballSpawnInfo[i];
		}
		return null;
	}

	public bool CanPlaySlapCard()
	{
		return isPlaying && playingCard == null;
	}

	public void ResetPlayers(float invincibleTime)
	{
		for (int i = 0; i < teams.Count; ++i)
		{
			teams[i].ResetPlayers(invincibleTime);
		}

		if (rwFanBotCoordinator.Instance)
		{
			rwFanBotCoordinator.Instance.UpdateFanColors();
		}
		if (rwCamera.ActiveInstance)
		{
			rwCamera.ActiveInstance.ResetCamera();
		}
	}

	public rwScoreHistoryEntry LastScoreHistory()
	{
		// Needs at least one entry; an empty history makes the index -1 and the list access
		// throws.
		return scoreHistory[scoreHistory.Count - 1];
	}

	public void LoadProfiles()
	{
		if (!bHasLoadedAllProfiles)
		{
			allPlayerProfiles = rwStaticLoading.GetAllPlayerProfiles();	
			allTeamProfiles = rwStaticLoading.GetAllTeamProfiles();	
			bHasLoadedAllProfiles = true;
		}
	}

	public void AddScoreHistoryEntry(rwScoreHistoryEntry entry)
	{
		scoreHistory.Add(entry);
	}

	public List<rwTeam> GetTeamList()
	{
		return teams;
	}

	public int GetTeamCount()
	{
		return teams.Count;
	}

	/// <summary>
	/// Returns the first id, in profile order, that no current team uses. For example, with profile
	/// ids 0,1,2 and teams 0 and 2, it returns 1. When every id is taken, it returns -1.
	/// </summary>
	public int GetUnusedTeamID()
	{
		for(int i=0; i < allTeamProfiles.Count; ++i)
		{
			bool bIsTeamIDUsed = false;
			for (int j = 0; j < teams.Count; ++j)
			{
				if (allTeamProfiles[i].teamId == teams[j].TeamId)
				{
					bIsTeamIDUsed = true;
					break;
				}
			}
			if(!bIsTeamIDUsed) return allTeamProfiles[i].teamId;
		}
		Debug.LogError("Scorekeeper: Could not find a team id that isn't in use");
		return -1;
	}

	/// <summary>
	/// Same search as above, but it checks against a caller-supplied id list instead of the live
	/// teams.
	/// </summary>
	public int GetUnusedTeamID(List<int> currentTeamIds)
	{
		for (int i = 0; i < allTeamProfiles.Count; ++i)
		{
			bool bIsTeamIDUsed = false;
			for (int j = 0; j < currentTeamIds.Count; ++j)
			{
				if (allTeamProfiles[i].teamId == currentTeamIds[j])
				{
					bIsTeamIDUsed = true;
					break;
				}
			}
			if (!bIsTeamIDUsed) return allTeamProfiles[i].teamId;
		}
		Debug.LogError("Scorekeeper: Could not find a team id that isn't in use");
		return -1;
	}
	
	public void PlayerSpawnCallback(GameObject playerObj)
	{
		rwPlayer spawnedPlayer = playerObj.GetComponent<rwPlayer>();
		// Prefers the persisted team id, so a spawning player rejoins the team recorded in their
		// persistence data.
		rwTeam teamToJoin = GetTeamById(GetTeamIdFromPlayerId(spawnedPlayer.playerId));
		// Unity's bool check on the component treats a missing team as false; the player then
		// stays unassigned.
		if (teamToJoin)
		{
			teamToJoin.AddRosterPlayer(spawnedPlayer);
			spawnedPlayer.team = teamToJoin;
            spawnedPlayer.SetColors(teamToJoin.GetTeamColors());
		}
	}
	
	/// <summary>
	/// Finds the smallest positive id not in use. Each match bumps the candidate and sets i to -1
	/// so the scan restarts. For example, with ids 2,1,3 the candidate goes 1→2→3→4 and 4 is
	/// returned.
	/// </summary>
	public int GetFreeBallID()
	{
		int lowestID = 1;
		for (int i = 0; i < balls.Count; ++i)
		{
			if (balls[i].BallID == lowestID)
			{
				lowestID++;
				i = -1;
			}
		}
		return lowestID;
	}

	public rwTeam GetTeamById(int id)
	{
		for (int i=0; i < teams.Count; ++i)
		{
			if (teams[i].TeamId == id)
				return teams[i];
		}
		Debug.LogErrorFormat("Couldn't find team by ID#{0}", id);
		return null;
	}

	public rwTeam GetTeamByIndex(int index)
	{
		// Only the upper bound is checked.
		if(index < teams.Count)
			return teams[index];
		Debug.LogErrorFormat("Couldn't find team at index#{0}", index);
		return null;
	}

	public int GetTeamIndex(int id)
	{
		for (int i = 0; i < teams.Count; ++i)
		{
			if (teams[i].TeamId == id)
				return i;
		}
		// An unknown id also yields 0, the same as the first team.
		return 0;
	}

	public int GetTeamIndexFromPlayerId(int playerId)
	{
		for (int j = 0; j < teams.Count; ++j)
		{
			if (teams[j].HasPlayer(playerId))
				return j;
		}
		Debug.LogError("Could not find a team for playerId " + playerId);
		return -1;
	}

	public int GetTeamIdFromPlayerId(int playerId)
	{
		// Persisted data wins over roster membership. The roster search is used only when there is
		// no persistence object, and -1 means neither source knows the player.
		rwPlayerPersistance persistance = rwPersistantPlayerManager.Instance.GetPersistanceFromId(playerId);
		if (persistance)
		{
			return persistance.CurrentTeamID;
		}
		for (int j = 0; j < teams.Count; ++j)
		{
			if (teams[j].HasPlayer(playerId))
				return teams[j].TeamId;
		}
		return -1;
	}

	public string GetRuleAdjustedPhraseType(string inStr)
	{
		if(shouldFlipRuleYelling)
		{
			switch(inStr)
			{
				case "good": inStr = "bad"; break;
				case "bad": inStr = "good"; break;
				default: break;
			}
		}
		return inStr;
	}

	public string GetPlayerProfileName(int playerId)
	{
		rwPlayerPersistance persistance = rwPersistantPlayerManager.Instance.GetPersistanceFromId(playerId);
		if (persistance != null)
		{
			return persistance.ProfileName;
		}
		return "None (Error)";
	}

	public void DecBallCount(rwBall ball)
	{
		// Removing a ball that is not tracked is a no-op.
		if (balls.Contains(ball))
		{
			balls.Remove(ball);
			Debug.LogFormat("[Removed] Ball count: {0}", balls.Count);
		}
	}

	public bool HasTeamWithID(int teamId)
	{
		for (int i = 0; i < teams.Count; ++i)
		{
			if (teams[i].TeamId == teamId)
				return true;
		}
		return false;
	}

	public bool HasTeamAtIndex(int teamIdx)
	{
		// True for any index up to Count-1; with no teams it is true only for indexes of -1 or
		// below.
		return ((teams.Count-1) >= teamIdx);
	}

	public void SetShouldFlipYelling(bool tf)
	{
		shouldFlipRuleYelling = tf;
	}

	public float GetScoreCardDuration()
	{
		// Reads the lifetime configured on the prefab, not on a spawned card.
		return ScoreCardPrefab.GetComponent<rwAutoDestroyGameObject>().timeRemaining;
	}

    public rwAutoDestroyGameObject DisplayScoreCard(string displayText)
    {
        // The card is parented with worldPositionStays false, so the zeroed anchored position is
        // kept relative to the game canvas.
        GameObject text = GameObject.Instantiate(ScoreCardPrefab, Vector3.zero, Quaternion.identity);
        text.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        text.transform.SetParent(rwGameMode.Instance.GameCanvas.transform, false);
        text.GetComponentInChildren<rwUIDropText>().ChangeText(displayText);
        // Marks the newest history entry as shown; IsLastScoreEntryNew stays false until another
        // entry is added.
        lastScoreHistoryIndex = scoreHistory.Count - 1;

		return text.GetComponent<rwAutoDestroyGameObject>();
    }

	/// <summary>
	/// Unlike the score cards, this does not touch lastScoreHistoryIndex. Every color-scheme child
	/// gets the background override.
	/// </summary>
	public rwAutoDestroyGameObject DisplayWipeCard(string displayText, Color textColor, Color bgColor)
	{
		GameObject text = GameObject.Instantiate(ScoreCardPrefab, Vector3.zero, Quaternion.identity);
		text.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		text.transform.SetParent(rwGameMode.Instance.GameCanvas.transform, false);
		rwUISetToColorScheme[] colSchems = text.GetComponentsInChildren<rwUISetToColorScheme>();
		for(int i=0;i < colSchems.Length; ++i)
		{
			colSchems[i].SetOverrideColor(bgColor);
		}
        text.GetComponentInChildren<rwUIDropText>().ChangeText(displayText);
		text.GetComponentInChildren<rwUIDropText>().ChangeColor(textColor);

		return text.GetComponent<rwAutoDestroyGameObject>();
	}

	public float DisplayScoreCard(string displayText, Color displayColor)
	{
		GameObject text = GameObject.Instantiate(ScoreCardPrefab, Vector3.zero, Quaternion.identity);
		text.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;		
		text.transform.SetParent(rwGameMode.Instance.GameCanvas.transform, false);
		
		text.GetComponentInChildren<rwUIDropText>().ChangeText(displayText);
		text.GetComponentInChildren<rwUIDropText>().ChangeColor(displayColor);
		
		lastScoreHistoryIndex = scoreHistory.Count - 1;
		// Returns the spawned card's lifetime so the caller can wait for it to finish.
		return text.GetComponent<rwAutoDestroyGameObject>().timeRemaining;
	}

	public bool IsLatestScoreHistoryOld()
	{
		// Also true when the history is empty and nothing has been shown, since both sides are
		// then -1.
		return ((scoreHistory.Count - 1) == lastScoreHistoryIndex);
	}

	public bool IsLastScoreEntryNew()
	{
		// True only when there is at least one entry and the newest one has not yet been put on a
		// score card.
		return ( ((scoreHistory.Count - 1) != lastScoreHistoryIndex) && (scoreHistory.Count > 0) );
	}

	public void StartRound()
	{
		// Lets registered rule templates act on the keeper and the deck before inputs are freed
		// and teams notified; isPlaying is set only after all of them.
		var ruleCardCounter = rwGlobal.RuleMaster.GetRuleTemplate<rwScoreKeep, rwScoreKeep>();
		if(ruleCardCounter != null )
		{
			ruleCardCounter.Interact(this,this);
		}
		var ruleCardTeach = rwGlobal.RuleMaster.GetRuleTemplate<rwScoreKeep, rwSlapDeck>();
		if(ruleCardTeach != null)
		{
			ruleCardTeach.Interact(this,deck);
		}

		rwPersistantPlayerManager.Instance.SetPlayerInputRestrictions(rwInputRestrictions.NONE);
		for(int i = 0; i < teams.Count; ++i)
		{
			teams[i].NotifyRoundStart();
		}
		isPlaying = true;
		if (rwCamera.ActiveInstance)
		{
			rwCamera.ActiveInstance.SetRailTracking(true);
		}
	}

	public void AddBall(GameObject ball)
	{
		if (ball.GetComponent<rwBall>() != null)
		{
			balls.Add(ball.GetComponent<rwBall>());
			rwGameMode.Instance.BallSpawnCallback(ball.GetComponent<rwBall>());
			Debug.LogFormat("[Added] Ball count: {0}", balls.Count);
		}
	}

	/// <summary>
	/// The spawn controller calls AddBall with the new object; ballIndex plays no part here.
	/// </summary>
	public void SpawnBall(GameObject ballPrefab, int ballIndex = 0)
	{
		spawnController.SpawnBall(ballPrefab, AddBall);
	}

	public rwTeam FindTeamForPlayer(rwPlayer p)
	{
		for (int i = 0; i < teams.Count; ++i)
		{
			if (teams[i].HasPlayer(p))
				return teams[i];
		}
		return null;
	}

	public rwTeam FindTeamForPlayer(int pId)
	{
		for (int i = 0; i < teams.Count; ++i)
		{
			if (teams[i].HasPlayer(pId))
				return teams[i];
		}
		return null;
	}

	public List<rwTeam> FindTeamsWithoutPlayer(rwPlayer p)
	{
		List<rwTeam> result = new List<rwTeam>();
		for (int i = 0; i < teams.Count; ++i)
		{
			if(!teams[i].HasPlayer(p))
				result.Add(teams[i]);
		}
		return result;
	}

	public List<rwTeam> FindTeamsWithoutPlayer(int pId)
	{
		List<rwTeam> result = new List<rwTeam>();
		for (int i = 0; i < teams.Count; ++i)
		{
			if (!teams[i].HasPlayer(pId))
				result.Add(teams[i]);
		}
		return result;
	}
	/// <summary>
	/// Needs at least one team. Ties keep the earliest team, since only a strictly smaller count
	/// replaces it.
	/// </summary>
	public rwTeam GetLowTeam()
	{
		int lowestIdx = 0;
		for (int i = 0; i < teams.Count; ++i)
		{
			if (teams[i].PlayerCount < teams[lowestIdx].PlayerCount)
			{
				lowestIdx = i;
			}
		}
		return teams[lowestIdx];
	}

	public void DropRandomSlapCard(Vector3 position, float randomDeviation)
	{
		// Offsets on the ground plane only; each axis is a float in ±randomDeviation.
		Vector3 randomPos = new Vector3(Random.Range(-randomDeviation, randomDeviation), 0, Random.Range(-randomDeviation, randomDeviation));
		var card = deck.DrawCard();
		GameObject cardObj = rwStaticLoading.InstantiateInPool(rwPoolType.CARDS, slapCardPickupPrefab, position + randomPos, Quaternion.identity, null);
		rwSlapCardPickup slapCard = cardObj.GetComponent<rwSlapCardPickup>();
		slapCard.SetTexture(card.cardBack);
		slapCard.cardToObtain = card;
	}
	/// <summary>
	/// Pooled pickup showing the card back; the real card travels in cardToObtain.
	/// </summary>
	public GameObject CreateCard(rwSlapCard card, Vector3 position)
	{
		GameObject cardObj = rwStaticLoading.InstantiateInPool(rwPoolType.CARDS, slapCardPickupPrefab, position, Quaternion.identity, null);
		rwSlapCardPickup slapCard = cardObj.GetComponent<rwSlapCardPickup>();
		slapCard.SetTexture(card.cardBack);
		slapCard.cardToObtain = card;
		return cardObj;
	}
	public void FireRandomSlapCard(Vector3 position)
	{
		// Integer Random.Range excludes its maximum, so each offset is within -20..19.
		Vector3 randomPos = new Vector3(Random.Range(-20, 20), 0, Random.Range(-20, 20));
		var card = deck.DrawCard();
		GameObject cardObj = CreateCard(card, position + randomPos);
		Rigidbody rb = cardObj.GetComponent<Rigidbody>();
		Vector3 randomDir = Vector3.zero;
		randomDir += Vector3.forward * Random.Range(-100, 100);
		randomDir += Vector3.right * Random.Range(-100, 100);
		// Flattened to a unit vector, then lifted with y=3. The push therefore has length about
		// 3.16 times force, and it points straight up when both random ints are 0. For example,
		// force 20 with a multiplier of 6 (ints 5..7) gives about 379.
		randomDir = randomDir.normalized;
		randomDir.y = 3;
		rb.AddForce(randomDir * cardLaunchForce * Random.Range(5,8), ForceMode.Impulse);
		sinceLastCard = 0;
	}

	public void FireSlapCard(int teamId, rwSlapCard card)
	{
		//don't try to spicy shoot cards at all during start/how to play/mods have been disabled
		if (!rwGameMode.Instance.UseMods)
			return;

		rwTeam teamToFire = GetTeamById(teamId);
		// With a ref bot the card is handed over to be tossed; otherwise it spawns at the team's
		// card location.
		if(rwGameMode.Instance.HasRefBot()){
			rwGameMode.Instance.RefBotTossCard( card );
		}else{
			Vector3 position = rwGameMode.Instance.GetCardSpawnLocation(teamToFire);
			GameObject cardObj = CreateCard(card, position);
			Rigidbody rb = cardObj.GetComponent<Rigidbody>();
			Vector3 randomDir = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
			// Scaling by a random int only changes sign before normalizing. A zero int leaves a
			// zero vector, and the launch is then purely vertical.
			randomDir *= Random.Range(-100, 100);
			randomDir = randomDir.normalized;
			randomDir.y = 3;
			rb.AddForce(randomDir * cardLaunchForce * Random.Range(0.75f, 1.25f), ForceMode.Impulse);
		}
		sinceLastCard = 0;
	}

	public virtual void DisableScoring()
	{
		for (int i = 0; i < teams.Count; ++i)
		{
			teams[i].SetCanReciveScore(false);
		}
	}

	public virtual void EnableScoring()
	{
		for (int i = 0; i < teams.Count; ++i)
		{
			teams[i].SetCanReciveScore(true);
		}
	}

	public virtual void SetIsPlaying(bool bValue)
	{
		isPlaying = bValue;
	}

	/// <summary>
	/// Keeps teams sorted by ascending TeamId. An equal id is placed after existing teams with that
	/// id.
	/// </summary>
	public virtual void AddTeam(rwTeam team)
	{
		for (int i = 0; i < teams.Count; ++i)
		{
			if (team.TeamId < teams[i].TeamId)
			{
				teams.Insert(i, team);
				return;
			}
		}
		teams.Add(team);
	}

	// We want to be able to handle a tie, so we give back a List.
	public virtual List<rwTeam> GetFirstPlaceTeams()
	{
		List<rwTeam> firstPlaceTeams = new List<rwTeam>();
		for (int i = 0; i < teams.Count; ++i)
		{
			Debug.LogFormat("Team {0} is in place {1}", teams[i], teams[i].GetTeamPlace());
			// Place 0 is first. Teams sharing place 0 all return, and the list is empty if none
			// has it.
			if (teams[i].GetTeamPlace() == 0)
			{
				firstPlaceTeams.Add(teams[i]);
			}
		}

		return firstPlaceTeams;
	}

	public int GetHighestScore()
	{
		// Starts at 0, so with no teams, or when every score is negative, the result is 0.
		int result = 0;
		for (int i = 0; i < teams.Count; ++i)
		{
			if (teams[i].Score > result)
			{
				result = teams[i].Score;
			}
		}
		return result;
	}

	public int GetLowestScore()
	{
		int result = 0;
		// Seeded from the first team so negative scores are found; with no teams it is 0.
		if (teams.Count > 0)
			result = teams[0].Score;
		for (int i = 0; i < teams.Count; ++i)
		{
			if (teams[i].Score < result)
			{
				result = teams[i].Score;
			}
		}
		return result;
	}

	public int GetMaxScoreDifference()
	{
		// The max starts at 0 while the min starts at the first score. For example, scores 3,7,5
		// give 7-3=4.
		int minScore = 0, maxScore = 0;
		if (teams.Count > 0)
			minScore = teams[0].Score;
		for (int i = 0; i < teams.Count; ++i)
		{
			if (teams[i].Score > maxScore)
			{
				maxScore = teams[i].Score;
			}
			if (teams[i].Score < minScore)
			{
				minScore = teams[i].Score;
			}
		}
		return maxScore - minScore;
	}

	public bool TeamsUnbalanced()
	{
		bool bTeamsUnbalanced = false;
		if (teams.Count > 1)
		{
			// Every team is compared with the first one's size; fewer than two teams counts as
			// balanced.
			int standardTeamSize = teams[0].PlayerCount;
			for (int i = 0; i < teams.Count; ++i)
			{
				if (teams[i].PlayerCount != standardTeamSize)
				{
					bTeamsUnbalanced = true;
					break;
				}
			}
		}
		return bTeamsUnbalanced;
	}

	public int GetMaxTeamSizeDifference()
	{
		// Same seeding as GetMaxScoreDifference. For example, teams of 2,4,3 players give 2.
		int minPlayerCount = 0, maxPlayerCount = 0;
		if (teams.Count > 0)
			minPlayerCount = teams[0].PlayerCount;
		for (int i = 0; i < teams.Count; ++i)
		{
			if (teams[i].PlayerCount > maxPlayerCount)
			{
				maxPlayerCount = teams[i].PlayerCount;
			}
			if (teams[i].PlayerCount < minPlayerCount)
			{
				minPlayerCount = teams[i].PlayerCount;
			}
		}
		return maxPlayerCount - minPlayerCount;
	}

	public int GetPlayerScoreSummary(int playerId, int roundId, rwScoreType type)
	{
		int result = 0;
		// Scans from newest to oldest and stops at the first entry from an earlier round. It
		// counts entries for this player, round and score type; for example, for round 3 it stops
		// at the first round-2 entry.
		for (int i = scoreHistory.Count - 1; i >= 0; --i)
		{
			if (scoreHistory[i].roundScored < roundId)
				break;
			if (scoreHistory[i].playerId == playerId && scoreHistory[i].roundScored == roundId)
			{
				if (scoreHistory[i].scoreType == type)
					++result;
			}
		}
		return result;
	}
}
