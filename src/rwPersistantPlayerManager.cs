/*
 * Owns the persistent players: one rwPlayerPersistance per human (keyed by controller id, made by
 * the player select slots) and the AI ones (made for attract mode and AI waves). The persistence
 * manager sets the two prefabs right after adding this component. "Current" players are the ones
 * marked in game. Once a match's managers and teams exist, the mode calls
 * NotifyPersitantPlayersOfGameSetupComplete, which puts every current player on a team and
 * spawns its avatar through the mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class rwPersistantPlayerManager : MonoBehaviour
{
    public GameObject playerPersistancePrefab;
    public GameObject AIPersistancePrefab;

    public List<rwPlayerPersistance> persitantPlayerList = new List<rwPlayerPersistance>();
    public List<rwPlayerPersistance> persitantAIList = new List<rwPlayerPersistance>();

    // AI ids start here so they never meet a controller id
    public const int FirstAIPlayerId = 100;
    // every AI shares one profile name, so they share one save
    public const string AIProfileName = "AI";

    private static rwPersistantPlayerManager instance = null;

    public static rwPersistantPlayerManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<rwPersistantPlayerManager>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    #region players

    /// <summary>
    /// The human player for that controller id, made from the prefab when there is none yet.
    /// </summary>
    public rwPlayerPersistance GetOrAddPlayer(int playerId)
    {
        for (int i = 0; i < persitantPlayerList.Count; ++i)
        {
            if (persitantPlayerList[i] && persitantPlayerList[i].PlayerID == playerId)
            {
                return persitantPlayerList[i];
            }
        }

        GameObject playerObj = Instantiate(playerPersistancePrefab);
        rwPlayerPersistance persistance = playerObj.GetComponent<rwPlayerPersistance>();
        persistance.SetPlayerId(playerId);
        persitantPlayerList.Add(persistance);
        return persistance;
    }

    /// <summary>
    /// Makes an AI player with the next free AI id, a random model and the shared AI profile.
    /// </summary>
    public rwPlayerPersistance AddNewAI()
    {
        int aiId = FirstAIPlayerId;
        while (GetPersistanceFromId(aiId) != null)
        {
            aiId++;
        }

        GameObject aiObj = Instantiate(AIPersistancePrefab);
        rwPlayerPersistance persistance = aiObj.GetComponent<rwPlayerPersistance>();
        if (persistance == null)
        {
            Debug.LogErrorFormat("AI persistance prefab {0} has no rwPlayerPersistance", AIPersistancePrefab.name);
            Destroy(aiObj);
            return null;
        }

        persistance.SetPlayerId(aiId, "_AI");
        persistance.SetModelIndex(Random.Range(0, rwStaticLoading.GetNumModels()));

        rwPlayerProfile profile = new rwPlayerProfile();
        profile.name = AIProfileName;
        profile.eventTracker = new rwEventTracker();
        persistance.SetProfile(profile);

        persitantAIList.Add(persistance);
        return persistance;
    }

    /// <summary>
    /// An AI that is neither in the game nor on the field, or a new one.
    /// </summary>
    public rwPlayerPersistance GetFreeAIPersistance()
    {
        for (int i = 0; i < persitantAIList.Count; ++i)
        {
            if (persitantAIList[i] && !persitantAIList[i].IsInGame && !persitantAIList[i].HasCurrentPlayer)
            {
                return persitantAIList[i];
            }
        }

        return AddNewAI();
    }

    public List<rwPlayerPersistance> GetCurrentPlayers()
    {
        return GetInGame(persitantPlayerList);
    }

    public List<rwPlayerPersistance> GetCurrentAIPlayers()
    {
        return GetInGame(persitantAIList);
    }

    private static List<rwPlayerPersistance> GetInGame(List<rwPlayerPersistance> list)
    {
        List<rwPlayerPersistance> inGame = new List<rwPlayerPersistance>();
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] && list[i].IsInGame)
            {
                inGame.Add(list[i]);
            }
        }
        return inGame;
    }

    /// <summary>
    /// The distinct teams of the current human and AI players.
    /// </summary>
    public List<int> GetTeamListFromCurrentPlayers()
    {
        List<int> teams = new List<int>();
        List<rwPlayerPersistance> players = GetCurrentPlayers();
        players.AddRange(GetCurrentAIPlayers());

        for (int i = 0; i < players.Count; ++i)
        {
            int teamId = players[i].CurrentTeamID;
            if (teamId >= 0 && !teams.Contains(teamId))
            {
                teams.Add(teamId);
            }
        }
        return teams;
    }

    public rwPlayerPersistance GetPersistanceFromId(int playerId)
    {
        for (int i = 0; i < persitantPlayerList.Count; ++i)
        {
            if (persitantPlayerList[i] && persitantPlayerList[i].PlayerID == playerId)
            {
                return persitantPlayerList[i];
            }
        }

        for (int i = 0; i < persitantAIList.Count; ++i)
        {
            if (persitantAIList[i] && persitantAIList[i].PlayerID == playerId)
            {
                return persitantAIList[i];
            }
        }

        return null;
    }

    public void SetPlayerInputRestrictions(rwInputRestrictions restrictions)
    {
        for (int i = 0; i < persitantPlayerList.Count; ++i)
        {
            if (persitantPlayerList[i])
            {
                persitantPlayerList[i].SetInputRestrictions(restrictions);
            }
        }

        for (int i = 0; i < persitantAIList.Count; ++i)
        {
            if (persitantAIList[i])
            {
                persitantAIList[i].SetInputRestrictions(restrictions);
            }
        }
    }

    /// <summary>
    /// Everyone in the game, humans and AI.
    /// </summary>
    public int GetPlayerCount()
    {
        return GetCurrentPlayers().Count + GetCurrentAIPlayers().Count;
    }

    /// <summary>
    /// Humans in the game.
    /// </summary>
    public int GetInGameCount()
    {
        return GetCurrentPlayers().Count;
    }

    /// <summary>
    /// The first human in the game, else the first AI in the game, else null.
    /// </summary>
    public rwPlayerPersistance GetFirstAvailablePlayer()
    {
        List<rwPlayerPersistance> players = GetCurrentPlayers();
        if (players.Count > 0)
        {
            return players[0];
        }

        players = GetCurrentAIPlayers();
        if (players.Count > 0)
        {
            return players[0];
        }

        return null;
    }

    /// <summary>
    /// This game's total of the event summed over the current human players.
    /// </summary>
    public long GetGameTotalsFor(rwEventType eventType)
    {
        long total = 0;
        List<rwPlayerPersistance> players = GetCurrentPlayers();
        for (int i = 0; i < players.Count; ++i)
        {
            total += players[i].GetEventGameTotal(eventType);
        }
        return total;
    }

    #endregion

    #region clearing

    public void ClearPersistantPlayerList()
    {
        DestroyAll(persitantPlayerList);
    }

    public void ClearPersistantAIList()
    {
        DestroyAll(persitantAIList);
    }

    private static void DestroyAll(List<rwPlayerPersistance> list)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i])
            {
                Destroy(list[i].gameObject);
            }
        }
        list.Clear();
    }

    /// <summary>
    /// Takes every player out of the finished game (teams, avatar, hand) so another can be set up.
    /// </summary>
    public void ClearPersistantPlayerGameData()
    {
        for (int i = 0; i < persitantPlayerList.Count; ++i)
        {
            if (persitantPlayerList[i])
            {
                persitantPlayerList[i].ClearGameData();
            }
        }

        for (int i = 0; i < persitantAIList.Count; ++i)
        {
            if (persitantAIList[i])
            {
                persitantAIList[i].ClearGameData();
            }
        }
    }

    #endregion

    #region scene and match

    /// <summary>
    /// Moves the persistent players into the scene, so they travel with the loading screen.
    /// </summary>
    public void MovePersitantPlayers(Scene scene)
    {
        if (!scene.IsValid())
        {
            return;
        }

        MoveAll(persitantPlayerList, scene);
        MoveAll(persitantAIList, scene);
    }

    private static void MoveAll(List<rwPlayerPersistance> list, Scene scene)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            // only root objects can change scene
            if (list[i] && list[i].transform.parent == null)
            {
                SceneManager.MoveGameObjectToScene(list[i].gameObject, scene);
            }
        }
    }

    /// <summary>
    /// Brings every current human, then AI, player into the match: restores its references, puts
    /// it on a team when its own team is not in this match, and has the mode spawn its avatar.
    /// </summary>
    public void NotifyPersitantPlayersOfGameSetupComplete()
    {
        rwGameMode mode = rwGameMode.Instance;
        if (mode == null)
        {
            Debug.LogError("rwPersistantPlayerManager: game setup complete without a game mode");
            return;
        }

        List<rwPlayerPersistance> players = GetCurrentPlayers();
        players.AddRange(GetCurrentAIPlayers());

        for (int i = 0; i < players.Count; ++i)
        {
            rwPlayerPersistance persistance = players[i];
            persistance.OnGameSetupComplete();

            if (!mode.ScoreKeeper.HasTeamWithID(persistance.CurrentTeamID))
            {
                mode.AssignDropInPlayerToTeam(persistance.PlayerID);
            }

            mode.SpawnPlayer(persistance.PlayerID);
        }
    }

    #endregion
}
