/*
 * A wave event that spawns an AI player through the sibling player spawn point. It assigns a free
 * AI persistence to the team at the spawn point's team index. The spawn callback joins the AI to
 * that team and applies colors, board variable overrides, an optional item and card, and a player
 * indicator. When the spawned player is gone, Update counts down secondsUntilRespawn and fires the
 * event again, unless respawn is off or the wave is complete.
 */
using UnityEngine;


// this wave event spawns an AI that repositions and respawns

[RequireComponent(typeof(rwPlayerSpawnPoint))]
public class rwWaveAISpawn : rwWaveEvent  {

    public GameObject spawnAI;
    rwPlayerSpawnPoint spawnPoint;

    [Tooltip("If true, this AI can spawn items from it")]
    public bool bCanAISpawnItem = false;
    [HideInInspector]
    public string itemSpawnName = string.Empty;
    [HideInInspector]
    public string cardSpawnName = string.Empty;

    // the below are for boards
    [HideInInspector]
    public string overrideModelName = string.Empty;
    [HideInInspector]
    public System.Collections.Generic.List<rwAIBoardModifiers> boardModifiers = new System.Collections.Generic.List<rwAIBoardModifiers>();


    [Tooltip("Should this bot respawn?")]
    public bool shouldRespawnOnDeath = true;

    [Tooltip("If this bot should respawn, this will determine how many seconds after death it should respawn")]
    public float secondsUntilRespawn = 2.0f;
    float untilRespawn = 0.0f;
    rwPlayer spawnedPlayer = null;

    // Use this for initialization
    void Start () {
        spawnPoint = GetComponent<rwPlayerSpawnPoint>();
    }
	
	// Update is called once per frame
	void Update () {
		// The respawn countdown runs only after the first firing, while no spawned player is held
		// and the wave is still running.
		if (HasFired && shouldRespawnOnDeath && !spawnedPlayer && !IsWaveComplete)
        {

            untilRespawn -= rwGameTime.DeltaTime;

            if (untilRespawn <= 0.0f)
            {
                ExecuteEvent();
            }
        }

        // The spawn point is updated every frame from here, whatever the respawn state.
        spawnPoint.UpdateFunc();

    }

    public override void ExecuteEvent()
    {
        spawnPoint.SetParentController(rwGameMode.Instance.SpawnController);
        rwPlayerPersistance aiPersistance = rwPersistantPlayerManager.Instance.GetFreeAIPersistance();

        // if there's a model override supplied, switch it now
        if (overrideModelName != string.Empty)
        {
            aiPersistance.SetModelIndex(rwStaticLoading.GetLoadedModelIndex(overrideModelName));
        }

        rwTeam currentTeam = rwGameMode.Instance.GetTeamByIndex(spawnPoint.teamIndex);
        if (currentTeam == null)
        {
            Debug.LogErrorFormat("Game has no team at team index {0}", spawnPoint.teamIndex);
        }
        aiPersistance.SetTeamId(currentTeam.TeamId);
        // Automatic respawn is blocked for this persistence; respawning is left to the countdown
        // in Update.
        aiPersistance.ShouldBlockAutoRespawn = true;
        spawnPoint.PlayerEnqueue(spawnAI, aiPersistance, new rwSpawnController.SpawnCallback(AISpawnCallback));
        // Update decrements this countdown whenever no spawned player is held, including the time
        // before the spawn callback arrives.
        untilRespawn = secondsUntilRespawn;

        base.ExecuteEvent();

    }

    public void AISpawnCallback(GameObject objSpawned)
    {
        rwPlayer spawnedAi = objSpawned.GetComponent<rwPlayer>();
        // Looks up the team by the ID set on the persistence in ExecuteEvent.
        rwTeam teamOfAi = rwGameMode.Instance.ScoreKeeper.GetTeamById(spawnedAi.GetPersistantPlayer().CurrentTeamID);
        if (teamOfAi)
        {
            teamOfAi.AddRosterPlayer(spawnedAi);
            spawnedAi.team = teamOfAi;
            spawnedAi.SetColors(teamOfAi.GetTeamColors());
        }
        if (spawnedAi)
        {
            if (spawnedAi.GetPersistantPlayer())
            {
                if (cardSpawnName != string.Empty)
                {
                    // A card name turns item spawning on, and the field keeps that value for later
                    // respawns.
                    bCanAISpawnItem = true;
                }
                spawnedAi.GetPersistantPlayer().SetCanSpawnItem(bCanAISpawnItem);
            }
            // Holding this reference pauses the respawn countdown until the player is destroyed.
            spawnedPlayer = spawnedAi;
            spawnedAi.OnSpawn();
            for (int i = 0; i < boardModifiers.Count; i++)
            {
                Debug.LogWarningFormat("Setting {0} to {1} of type {2}", boardModifiers[i].modName, boardModifiers[i].valueString, boardModifiers[i].typeString);
                // Overrides are applied after OnSpawn, using the name, type and value strings
                // stored in each rwAIBoardModifiers entry.
                spawnedAi.board.SetValue(boardModifiers[i].modName, boardModifiers[i].typeString, boardModifiers[i].valueString);
            }
            rwGameMode.Instance.SetUpPlayerIndicator(spawnedAi);
            if (itemSpawnName != string.Empty)
            {
                rwStaticLoading.SpawnItem(itemSpawnName, spawnedAi.transform.position);
            }
            if (cardSpawnName != string.Empty)
            {
                spawnedAi.GetPersistantPlayer().cardHand.PlaySpecificCard(cardSpawnName, spawnedAi, rwGameMode.Instance.ScoreKeeper);
            }

        }
    }

    public override string GetEventDescription()
    {
        return string.Format("Spawns Prefab {0}", spawnAI.name);
    }

}
