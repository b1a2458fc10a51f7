/*
 * Runs the end-of-match sequence in two stages. BeginEndOfMatch chooses banner text from the
 * first-place teams: a draw string or a random lose line when there is no single winner, otherwise
 * the team name plus a random win line. It shows that text on a wipe card, which calls
 * BehindTheScenesSetup later, or the setup runs at once if no card was made. The setup clears
 * pools, hands over to the child end-of-match camera, generates accolades and seats each in-game
 * player in the free slot with the lowest priority value. ShouldRepositionRef reports true only
 * after that setup has run.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(rwAccoladeManager))]
public class rwEndOfMatchManager : MonoBehaviour
{
    public Transform refGameOverSpot;

    private rwCamera endOfMatchCamera;
    private bool shouldSetRefEndOfMatchPosition = false;
    List<rwGameOverPlayerPosition> playerSlots = new List<rwGameOverPlayerPosition>();
    private rwAccoladeManager accoladeManager = null;

    void Start()
    {
        // Passing true includes inactive children, so the camera is found even while its object is
        // switched off.
        endOfMatchCamera = GetComponentInChildren<rwCamera>(true);
        accoladeManager = GetComponent<rwAccoladeManager>();

        // RequireComponent normally guarantees the component exists. This adds one if the lookup
        // still returns none.
        if (!accoladeManager)
        {
            accoladeManager = gameObject.AddComponent<rwAccoladeManager>();
        }

        //cache the player slots
        rwGameOverPlayerPosition[] gopArr = GetComponentsInChildren<rwGameOverPlayerPosition>();
        // Slots are cached once, here. Slots on inactive children are left out because the lookup
        // uses the default includeInactive of false.
        for (int i = 0; i < gopArr.Length; ++i)
        {
            playerSlots.Add(gopArr[i]);
        }
    }

    private string GetWinDescription()
    {
        //get information from json
        TextAsset tanuki_descriptions = Resources.Load<TextAsset>("Misc/game_over_match_descriptions");
        // The JSON resource is loaded and parsed on every call. Its root must hold a
        // "descriptions" array of strings.
        SimpleJSON.JSONNode json_tanuki_descriptions = SimpleJSON.JSON.Parse(tanuki_descriptions.text);
        SimpleJSON.JSONArray descriptions = json_tanuki_descriptions["descriptions"].AsArray;
        int size = descriptions.Count;

        // The int overload of Random.Range excludes its maximum, so a size of 4 yields an index
        // from 0 to 3.
        return descriptions[UnityEngine.Random.Range(0, size)];
    }
    private string GetLoseDescription()
    {
        //get information from json
        TextAsset questionable_words = Resources.Load<TextAsset>("Misc/game_over_insults");
        SimpleJSON.JSONNode json_questionable_words = SimpleJSON.JSON.Parse(questionable_words.text);
        SimpleJSON.JSONArray descriptions = json_questionable_words["descriptions"].AsArray;
        int size = descriptions.Count;

        return descriptions[UnityEngine.Random.Range(0, size)];
    }

    private string GetDrawString()
    {
        return "DRAW";
    }

    private string GetWinString(rwTeam inTeam)
    {
        return string.Format("{0} {1}!", inTeam.TeamName, GetWinDescription());
    }

    private string GetLoseString(rwTeam inTeam)
    {
        return string.Format("{0} {1}!", inTeam.TeamName, GetLoseDescription());
    }

    public void BeginEndOfMatch()
    {
        shouldSetRefEndOfMatchPosition = false;

        rwAutoDestroyGameObject wipeCard = null;

        List<rwTeam> firstPlace = rwGameMode.Instance.ScoreKeeper.GetFirstPlaceTeams();

        // Both zero and several first-place teams take the no-winner branch. ShouldDisplayDraw
        // then decides between "DRAW" and a random lose line that carries no team name. Both
        // options use colours 0 and 1 of the level's colour scheme.
        if (firstPlace.Count > 1 || firstPlace.Count == 0)
        {
            //handle draw (or special case)
            if (rwGameMode.Instance.ShouldDisplayDraw())
            {
                wipeCard = rwGameMode.Instance.ScoreKeeper.DisplayWipeCard(GetDrawString(),
                    rwPersistantGameManager.Instance.GetColorScheme().GetColor(0),
                    rwPersistantGameManager.Instance.GetColorScheme().GetColor(1));
            }
            else
            {
                wipeCard = rwGameMode.Instance.ScoreKeeper.DisplayWipeCard(GetLoseDescription(),
                    rwPersistantGameManager.Instance.GetColorScheme().GetColor(0),
                    rwPersistantGameManager.Instance.GetColorScheme().GetColor(1));
            }
        }
        else
        {
            // With a single winner, the banner uses white and the team's first colour.
            wipeCard = rwGameMode.Instance.ScoreKeeper.DisplayWipeCard(GetWinString(firstPlace[0]),
                Color.white,
                firstPlace[0].GetTeamColor(0));
        }

        if(wipeCard)
        {
            // The card runs the setup 0.5 into its sweep, in the card's own time units.
            wipeCard.SetCallbackAt(BehindTheScenesSetup, 0.5f);
        }
        else
        {
            Debug.LogErrorFormat("Could not generate Wipe Card for End of Match, defaulting to " +
                "Behind the scenes setup without mask");

            BehindTheScenesSetup();
        }
    }

    //this is the behind the scenes setup to allow the wipe card to
    //go completely across the screen before everything swaps
    public void BehindTheScenesSetup()
    {
        // Pooled objects of every type except the two manager pool types are cleared.
        rwStaticLoading.Instance.ClearPoolsExcluding(
            new rwPoolType[] {
                rwPoolType.MANAGERS,
                rwPoolType.MANAGERS_UI
            }
        );

        // From here on ShouldRepositionRef returns true. BeginEndOfMatch sets the flag back to
        // false at its start.
        shouldSetRefEndOfMatchPosition = true;

        rwGameMode.Instance.SetRefBotDisplayObjective(false);

        if (endOfMatchCamera)
        {
            //if we're still the game camera, we want to blend to our own self (gross I know)
            rwGameCamera gameCamera = rwCamera.ActiveInstance as rwGameCamera;
            if (gameCamera)
            {
                // The handover goes through the game camera's nextCamera when the game camera is
                // still active. Otherwise the end-of-match camera is activated directly.
                gameCamera.nextCamera = endOfMatchCamera;
                gameCamera.DeactivateCamera();
            }
            else
            {
                endOfMatchCamera.ActivateCamera();
            }

            //fanbots need to track the goal
            if (rwFanBotCoordinator.Instance)
                rwFanBotCoordinator.Instance.SetFocalPoint(endOfMatchCamera.transform.position);
        }
        else
        {
            Debug.LogErrorFormat("{0} has not rwCamera child!", name);
        }

        List<rwPlayerPersistance> currentPlayers = rwPersistantPlayerManager.Instance.GetCurrentPlayers();

        if (accoladeManager)
        {
            // Accolades are generated for all current players before any seating, so each seat can
            // fetch its player's accolade below.
            accoladeManager.GenerateAccoladesForPlayers(currentPlayers);
        }

        //Place all the characters in our player slot order
        for (int i = 0; i < currentPlayers.Count; ++i)
        {
            // Null entries and players not in the game are skipped. In-game players still get
            // their stats saved even when no free slot is left for them.
            if (!currentPlayers[i] || !currentPlayers[i].IsInGame)
            {
                continue;
            }

            //save player stats before doing anything
            currentPlayers[i].SavePlayerStats();

            rwGameOverPlayerPosition endOfMatchSpot = null;

            //we we actually have something to do
            for (int j = 0; j < playerSlots.Count; ++j)
            {
                if (playerSlots[j].IsEmpty())
                {
                    // The lowest priority number among empty slots wins. The strict comparison
                    // keeps the earlier slot on ties, so empty slots with priorities 2, 0, 0 pick
                    // the first 0.
                    if (endOfMatchSpot == null || endOfMatchSpot.priority > playerSlots[j].priority)
                    {
                        endOfMatchSpot = playerSlots[j];
                    }
                }
            }

            // When every slot is taken, the player is simply not placed.
            if (endOfMatchSpot)
            {
                Debug.LogFormat("Setting player {0} (team id {1}) to game over spot {2}", 
                    currentPlayers[i].PlayerID, 
                    currentPlayers[i].CurrentTeamID, 
                    endOfMatchSpot.name);

                endOfMatchSpot.SetPlayer(currentPlayers[i], currentPlayers[i].GetCurrentPlace());
                endOfMatchSpot.SetPlayerAccolade(accoladeManager.GetAccoladeForPlayer(currentPlayers[i]));
            }
        }
    }

    public bool ShouldRepositionRef()
    {
        return shouldSetRefEndOfMatchPosition;
    }
}
