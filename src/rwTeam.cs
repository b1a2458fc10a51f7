/*
 * One team in a match, built from an rwTeamProfile. SetProfile has to supply that profile before
 * Start, because names, IDs and colors all read it. Start spawns the score text, the name label,
 * an optional winning effect under the game camera, and the score zone. Two player lists are kept:
 * persistanceList for persistent player records and roster for in-scene rwPlayer objects, plus one
 * dias per player ID. AddScore, SetWinning and the round calls fan out to the score text, the
 * score indicator and the score zones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class rwTeam : rwBase
{
    /// <summary>
    /// Source of the team's name, ID, colors and materials; set through SetProfile.
    /// </summary>
    private rwTeamProfile teamProfile;

    public rwScoreKeep scorekeep;

    public rwSpawnController spawner;

    protected int score;

    public List<rwPlayerPersistance> persistanceList;
    
    public List<rwPlayer> roster;

    public Text scoreboardText;

    public GameObject scoreZonePrefab;

    public GameObject scoreUIPrefab;

    public GameObject playerDiasPrefab;

    public GameObject scoreTickerUIPrefab;

    public GameObject winningParticleEffectPrefab;

    /// <summary>
    /// Keyed by player ID, not by list index.
    /// </summary>
    public Dictionary<int, rwPlayerDias> diasDict = new Dictionary<int, rwPlayerDias>();

    public List<rwScoreZone> scoreZones = new List<rwScoreZone>();
    
    private int teamPlace;

    public Vector3 winningVFXOffset = new Vector3(0,19,0);

    private bool bHasWinningVFX;

    public bool doScoreFanfare = true;

    private rwScoreIndicator scoreIndicator;

    /// <summary>
    /// Last value given to SetWinning, so the winning effect toggles only when that value changes.
    /// </summary>
    private bool cachedIsWinning;

    protected override void SetObjectName()
	{
		// With a team name of "Blue", the object is renamed "Blue_Team".
		this.name = string.Format("{0}_Team", TeamName);
	}

    protected virtual void SpawnGoalObject()
    {
        // Spawned in the PLAYERS pool at the team's position and registered, so round and winning
        // calls reach it.
        GameObject spawnedObj = rwStaticLoading.InstantiateInPool(rwPoolType.PLAYERS, scoreZonePrefab, transform.position, Quaternion.identity, null);
        spawnedObj.GetComponent<rwScoreZone>().SetParentReferences(this, scorekeep);
        scoreZones.Add(spawnedObj.GetComponent<rwScoreZone>());
    }

    protected virtual void SpawnScoreUI()
    {
        GameObject spawnedObj = rwStaticLoading.InstantiateInPool(rwPoolType.PLAYERS, scoreUIPrefab, Vector3.zero, Quaternion.identity, null);

        scoreboardText = spawnedObj.GetComponent<Text>();
        // Placed at the canvas point for 6 units above the team; the name label uses 3 units
        // below.
        scoreboardText.rectTransform.anchoredPosition = rwGameMode.Instance.GameCanvas.GetCanvasAnchorPos(gameObject.transform.position + Vector3.up * 6.0f);
        scoreboardText.color = teamProfile.colorScheme.GetColor(0);
        spawnedObj.transform.SetParent(rwGameMode.Instance.GameCanvas.transform, false);
    }

    protected virtual void SpawnTeamName()
    {
        GameObject spawnedObj = rwStaticLoading.InstantiateInPool(rwPoolType.PLAYERS, scoreUIPrefab, Vector3.zero, Quaternion.identity, null);

        Text textMesh = spawnedObj.GetComponent<Text>();
        textMesh.rectTransform.anchoredPosition = rwGameMode.Instance.GameCanvas.GetCanvasAnchorPos(gameObject.transform.position - Vector3.up * 3.0f);
        textMesh.color = teamProfile.colorScheme.GetColor(0);
        textMesh.text = teamProfile.teamName;
        textMesh.fontSize = 14;
        spawnedObj.transform.SetParent(rwGameMode.Instance.GameCanvas.Canvas.transform, false);
    }

    public virtual void AssignScoreUI(rwScoreIndicator inScoreIndicator)
    {
        scoreIndicator = inScoreIndicator;
        scoreIndicator.SetOwningTeam(this);
        // Assigning resets the displayed score to 0, not to the team's current score.
        scoreIndicator.SetScore(0);
    }

    public virtual void SpawnTickerScoreUI(Vector3 location, Vector2 offset,rwScoreTextAnchor anchor = rwScoreTextAnchor.MID)
    {
	    // Creates a fresh indicator, replacing any set by AssignScoreUI.
	    GameObject spawnedObj = rwStaticLoading.InstantiateInPool(rwPoolType.PLAYERS, scoreTickerUIPrefab,null);
	    
		scoreIndicator = spawnedObj.GetComponent<rwScoreIndicator>();

		scoreIndicator.transform.SetParent(rwGameMode.Instance.GameCanvas.transform);

	    scoreIndicator.SetOwningTeam(this);
	    scoreIndicator.SetScore(0);

		scoreIndicator.SetPositionFromNormalized(location);
	    scoreIndicator.SetUIAnchor(offset);
	    scoreIndicator.SetTextAnchor(anchor);

	}
	
	private void Start()
	{
		if (GetReferences())
		{
			SpawnScoreUI();
			SpawnTeamName();
			// The winning effect is optional. It spawns at winningVFXOffset, is parented to the
			// game camera if one exists, and stays hidden until SetWinning(true).
			if (rwStaticLoading.HasItem(teamProfile.winningVFXPrefab))
			{
				winningParticleEffectPrefab = rwStaticLoading.SpawnItem(teamProfile.winningVFXPrefab, winningVFXOffset);
				bHasWinningVFX = true;

				if (rwGameCamera.Instance)
				{
					winningParticleEffectPrefab.transform.SetParent(rwGameCamera.Instance.transform);
				}

				winningParticleEffectPrefab.SetActive(false);
			}

			SpawnGoalObject();
		}
	}

	public int Score
	{
	    get { return score; }
	}

	public Material GetGoalMaterial(int goalMatIndex = 0)
    {
        return rwStaticLoading.GetLoadedMaterial(teamProfile.goalMaterialNames[goalMatIndex]);
    }

    public virtual Sprite GetScoreUISprite()
    {
        // The sprite name is the team name plus "core": "Blue" gives "Bluecore".
        return rwStaticLoading.GetLoadedSprite(string.Format("{0}core", TeamName));
    }

    public int GetPlayerIndex(int playerId)
    {
        for (int i = 0; i < persistanceList.Count; ++i)
        {
            if (persistanceList[i].PlayerID == playerId)
            {
                return i;
            }
        }

        // An unknown ID returns 0, the same as the first player.
        return 0;
    }

    public Material GetDiasMaterial(int playerId)
    {
        int playerIndex = GetPlayerIndex(playerId);

        // Falls back to the first dias material when the index passes the list's end: index 3 with
        // two names uses name 0.
        if (playerIndex >= teamProfile.diasMaterialNames.Count)
        {
            playerIndex = 0;
        }

        return rwStaticLoading.GetLoadedMaterial(teamProfile.diasMaterialNames[playerIndex]);
    }

    public Color GetGoalColor()
	{
		if (teamProfile.useColor)
		{
			return teamProfile.colorScheme.GetColor(0);
		}
		
		// Teams with useColor off always get white goals.
		return Color.white;
	}

	public rwColorScheme GetTeamColors()
	{
		return teamProfile.colorScheme;
	}

	public Color GetTeamColor(int colorIdx)
	{
		return teamProfile.colorScheme.GetColor(colorIdx);
	}

    public void SetProfile(rwTeamProfile profile)
    {
        teamProfile = profile;
        SetObjectName();
    }

    public rwPlayerDias GetDias(int playerId)
    {
        if (diasDict.ContainsKey(playerId))
        {
            return diasDict[playerId];
        }

        // An unknown ID logs an error and returns null.
        Debug.LogErrorFormat("Team {0}(id {1}) does not have player of id {2}", TeamName,TeamId, playerId);
        return null;
    }
    
    public void ResetPlayers(float invincibleTime)
    {
        for (int i = 0; i < roster.Count; ++i)
        {
            roster[i].ResetToSpawnLocation();
            rwSpawnBlink blink = roster[i].AddSpawnBlink();
            // Adds 20% of the time, at least 0.5 s, on top: 2 s gives 2.5 s and 5 s gives 6 s.
            blink.SetInvincibiltyPeriod(invincibleTime + Mathf.Max(invincibleTime * 0.2f, 0.5f));
            blink.SetUpDefaultBlink();
            blink.StartSpawnBlink(roster[i]);
        }
    }

    public void RecalcAllPlayerMods()
    {
        for (int i = 0; i < roster.Count; ++i)
        {
            roster[i].RecalculateMods();
        }
    }

    public int PlayerCount
    {
        get
        {
            return persistanceList.Count;
        }
    }

    public rwPlayerPersistance GetPlayerByIndex(int id)
    {
        if (id < persistanceList.Count && id >= 0)
        {
            return persistanceList[id];
        }

        return null;
    }

    public void SetWinning(bool tf)
    {
        // The effect shows when winning turns on and hides when it turns off; repeating the same
        // value leaves it alone. Zones and the indicator are updated on every call.
        if (cachedIsWinning != tf && tf == false && winningParticleEffectPrefab != null && bHasWinningVFX)
        {
            winningParticleEffectPrefab.SetActive(false);
        }
        else if(cachedIsWinning != tf && bHasWinningVFX)
        {
            winningParticleEffectPrefab.SetActive(true);
        }

        cachedIsWinning = tf;

        for (int i = 0; i < scoreZones.Count; ++i)
        {
            scoreZones[i].SetWinning(tf);
        }

        if (scoreIndicator)
        {
            scoreIndicator.SetWinning(tf);
        }
        else
        {
            Debug.LogWarning("Could not find score indicator");
        }
    }

    public void AddScore(int score)
    {
        // Negative amounts subtract: a score of 2 plus -5 is clamped to 0 below.
        this.score += score;
        // Always >= 0
        this.score = Mathf.Max(0, this.score);
        scoreboardText.text = string.Format("{0}", this.score.ToString());
        
        if (doScoreFanfare)
        {
            // Fanfare, indicator and fan split all run on every change, including losses.
            rwGameMode.Instance.RefPointAtTeam(this);
        }

        if (scoreIndicator)
        {
            scoreIndicator.SetScore(this.score);
        }

        if (rwFanBotCoordinator.Instance)
		{
			// The fan split gets this team's index from the score keeper.
			rwFanBotCoordinator.Instance.SetFanSplit(rwGameMode.Instance.ScoreKeeper.GetTeamIndex(TeamId));
		}
    }

    public rwPlayer GetRosterPlayerById(int id)
    {
        for (int i = 0; i < roster.Count; ++i)
        {
            if (roster[i].playerId == id)
            {
                return roster[i];
            }
        }

        return null;
    }

    public rwPlayerPersistance GetFirstPlayer()
    {
        for (int i = 0; i < persistanceList.Count; ++i)
        {
            // Skips null entries; returns null if the list is empty or holds only nulls.
            if (persistanceList[i] != null)
            {
                return persistanceList[i];
            }
        }

        return null;
    }

    public rwPlayerPersistance GetPersistantPlayerById(int id)
    {
        for (int i = 0; i < persistanceList.Count; ++i)
        {
            if (persistanceList[i].PlayerID == id)
            {
                return persistanceList[i];
            }
        }

        return null;
    }
    
    public bool HasPlayer(int playerId)
    {
        for (int i = 0; i < persistanceList.Count; ++i)
        {
            if (persistanceList[i].PlayerID == playerId)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasPlayer(rwPlayer p)
    {
        if (p == null)
        {
            return false;
        }

        for (int i = 0; i < persistanceList.Count; ++i)
        {
            if (persistanceList[i].PlayerID == p.playerId)
            {
                return true;
            }
        }

        return false;
    }

    public void SetPlayersPlace(int place)
    {
        teamPlace = place;
        for (int i = 0; i < persistanceList.Count; ++i)
        {
            persistanceList[i].SetPlace(place);
        }
    }

    public int GetTeamPlace()
    {
        return teamPlace;
    }

    public void AddRosterPlayer(rwPlayer player)
    {
        if (!roster.Contains(player))
        {
            roster.Add(player);
        }

        // The persistent record is added only if the player has one and it is not already listed.
        if (!persistanceList.Contains(player.GetPersistantPlayer()) && player.GetPersistantPlayer())
        {
            persistanceList.Add(player.GetPersistantPlayer());
        } 
    }

    public void RemoveRosterPlayer(rwPlayer player)
    {
        // The roster entry is removed only when the player's ID is in persistanceList.
        if(HasPlayer(player))
		{
			roster.Remove(player);
		}
    }

    /// <summary>
    /// Called with a player ID, matching the diasDict keys.
    /// </summary>
    void RemPlayerDias(int playerIndex)
    {
        if (diasDict.ContainsKey(playerIndex))
        {
            rwPlayerDias oldDias = diasDict[playerIndex];

            diasDict.Remove(playerIndex);

            // The dias is unregistered from the scene's rwDiasCenter, if there is one, before its
            // object is destroyed.
            var diasCenter = FindObjectOfType<rwDiasCenter>();
            if (diasCenter != null)
            {
                Debug.LogFormat("Removing player #{0}'s dias", playerIndex);
                diasCenter.RemDias(oldDias);
            }
            Destroy(oldDias.gameObject);
            
        }
    }

    public void AddPlayerPersistance(rwPlayerPersistance persistance)
    {
        // Null records and IDs already present are ignored. A new record takes this team's ID and,
        // when a dias prefab and a dias center exist, gets its own dias spawned at the team's
        // position.
        if (persistance && !HasPlayer(persistance.PlayerID))
        {
            persistanceList.Add(persistance);
            persistance.SetTeamId(TeamId);

            var diasCenter = FindObjectOfType<rwDiasCenter>();
            if (playerDiasPrefab && diasCenter != null && !diasDict.ContainsKey(persistance.PlayerID))
            {
                rwPlayerDias dias = Instantiate(playerDiasPrefab).GetComponent<rwPlayerDias>();
                dias.playerSpawnLocation = transform.position;
                diasDict[persistance.PlayerID] = dias;
                diasCenter.AddDias(dias);
            }
        }
    }

    public void RemovePlayerPersitance(int playerId)
    {
        if (HasPlayer(playerId))
        {
            Debug.LogFormat("Removing player {0} from Team {1} (#{2})", playerId, TeamName,TeamId);
            // Removes only the first matching record, then that player's dias.
            for (int i = persistanceList.Count - 1; i >= 0; --i)
            {
                if (persistanceList[i].PlayerID == playerId)
                {
                    persistanceList.RemoveAt(i);

                    RemPlayerDias(playerId);

                    break;
                }
            }
        }

        rwPlayer toRemove = null;
        for (int i = 0; i < roster.Count; ++i)
        {
            if (roster[i].playerId == playerId)
            {
                toRemove = roster[i];
                break;
            }
        }

        // Runs even when no record was found; if no roster entry matches, removing null leaves the
        // list unchanged.
        roster.Remove(toRemove);
    }

    public virtual void NotifyRoundStart()
    {
        for (int i = 0; i < scoreZones.Count; ++i)
        {
            scoreZones[i].NotifyRoundStart();
        }
    }
    
    public virtual void SetCanReciveScore(bool bValue)
    {
        for (int i = 0; i < scoreZones.Count; ++i)
        {
            scoreZones[i].SetCanReceiveScore(bValue);
        }
    }
    
    public bool UseColor{
        get { return teamProfile.useColor; }
    }

    public int TeamId
    {
        get { return teamProfile.teamId; }
    }

    public string TeamName
    {
        get { return teamProfile.teamName; }
    }

    public Vector3 GetTeamCentralLocation()
    {
        if (scoreZones.Count > 0)
        {
            // Uses the first score zone's position if there is one, otherwise the team's own
            // position.
            return scoreZones[0].transform.position;
        }
        return transform.position;
    }
}
