using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//unified base class for all game modes to use
public class rwGameMode : MonoBehaviour {

    //important prefabs, assigned via inspector
    [Tooltip("prefab containing our win condition for this mode")]
    public GameObject winConditionPrefab;
    [Tooltip("prefab containing our score keeper for this mode")]
    public GameObject scoreKeeperPrefab;
    [Tooltip("Prefab of the RefBot to spawn")]
    public GameObject refBotPrefab;
    [Tooltip("prefab containing our deck 'o cards")]
    public GameObject slapDeckPrefab;

    [Tooltip("Object that contains scores and game-status indicator")]
    public GameObject scoreBarPreafb;
    protected rwUIScoreBar scoreBar;
    
    //sprites that explain how to play the mode
    public List<Sprite> howToSprites;

    //description of the mode
    public string modeDescription;

    //name of the mode, for displaying type of mode being played
    [Tooltip("name of the mode (used to get the profile)")]
    public string modeName;

    //Profile of the mode
    public rwModeProfile profile;

    //our starting state
    [Tooltip ("Starting game state")]
    public rwGameState startState;

    //(optional) win state
    [Tooltip("a little bit of speical logic, if a round is over this is the state to enter")]
    public rwGameState roundOverState;

    [Tooltip("a little bit of speical logic for if we end a game tied")]
    public rwGameState drawState;

    //our logical field
    public rwFeildObj gameField;

    //our state
    protected rwGameState currentState;
    protected bool ModeHasBegun { get { return bHasAwoken && bHasStarted && bModeStarted; } }
    protected rwRefBot RefBot { get { return refBot; } }

    //the game-specific win condition
    [Tooltip("actual win condition")]
    private rwWinCondition winCondition;

    //simply stores balls that will be checked against to set up the feild
    [Tooltip("list of balls that are allowed in this game mode")]
    public List<GameObject> ballTypes;

    //stores the cards & ids present in our deck
    [HideInInspector]
    public List<string> allowedCards;

    //a list of maps that are allowed for this gamemode
    [HideInInspector]
    public List<string> allowedMaps;

    //stores the rules and their position in
    [HideInInspector]
    public List<string> defaultRuleTypes;
    [HideInInspector]
    public List<string> defaultRuleValues;
    [Tooltip("list of default rules that are on setup")]
    private Dictionary<string, string> defaultRuleset = new Dictionary<string, string>();

    //a list of settings that this game mode wants to adjust
    [Tooltip("List of custom settings this game supports")]
    public List<rwGlobalSettings> gameSettings = new List<rwGlobalSettings>();

    //static instance of this
    private static rwGameMode instance;

    //holds refrences to our canvases
    private Canvas gameCanvas;
    private rwMainCanvas logicCanvas;

    //holds a refrence to our score manager
    private rwScoreKeep scoreKeep;

    //holds a refrence to our deck we're using
    private rwSlapDeck slapDeck;

    //holds a refrence to our RefBot
    private rwRefBot refBot;

    //spawn manager
    private rwSpawnController spawnController;

    //holds our player prefabs
    public GameObject playerObj;
    public GameObject playerAIObj;
    public GameObject teamManagerPrefab;

    //the amount of time the game lasts
    [Tooltip("Max game time (in seconds)")]
    public float maxGameTime = 120f;

    [Tooltip("Max score the game can have before it completes")]
    public int scoreGoal = 15;

    [Tooltip("If true, players will not auto-respawn after death")]
    public bool shouldBlockPlayerRespawn;
    
    [Tooltip("How long after a player dies do we respawn them")]
    public float playerRespawnPostDeathTime = 1f;

    [Tooltip("How far from 0,0,0 the ref bot spawns")]
    public Vector3 refBotSpawnOffset = new Vector3(0, 10, -20);

    [Tooltip("How many teams are allowed in this gametype?")]
    public int numTeamsAllowed = 2;

    //tracks the status of our mode
    private bool bModeStarted = false;
    private bool bHasStarted = false;
    private bool bHasAwoken = false;
    
    //tracks if the last end round cleanup was done
    protected bool bHasCompletedEndRoundCleanup = false;

    //used to allocate entrys for indicators
    protected List<rwBallLoc> ballIndicators = new List<rwBallLoc>();
    protected List<rwPlayerLoc> playerIndicators = new List<rwPlayerLoc>();
    protected int lastValidInterestIndex = 0;

    //prefabs for speech bubbles in UI
    public GameObject speechBubblePrefabBig;
    public GameObject speechBubblePrefabSmall;

    //round tracking for stats
    private int round = 0;

    //keeps us from trying to spawn cards after round over
    private int globalSpawnCardCallbackID;

    protected bool isInSuddenDeath = false;

    //lists of game objects that are usable
    protected List<rwBase> rwObjectsActive = new List<rwBase>();

    protected List<Vector3> interestPoints = new List<Vector3>(); 

    //window of how long we can wait for a card spawn
    [Tooltip("Range, in seconds, between card spawns (if cards haven't spawned in a hot second)")]
    public Vector2 cardSpawnTimer = new Vector2(5, 15);
    
    //cached ticker variables
    public Color ballIndicatorTextColor = new Color(0.95f, 0.89f, 0.25f, 1f);
    public Vector3 uiTickerPositionOrigin = new Vector3(0, 0.5f, 0);
    public float uiTickerHorizontalSpacing = 0.06f;
    public Vector2 uiTickerPivot = new Vector3(0.5f, 1f);

    //the gravity modifier we want to apply
    [Range(0.5f, 2)]
    private float gravityMod = 1.0f;

    //This doesn't do what the naming convention suggests
    //Mod is set between 0.5 and 2
    //0.5-1=slower 1-2=faster than normal
    [Range(0.5f, 2)]
    private float playerSpeedMod = 1f;

    //see above
    [Range(0.5f, 2)]
    private float jumpMod = 1f;

    private bool useMods = true;

    private float playerRespawnDelay = 0.0f;

    private float ballWeightMod = 1f;

    [Range(0.5f, 2)]
    private float modSpawnMod = 1f;

    public float GravityMod { get { return gravityMod; } protected set { gravityMod = value; ApplyAllSettings(); } }
    public float PlayerSpeedMod { get { return playerSpeedMod; } protected set { playerSpeedMod = value; ApplyAllSettings(); } }
    public float JumpMod { get { return jumpMod; } protected set { jumpMod = value; ApplyAllSettings(); } }
    public bool UseMods { get { return useMods; } protected set { useMods = value; ApplyAllSettings(); } }
    public float RespawnDelay { get { return playerRespawnDelay; } protected set { playerRespawnDelay = value; ApplyAllSettings(); } }
    public float BallWeightMod { get { return ballWeightMod; } protected set { ballWeightMod = value; ApplyAllSettings(); } }
    
    //Initial game setup
    private void Awake() {
        OnAwake();
    }

    //Used to perform game updates (basically start the game)
    private void Update() {
        OnUpdate();   
    }

    //the card timer outlives the mode, so stop it when the scene goes
    private void OnDestroy() {
        rwPersistanceManager.Instance.GetTimerManager().ClearTimerByID(globalSpawnCardCallbackID);
    }

    //Advaces the round counter
    //this is useful for data tracking
    protected virtual void IncrementRound() {
        round++;

        for (int i = 0; i < scoreKeep.teams.Count; i++) {
            rwTeam team = scoreKeep.teams[i];
            for (int j = 0; j < team.PlayerCount; j++) {
                if (team.GetPlayerByIndex(j).HasCurrentPlayer) {
                    team.GetPlayerByIndex(j).CurrentPlayer.PerformEventReaction(PlayerEventReactionType.ROUND_OVER);
                }
            }
        }
    }
    
    //### Update and game phase things ###

    //called every update
    protected virtual void OnUpdate() {
        //if we've actually got a game ready to go start hitting state updates
        //state updates are how we move through our game states
        if (bModeStarted) {
            if (currentState && currentState.CurrentStatus == rwGameStateStatus.Inactive) {
                ActivateCurrentState();
            }
        }
        //else, we haven't got managers found yet, try and execute game sety-up logic
        else {
            ModeStart();
        }
    }
    
    //called when we actually start the game from awake (before we're in a valid modestart state)
    protected virtual void OnStart() {

        //only perform our startup tasks once
        if (!bHasStarted) {
            //set our instance to ourself
            instance = this;

            //used to make sure we can make state changes in our interrupt state
            currentState = startState;

            //used to set up mode configs later
            profile = rwStaticLoading.GetModeProfile(modeName);
            SpawnManagers();

            bHasStarted = true;
        }
    }

    //called when we are created from scene loading (prior to start)
    protected virtual void OnAwake() {

        //needed for setting up the game field
        gameField = FindObjectOfType<rwFeildObj>();

        //Same as the start we only check this the first time
        if (!bHasAwoken) {
            instance = this;
            bHasAwoken = true;
        }
    }

    //Called on start to spawn in the managers and set them up
    protected virtual void SpawnManagers() {
        spawnController = FindObjectOfType<rwSpawnController>();

        //We need to update if we're on M.P.R so our sm can grab player saves correctly
        rwPersistanceManager.Global().Suspend(false);

        //create our deck and get a refrence
        GameObject deckObj = rwStaticLoading.InstantiateInPool(rwPoolType.MANAGERS, slapDeckPrefab);
        
        slapDeck = deckObj.GetComponent<rwSlapDeck>();

        //all decks load from slap deck, so it must know who it's allowed to spawn
        slapDeck.LoadAndSetDeck(allowedCards);

        //set up the rule set
        defaultRuleset.Clear();
        for (int i = 0; i < defaultRuleTypes.Count; i++) {
            defaultRuleset.Add(defaultRuleTypes[i], defaultRuleValues[i]);
        }
        rwPersistanceManager.Global().ruleMaster.SetDefaultRuleset(defaultRuleset);

        //handles spawning, scoring and matching event types
        rwPersistanceManager.Global().ruleMaster.RegisterAndSetRules();

        //score manager
        CreateScorekeep();

        //UI manager holds the ui display logic
        logicCanvas = FindObjectOfType<rwMainCanvas>();
        gameCanvas = logicCanvas.GetComponent<Canvas>();

        //calls our win condition from the profile
        GameObject winObject = rwStaticLoading.InstantiateInPool(rwPoolType.MANAGERS, winConditionPrefab, Vector2.zero, Quaternion.identity);

        winObject.transform.SetParent(gameCanvas.transform);
        winObject.GetComponent<RectTransform>().anchoredPosition = logicCanvas.GetCanvasAnchorPos(Vector3.zero + Vector3.up * 15f);

        winCondition = winObject.GetComponent<rwWinCondition>();

        //gets our values ready to be replaced by profile data
        winCondition.SetInitialMaxScoreAndTime(maxGameTime, scoreGoal);
        winCondition.scoreKeep = scoreKeep;

        //spawn-in the refBot
        SpawnRefBot();

        CreateAllTeams();
    }

    //called by update, sets us up to start spawning items and showing the game board
    //will keep trying until managers are activated
	protected bool ActivateCurrentState()
    {
        currentState.stateEndedDelegate += OnStateEnded;
        return currentState.ActivateState(this);
    }

    //Replacement for UpdateModeStart

    //Checks if score keepr and deck are done setting up
    //If they are, move to bModeSuccessfulyStarted so we know setup is done
    //in a future replacement we can do a counter of events to check through here
    //and implicitly make this bettter. In reality this is just decouple loading of assets
    protected virtual void ModeStart() {

        //have our board start up the scoring type we found
        gameField.LoadFeildProfile();

        rwPersistanceManager.Global().SetInputToGameLayer();

        if (ScoreKeeper.HasGottenReferences()) {
            bModeStarted = true;
            ScoreKeeper.SetBallTypes(ballTypes);
            rwPersistantPlayerManager.Instance.NotifyPersitantPlayersOfGameSetupComplete();

            rwFanBotCoordinator coordinator = rwFanBotCoordinator.Instance;
            if (coordinator) {
                coordinator.SetDefaultSplit();
                coordinator.UpdateFanColors();
            }
        }
    }

    //creates our score keeper and sorts out dependencies
    protected virtual void CreateScorekeep() {
        GameObject scoreObject = rwStaticLoading.InstantiateInPool(rwPoolType.MANAGERS, scoreKeeperPrefab, Vector3.zero, Quaternion.identity);
        scoreKeep = scoreObject.GetComponent<rwScoreKeep>();

        if (scoreKeep) {
            scoreKeep.deck = slapDeck;

            SpawnController.scoreKeep = scoreKeep;
            scoreKeep.spawnController = SpawnController;
        }
        else {
            Debug.LogError("Could not find or create scorekeep");
        }
    }

    //Sets up teams for each of our ticker boards in our game
    //Kind of complex, generally represents the genericness of each mode
    //using a spawn manager, score keep, assigning players roster/trackers
    protected virtual void CreateTeam(int teamId, int teamIndex) {

        if(!rwStaticLoading.HasTeamSlot(gameField.FeildName, teamIndex)) {
            Debug.LogErrorFormat("We don't have a team slot {0} for {1}", teamIndex, gameField.FeildName);
            return;
        }
        
        GameObject teamObj = rwStaticLoading.InstantiateInPool(rwPoolType.MANAGERS, teamManagerPrefab, rwStaticLoading.GetTeamGoalLocation(this.gameField.FeildName, teamIndex));

        rwTeam team = teamObj.GetComponent<rwTeam>();
        team.scorekeep = ScoreKeeper;
        team.spawner = this.spawnController;
        
        //get our teamProfile
        team.SetProfile(rwStaticLoading.GetTeamProfile(teamId));
        //create our versus scoretype
        
        ScoreKeeper.AddTeam(team);

        //look at current players, see who belongs to this team
        List<rwPlayerPersistance> currentPlayers = rwPersistantPlayerManager.Instance.GetCurrentPlayers();
        for (int i = 0; i < currentPlayers.Count; i++) {
            if (currentPlayers[i].CurrentTeamID == team.TeamId) {
                team.AddPlayerPersistance(currentPlayers[i]);
            }
        }
        //repeat for AI
        List<rwPlayerPersistance> currentAI = rwPersistantPlayerManager.Instance.GetCurrentAIPlayers();
        for (int i = 0; i < currentAI.Count; i++) {
            if (currentAI[i].CurrentTeamID == team.TeamId) {
                team.AddPlayerPersistance(currentAI[i]);
            }
        }
        
        Debug.LogFormat("Created team: {0} index {1}", team.TeamName, teamIndex);

    }

    //Creates a team with just a team name and a preferred index 
    protected virtual void CreateTeam(string teamName, int teamIndex) {

        if (!rwStaticLoading.HasTeamSlot(gameField.FeildName, teamIndex)) {
            Debug.LogErrorFormat("We don't have a team slot {0} for {1}", teamIndex, gameField.FeildName);
            return;
        }

        GameObject teamObj = rwStaticLoading.InstantiateInPool(rwPoolType.MANAGERS, teamManagerPrefab, rwStaticLoading.GetTeamGoalLocation(this.gameField.FeildName, teamIndex));

        rwTeam team = teamObj.GetComponent<rwTeam>();
        team.scorekeep = ScoreKeeper;
        team.spawner = this.spawnController;
        
        team.SetProfile(rwStaticLoading.GetTeamProfileByName(teamName));

        ScoreKeeper.AddTeam(team);

        Debug.LogFormat("Created team: {0} index {1}", team.TeamName, teamIndex);

    }

    //spawns and sets up the scorebar
    protected void CreateScoreBar() {
        if (scoreBarPreafb != null) {
            GameObject barObj = rwStaticLoading.InstantiateInPool(rwPoolType.UI, scoreBarPreafb, gameCanvas.transform);
            scoreBar = barObj.GetComponent<rwUIScoreBar>();

            scoreBar.SetPositionFromNormalized(uiTickerPositionOrigin);
        }
    }
    
    protected virtual void CreateGameStateUI() {
        CreateScoreBar();
        for (int i = 0; i < scoreKeep.teams.Count; i++) {
            scoreKeep.teams[i].AssignScoreUI(scoreBar.GetFreeTicker());
        }
    }
    
    
    //creates all teams, used for setup on game start
    protected virtual void CreateAllTeams() {

        //The preference is to create versus teams 1 per model
        //uses the current ai/player lists to determine which models exist and are pointed to which team id
        List<int> currentActiveTeams = rwPersistantPlayerManager.Instance.GetTeamListFromCurrentPlayers();

        //first we need to get at least our minimum team count
        //we get it if we don't have enough
        if (currentActiveTeams.Count < GetMinimumTeamCount()) {
            for (int i = currentActiveTeams.Count; i < GetMinimumTeamCount(); i++) {
                //get a unused team id
                int unusedTeamID = ScoreKeeper.GetUnusedTeamID(currentActiveTeams);

                //if we actualy got it
                if (unusedTeamID >= 0) {
                    //add it as acbtive team
                    currentActiveTeams.Add(unusedTeamID);
                }
            }
        }

        //sort teams in asending order
        currentActiveTeams.Sort();

        //loop through and add teams
        for (int i = 0; i < currentActiveTeams.Count; i++) {

            //if we don't already have the team
            if (!ScoreKeeper.HasTeamWithID(currentActiveTeams[i])) {
                CreateTeam(currentActiveTeams[i], i);
            }
        }

        //create UI based on how many teams we have
        CreateGameStateUI();
    }
    
    //is obsolete, just for debugging if we start the game bypasing the mainmenu
    protected virtual void DebugSpawnTeams() {
    }

    //makes sure that we've got something proper for the acievements
    protected virtual void CheckGameStartAch() {
        if (rwPersistanceManager.PlayerManager.GetInGameCount() == 1) {
            rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_FUN_FOR_ONE);
        }
    }

    protected virtual void StoreGameStats() {
        rwPersistanceManager.GetSDM().GetGlobalStats(OnGlobalStatsReceived);
    }

    //parlay or stats over to our data store owner
    public virtual void OnGlobalStatsReceived(bool succeeded, rwJSONObj globalStats) {
        
        if (!succeeded) {
            return;
        }

        //gather our play counts type things
        string modeKey = rwGlobalSaveData.GetAsPlayCountKey(modeName);
        int modeCount = globalStats.GetAsInt(modeKey);
        globalStats.SetAsInt(modeKey, ++modeCount);

        //get the names of all our models and add those up too.
        List<string> modelnames = rwStaticLoading.GetLoadedModelNames();
        List<rwPlayerPersistance> currentPlayers = rwPersistanceManager.PlayerManager.GetCurrentPlayers();

        for (int i = 0; i < currentPlayers.Count; i++) {
            string currentModelKey = rwGlobalSaveData.GetAsPlayCountKey(modelnames[currentPlayers[i].ModelIndex]);
            int currentModelCount = globalStats.GetAsInt(currentModelKey);
            globalStats.SetAsInt(currentModelKey, ++currentModelCount);
        }

        rwGlobalSaveData.CheckSaveDataForAch(globalStats);

        //now save the data back for consistency
        rwPersistanceManager.GetSDM().SaveFile(globalStats);

    }

    public virtual void CheckGameEndAch() {
        if (numTeamsAllowed > 1 && ScoreKeeper.TeamsUnbalanced() && ScoreKeeper.GetMaxTeamSizeDifference() >= 2 &&
            ScoreKeeper.GetLowTeam().GetFirstPlayer().GetEventGameTotal(rwEventType.WIN) > 0) {
            rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_STR8_UP_SAVAGE);
        }
    }

    protected void CheckEndOfRoundAch() {
        //check bot overkills
        List<rwPlayerPersistance> currentPlayers = rwPersistanceManager.PlayerManager.GetCurrentPlayers();
        for (int i = 0; i < currentPlayers.Count; i++) {
            int actualBotKills = ScoreKeeper.GetPlayerScoreSummary(currentPlayers[i].PlayerID, round, rwScoreType.DOGBALL_SCORE);
            if (actualBotKills >= rwPersistanceManager.Achievements.GetCountFor(pcAchievements.ACH_BOTS_BEST_FRIEND)) {
                rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_BOTS_BEST_FRIEND);
            }
        }
    }

    //### GETTERS ###
    public bool IsInSuddenDeath { get { return isInSuddenDeath; } }
    public rwSlapDeck Deck { get { return slapDeck; } }
    public int Round { get { return round; } }
    public rwScoreKeep ScoreKeeper { get { return scoreKeep; } }
    public rwMainCanvas GameCanvas { get { return logicCanvas; } }
    public rwWinCondition WinCondition { get { return winCondition; } }
    public rwSpawnController SpawnController { get { return spawnController; } }
    public rwTicker Ticker { get { return gameField.Ticker; } }
    public rwGameState CurrentState { get { return currentState; } }
    public virtual rwEventType ScoreType { get {return rwEventType.SCORE; } }

    public virtual string GetModeType() {
        return "Teams";
    }

    public virtual int GetModeDifficulty() {
        return 1;
    }


    //Should always be able to move through our game state quickly if our state hits up.
    public void SkipCurrentState() {
        currentState.SkipState();

    }

    //Gets the speech bubble the state wants
    public GameObject GetSpeechBubblePrefab() {
        if (currentState.ShouldUseSmallSpeechBubble()) {
            return speechBubblePrefabSmall;
        }
        return speechBubblePrefabBig;
    }

    protected virtual string HumanReadableModeName {
        get {
            return "Victoryball";
        }
    }

    //called by objects that have rwBase to set us up when we start appearing for inspecific tracking
    public void AddActiveObject(rwBase obj) {
        if (!rwObjectsActive.Contains(obj)) {
            rwObjectsActive.Add(obj);
        }
        else {
            Debug.LogError("Trying to add object we're already tracking");
        }
    }

    //called by objects that are deactivating to remove them from active status
    public void RemoveActiveObject(rwBase obj) {
        if(rwObjectsActive.Contains(obj)) {
            rwObjectsActive.Remove(obj);
        }
    }

    //called by our states that care about whether the end round cleanup is done
    //when states use this, they must come back to set the bool to false
    public bool NeedEndRoundCleanup() {
        return !bHasCompletedEndRoundCleanup;
    }

    //virtual function that can be implemented differently for each mode if they want more robust end round cleanup
    public virtual void DoEndRoundCleanUp() {}

    //blueplane over when we need to start over
    public virtual void ResetAllRules() {

        for (int i = 0; i < defaultRuleValues.Count; i++) {
            rwPersistanceManager.Global().ruleMaster.SetActivateTemplate(defaultRuleValues[i], 0f);
        }

    }

    public virtual void SpawnRefBot() {
        if (refBotPrefab) {
            GameObject refBotObj = rwStaticLoading.InstantiateInPool(rwPoolType.MANAGERS, refBotPrefab, refBotSpawnOffset);
            refBot = refBotObj.GetComponent<rwRefBot>();
        }
        else {
            Debug.LogErrorFormat("No Ref Bot Prefab set for game mode {0}", gameObject.name);
        }
    }
    public rwTeam GetTeamByID(int teamID) {
        return scoreKeep.GetTeamById(teamID);
    }

    public int GetTeamIndex(rwTeam team) {
        return scoreKeep.GetTeamIndex(team.TeamId);
    }

    public virtual int AssignDropInPlayerToTeam(int playerId) {
        //we don't check the team of the incomming drop in player
        //just for now, we always want some kind of balance
        rwTeam teamToJoin = scoreKeep.GetLowTeam();
        teamToJoin.AddPlayerPersistance(rwPersistantPlayerManager.Instance.GetPersistanceFromId(playerId));

        return teamToJoin.TeamId;
    }
    
    
    public rwTeam GetTeamByIndex(int teamIndex) {
        if (teamIndex < scoreKeep.teams.Count) {
            return scoreKeep.GetTeamList()[teamIndex];
        }

        Debug.LogErrorFormat("Could not find team at index {0}", teamIndex);

        return null;
    }

    //### State Functions ###
	
    //Called when we want to abort. Datatrackers will be unsubscribed from our state.
    public void OnStateEnded() {

        //unsubscribe from our current
        currentState.stateEndedDelegate -= OnStateEnded;

        //all datatrackers must clean themselves up once the state has ended
        rwGameState nextState = currentState.GetNextState();

        //possible to have a bad next state
        if (nextState) {
            currentState = nextState;
            if (!ActivateCurrentState()) {
                Debug.LogErrorFormat("COULD NOT ACTIVATE STATE {0}", currentState.name);
            }
        }
        else {
            Debug.LogWarningFormat("COULD NOT FIND ANY NEXT STATE AFTER {0}", currentState.name);
            currentState = null;
        }
    }

    //Called by an outside source to move the game forward
    public void StartGameMode() {

        rwPersistanceManager.PlatformServices.SetRichPresence(HumanReadableModeName);
        

        OnStart();
    }

    //Moves us from the gameover state into a draw for game modes with ties, or OnGameEnded for those that can't
    public bool OnGameOver() {

        bool original = false;

        //if the mode has draws and we're not in single player
        if (winCondition.IsGameTied() && drawState != null && rwPersistanceManager.PlayerManager.GetInGameCount() > 1) {

            //advance round because we're not actually exiting
            IncrementRound();
            CurrentState.InterruptWith(drawState);
            

        }
        else {
            original = true;

            //normal end
            rwPersistanceManager.Instance.GetTimerManager().ClearTimerByID(globalSpawnCardCallbackID);
            //let players die
            List<rwPlayerPersistance> playerPersistance = rwPersistanceManager.Instance.GetPlayerManager().GetCurrentPlayers();
            for (int i = 0; i < playerPersistance.Count; i++) {
                playerPersistance[i].ShouldBlockAutoRespawn = true;
            }
        }
        
        return original;

    }
    public virtual int GetAllowedTeamCount() {
        return numTeamsAllowed;
    }

    public virtual int GetMinimumTeamCount() {
        return 2;
    }

    //used to restrict or reinforce mode specific rules on how teams should behave
    //used in conjuction with 'can play this mode' checks and the team selection
    public virtual List<rwTeamProfile> GetAllowedTeams() {
        List<rwTeamProfile> allTeams = rwStaticLoading.GetAllTeamProfiles();
        
        //get teams that are up to the alloted amount
        allTeams.RemoveRange(GetAllowedTeamCount(), allTeams.Count - (GetAllowedTeamCount()));

        //we're only allowed player teams in this mode
        //kind of hate this double loop
        //could be simpler by removing each other index
        for (int i = allTeams.Count - 1; i >= 0; i--) {
            if (allTeams[i].isPlayerTeam == false) {
                allTeams.RemoveAt(i);
            }
        }

        return allTeams;
    }

    //Static function to find out which mode is currently running for states and events to query
    public static rwGameMode Instance {
        get {
            return instance;
        }
    }

    public void SetRefBotDisplayObjective(bool shouldDisplay) {
        if (RefBot) {
            RefBot.SetObjectiveVisible(shouldDisplay);
        }
    }

    //load a gameover round that may be special for the game mode
    public virtual void EndRound() {

        CheckEndOfRoundAch();

        //if we're set for a team to blow up and didn't already sudden death
        if (ScoreKeeper && rwSettingsManager.Settings.BlowUpLosingTeam && !isInSuddenDeath && ScoreKeeper.scoreHistory.Count > 0) {
            
            //blow up whoever isn't the last team to score
            //this always ends in one team though because you can level the field if you score one back
            rwScoreHistoryEntry lastScore = ScoreKeeper.scoreHistory[ScoreKeeper.scoreHistory.Count - 1];

            for (int i = 0; i < ScoreKeeper.teams.Count; i++) {
                //score increased and this team didn't score, or score decreased and this team did score
                if ((ScoreKeeper.teams[i].TeamId != lastScore.scoringTeamID && lastScore.scoreDelta >= 0) ||
                    (lastScore.scoreDelta <= 0 && ScoreKeeper.teams[i].TeamId == lastScore.scoringTeamID)) {
                    ScoreKeeper.BlowUpTeam(ScoreKeeper.teams[i].TeamId);
                }
            }
        }
        //if camera is going around with scripted events - we want to see the action
        //handles a case in blows-stuff when we end the game due to a round made over
        if (rwCamera.ActiveInstance) {
            rwCamera.ActiveInstance.SetRailTracking(false);
        }

        if(roundOverState != null && !CurrentState.IsBeingInterrupted() && !WinCondition.IsGameOver()) {

            //change the round for elimination purposes
            IncrementRound();

            bHasCompletedEndRoundCleanup = false;

            CurrentState.InterruptWith(roundOverState);
        }
    }

    public bool HasScoreHistory() {
        return scoreKeep.scoreHistory.Count > 0;
    }

    public virtual string GetRoundOverString() {
        string returnString = "Round Complete";

        bool old = ScoreKeeper.IsLatestScoreHistoryOld();
        rwScoreHistoryEntry lastScore = ScoreKeeper.LastScoreHistory();

        if (!old && ((lastScore.scoredOnSelf && lastScore.scoreDelta >= 1) ||
            (!lastScore.scoredOnSelf && lastScore.scoreDelta < 0))) {
            returnString = rwGlobal.GetRandomPhrase(ScoreKeeper.GetRuleAdjustedPhraseType("bad"));
        }
        //else we want to switch to "good" message
        else if (!old && ((!lastScore.scoredOnSelf && lastScore.scoreDelta >= 1) ||
            (lastScore.scoredOnSelf && lastScore.scoreDelta < 0))) {
            returnString = rwGlobal.GetRandomPhrase(ScoreKeeper.GetRuleAdjustedPhraseType("good"));
        }
        else {
            returnString = rwGlobal.GetRandomPhrase(ScoreKeeper.GetRuleAdjustedPhraseType("neutral"));
        }

        return returnString;

    }

    public virtual Color GetRoundOverColor() {
        Color returnColor = Color.white;
        bool old = ScoreKeeper.IsLatestScoreHistoryOld();
        rwScoreHistoryEntry lastScore = ScoreKeeper.LastScoreHistory();

        if (!old) {
            rwTeam possibleTeam = ScoreKeeper.GetTeamById(ScoreKeeper.GetTeamIdFromPlayerId(lastScore.playerId));
            if (possibleTeam) {
                returnColor = possibleTeam.GetTeamColor(0);
            }
        }

        return returnColor;
    }

    //Function to move us from the mode confirmation screen to the "game loading" part
    
    public virtual void StartPressed() {
        currentState.StartPressed();
    }

    //Attempts to handle a "superman" style respawn - this shouldn't be used to spawn incorrect players
    public virtual void SpawnPlayer(int playerID, float delay = 0) {

        rwPlayerPersistance persistance = null;

        //try to get our new team

        int teamId = ScoreKeeper.GetTeamIdFromPlayerId(playerID);
                
        //if we didn't get a team, we need to try and make one on the fly
        //might be hacky
        if (teamId < 0) {
            teamId = AssignDropInPlayerToTeam(playerID);
                        
        }

        //now we've got a team - let's try and find out who the player is

        rwTeam team = scoreKeep.GetTeamById(teamId);
        if (team.GetRosterPlayerById(playerID) == null) {
            persistance = team.GetPersistantPlayerById(playerID);
        }

        if (persistance != null) {

            SpawnPlayer(persistance, PlayerSpawnCallback, delay);
            persistance.SetIsInGame(true);

        }
        else {
            Debug.LogFormat("Could not find matching player id #{0} to any existing team (Claimed team id of {1})", playerID, teamId);
        }
    }

    //used for spawning AI without overwhelim changes to the playerdata
    public void SpawnPlayer(rwPlayerPersistance persistance, rwSpawnController.SpawnCallback callback, float delay = 0) {
        Debug.LogFormat("{0} IS SPANWING PLAYER {1}", gameObject.name, persistance.PlayerID);
        spawnController.SpawnPlayer(playerAIObj, persistance, callback, delay + playerRespawnDelay);
    }

    //exists in case the mode want's to make changes to spawning along with the default
    public virtual void PlayerSpawnCallback(GameObject playerObj) {
        rwPlayer playerC = playerObj.GetComponent<rwPlayer>();
        rwTeam newTeam = scoreKeep.GetTeamById(scoreKeep.GetTeamIdFromPlayerId(playerC.playerId));              
        
        //team might not exist yet - we want to safely skip this until we get the right team
        if (newTeam) {
            newTeam.AddRosterPlayer(playerC);
            playerC.team = newTeam;
            playerC.SetColors(newTeam.GetTeamColors());
        }

        SetUpPlayerIndicator(playerC);

    }

    public virtual void SetUpPlayerIndicator(rwPlayer inPlayer, bool forceNew = false) {

        //sanity check if we should even try to find a free one
        if (!forceNew) {
            //try and spawn from the cached list
            for (int i = 0; i < playerIndicators.Count; i++) {
                if (!playerIndicators[i].HasLinkedTranslator) {

                    playerIndicators[i].SetLinkedTranslator(inPlayer.playerIndicator);

                    inPlayer.SetUIPositionIndicator(playerIndicators[i]);

                    playerIndicators[i].SetIndicatorVisibility(true);

                    return;
                }
            }
        }

        GameObject tickerObj = rwStaticLoading.InstantiateInPool(rwPoolType.MANAGERS_UI, rwPersistanceManager.Instance.playerIndicatorPrefab, gameCanvas.transform);

        rwPlayerLoc store = tickerObj.GetComponent<rwPlayerLoc>();
        playerIndicators.Add(store);
        store.SetIndicatorVisibility(true);

        //send a vector to our position finding algorithm
        store.SetLinkedTranslator(inPlayer.playerIndicator);

        inPlayer.SetUIPositionIndicator(store);

        store.SetIndicatorVisibility(false);

    }

    //called by the ref to see if a player died
    //we respawn them. Players that go more than one death from an elim window pop are skipped
    //this will avoid the scenario of endlessly spawning the same player
    public virtual void OnPlayerDied(int playerId) {
        rwTeam attemptedToGetTeam = ScoreKeeper.GetTeamById(ScoreKeeper.GetTeamIdFromPlayerId(playerId));
        if (attemptedToGetTeam) {
            rwPlayerPersistance persistnace = attemptedToGetTeam.GetPersistantPlayerById(playerId);
            if(!shouldBlockPlayerRespawn && !persistnace.ShouldBlockAutoRespawn && persistnace.IsInGame) {
                SpawnPlayer(playerId, playerRespawnPostDeathTime);
            }
        }
    }

    //Called in update - returns a location for the refbot to go to in accordance to game state
    public virtual Vector3 GetRefTargetLocation(Vector3 currentRefLoc, float hoverHeight) {
        //execute a basic vector
        Vector3 returnVec = Vector3.zero + Vector3.up * hoverHeight;

        //check to see if we've got a ball
        if (currentState && currentState.WantsRefPositionOverride()) {
            returnVec = currentState.RefPositionOverride(currentRefLoc, hoverHeight);
        }
        else if (ScoreKeeper.balls.Count > 0) {
            //only got 1 at time of writing
            rwBall ball = Instance.ScoreKeeper.balls[0];
            returnVec = ball.transform.position + Vector3.up * hoverHeight;
        }

        return returnVec;
    }

    public virtual Quaternion GetRefTargetRotation(Quaternion currentRefRot) {
        Quaternion returnQuat = currentRefRot;

        if (currentState && currentState.WantsRefPositionOverride()) {
            returnQuat = currentState.RefRotationOverride(currentRefRot);
        }

        return returnQuat;
    }

    public virtual void BallSpawnCallback(rwBall ballObj) {

        for (int i = 0; i < ballIndicators.Count; i++) {
            if (!ballIndicators[i].HasLinkedTranslator) {
                ballIndicators[i].SetLinkedTranslator(ballObj.UITranslator);
                ballObj.SetUIPositionIndicator(ballIndicators[i]);
                ballObj.PhysicsController.ModMass(BallWeightMod);
                return;
            }
        }

        GameObject tickerObj = rwStaticLoading.InstantiateInPool(rwPoolType.MANAGERS_UI, rwPersistanceManager.Instance.ballIndicatorPrefab, gameCanvas.transform);

        rwBallLoc store = tickerObj.GetComponent<rwBallLoc>();
        ballIndicators.Add(store);

        store.SetIndicatorVisibility(false);

        //load text
        store.indicatorText.ChangeText("BALL");
        store.indicatorText.ChangeColor(ballIndicatorTextColor);

        store.SetLinkedTranslator(ballObj.UITranslator);
        ballObj.SetUIPositionIndicator(store);

        ballObj.PhysicsController.ModMass(BallWeightMod);

    }
    //this will be called by a reference to our ball spawn manager
    //this will allow us to create UI elements and work with the UI
    public virtual void BallDestroyedCallback(rwBall ballObj) {
        
        //catch if this ball has an indicator already
        for (int i = 0; i < ballIndicators.Count; i++) {
            if (ballIndicators[i].HasLinkedTranslator && ballIndicators[i].LinkedTranslator.HashID == ballObj.UITranslator.HashID) {

                ballIndicators[i].SetIndicatorVisibility(false);
                ballIndicators[i].ClearLinkedTranslator();
                ballObj.SetUIPositionIndicator(null);
                return;
            }
        }
    }

    //called whenever a player is destroyed - mostly for data tracking purposes
    public virtual void OnPlayerDestroyed(rwPlayer destroyedPlayer) { }


    //used to minipulate or track events that are happening in the game
    public virtual void OnEventTriggered(rwEventType inEvent, rwBase eventInstigator) { }

    //This is called when the game wants us to set the the game condition UI-like text
    public virtual void OnConditionTextChanged(string conditionText) {
        scoreBar.GameStatus.SetText(conditionText);
    }
   
    //Gets pushed or popped whenever we need
    public virtual void OnConditionColorPushed(Color pushColor) {
        scoreBar.GameStatus.PushColor(pushColor);
    }

    public virtual void OnConditionColorPopped() {
        scoreBar.GameStatus.PopColor();
    }
    
    //for when we want colored text
    public virtual void OnConditionTextColorPushed(Color newConditionTextColor) {
        scoreBar.GameStatus.PushColor(newConditionTextColor);
    }

    public virtual void OnConditionTextColorPopped() {
        scoreBar.GameStatus.PopColor();
    }

    //intened for prepping our manager for performing end of round/end of game tasks for an outside source
    public virtual void PrepForSuddenDeath() {
        shouldBlockPlayerRespawn = false;
        OnConditionTextChanged("--:--");
        OnConditionColorPushed(Color.red);
        isInSuddenDeath = true;

        //even spawn counts get pulled back by one
        for (int i = 0; i < ScoreKeeper.ballSpawnInfo.Count; i++) {
            if (ScoreKeeper.ballSpawnInfo[i].spawnCount % 2 == 0 && ScoreKeeper.ballSpawnInfo[i].spawnCount != 0) {
                ScoreKeeper.ballSpawnInfo[i].spawnCount--;
            }
        }

        ScoreKeeper.ClearAllBalls();
    }

    public bool HasRefBot() {
        return refBot != null;
    }

    //called by outside source to redirect the refbot to throw the card
    public void RefBotTossCard(rwSlapCard card) {
        if (refBot) {
            refBot.TossCard(card); 
        }
    }

    //directs the refbot to look at a position
    public void RefPointAtTeam(rwTeam team) {
        if (refBot) {
            refBot.PointAtTeam(team);
        }
    }

    //called by an oustide source we need to know where to spawn cards
    //defaults to teams treasure chest in place of refbots card release poq
    public virtual Vector3 GetCardSpawnLocation(rwTeam team) {
        
        if(refBot) {
            return refBot.GetCardReleasePoint();
        }

        //wouldn't this owuld be changed for other game modes?
        //We may to override this in derivative class to send it somewhere else
        //not all spawn locations are based on treasure spawns
        return team.GetTeamCentralLocation();
    }

    //miscellanious GUI calls
    public virtual void DrawMiscGUI() { }

    public Vector3 GetRandomPointOnField() {
        Vector3 returnPoint = transform.position;

        if (gameField) {
            returnPoint = gameField.GetRandomPointOnFeild();
        }

        return returnPoint;
    }

    public virtual bool ShouldDisplayDraw() {
        return true;
    }

    //called when an elimination occours - this is used to award player points or reset the player after elimination
    //can be used by derived modes if you have a variant that needs scoring
    //we are decieving the scoreTypes into eventTypes, which will be translated back into score types to get awarded on the score UI
    //to overhaul the userstats misleading values, we can look into this function
    public virtual void OnScore(rwPlayerPersistance scoreCausingPlayer, int scoreIncAmt, rwScoreType scoreType, params rwTeam[] teamsToScore) {

        bool bIncrementedPlayerTraitor = false;
        bool bIncrementPlayerCorrect = false;

        for (int i = 0; i < teamsToScore.Length; i++) {

            rwTeam selectedTeam = teamsToScore[i];

            rwScoreHistoryEntry addHistory;
            addHistory.scoreDelta = scoreIncAmt;
            addHistory.scoringTeamID = 0;
            addHistory.scoredOnSelf = false;
            addHistory.playerId = 0;
            addHistory.scoreType = scoreType;
            addHistory.roundScored = round;

            if (selectedTeam) {
                selectedTeam.AddScore(scoreIncAmt);
                addHistory.scoringTeamID = selectedTeam.TeamId;
            }


            if (scoreCausingPlayer) {
                addHistory.playerId = scoreCausingPlayer.PlayerID;
                //find out if we're a traitor
                rwTeam scoringPlayerTeam = GetTeamByID(scoreCausingPlayer.CurrentTeamID);
                if(selectedTeam.TeamId == scoringPlayerTeam.TeamId && scoreIncAmt > 0) {
                    bIncrementPlayerCorrect = true;
                }
                else {
                    addHistory.scoredOnSelf = true;
                    bIncrementedPlayerTraitor = true;
                }
            }
            else {
                rwEventType useType = scoreIncAmt > 0 ? rwEventType.BOT_KO : rwEventType.SCORE_OVERRIDE;
                addHistory.scoredOnSelf = scoreIncAmt > 0 ? true : false;
                //let everyone know about the MISDEEEEDDDDD!!!!
                for (int j = 0; j < selectedTeam.persistanceList.Count; j++) {
                    if (selectedTeam.persistanceList[j].IsInGame) {
                        selectedTeam.persistanceList[j].IncrementEvent(useType);
                    }
                }
            }

            Debug.LogFormat("Scoring {0} type", addHistory.scoreType);
            ScoreKeeper.AddScoreHistoryEntry(addHistory);
        }

        if (scoreCausingPlayer) {
            if (bIncrementPlayerCorrect) {
                Debug.LogFormat("Awarding player {0} type", rwGameMode.Instance.ScoreType);
                scoreCausingPlayer.IncrementEvent(rwGameMode.Instance.ScoreType);
            }

            if (bIncrementedPlayerTraitor) {
                scoreCausingPlayer.IncrementEvent(rwEventType.TRAITOR_SCORE);
            }
        }
    }

    //called by our states to spawn cards, will only be called
    //if the last spawn time is over our cardSpawnTimer window
    //calls itself back with regards to where the time window is supposed to be
    //this should stop cards from spawning if the game is not yet ready
    //might be best to not be orchestrated by a game state, but by some separate
    //timer
    public virtual void SpawnCards(float overdueTime) {

        //obtain timer manager
        rwGlobalTimerCallbackManager timerManager = rwPersistanceManager.Instance.GetTimerManager();

        //remove the existing call back
        timerManager.ClearTimerByID(globalSpawnCardCallbackID);

        //have our spawn control obj do our work for us
        ScoreKeeper.SpawnCards(overdueTime);

        //re-add a call back that's in the right window
        globalSpawnCardCallbackID = timerManager.AddGlobalTimerCallback(SpawnCards, UnityEngine.Random.Range(cardSpawnTimer.x , cardSpawnTimer.y) - overdueTime);
    }

    public virtual void StartRound() {
        if(round == 0) {
            CheckGameStartAch();
            StoreGameStats();
        }

        //in case we're starting it late and need to initalize the ball spawn info
        ScoreKeeper.StartRound();
        SpawnCards(0);
    }

    //Adds a point to the interest points list, replacing old points if we can as to not cause any garbage collection
    protected void AddInterestPoint(Vector3 point) {
        if (lastValidInterestIndex < interestPoints.Count - 1) {
            interestPoints[lastValidInterestIndex] = point;
            lastValidInterestIndex++;
        } else {
            interestPoints.Add(point);
            lastValidInterestIndex = interestPoints.Count - 1;
        }
    }

    
    public virtual List<Vector3> GetModeInterestPoints() {
        
        lastValidInterestIndex = 0;

        //first go through our active items
        for (int i = 0; i < ScoreKeeper.balls.Count; i++) {

            Vector3 pointToAdd = ScoreKeeper.balls[i].GetBallFocalPoint();
            AddInterestPoint(pointToAdd);

        }

        //go through our players and add their position to the interest points
        //macguffins and other items will be determined by mode drivetrains
        List<rwPlayerPersistance> players = rwPersistanceManager.Instance.GetPlayerManager().GetCurrentPlayers();
        for (int i = 0; i < players.Count; i++) {
            if (players[i].HasCurrentPlayer) {

                Vector3 pointToAdd = players[i].CurrentPlayer.transform.position;
                AddInterestPoint(pointToAdd);
            }
        }
        

        //only send n + 1 Vectors off to the camera to avoid finding mid point of points as 0
        return interestPoints.GetRange(0, lastValidInterestIndex);

    }

    //used by BPs like Paintball/ X-Wins to assess status in gameplay
    public virtual void LogKill(rwBase originator, rwCharacter killed) { }

    public virtual void LoadSettingsFromConfig() {

        //gets our json off the config based on mode
        rwJSONObj modeConfig = rwJSONUtils.GetJSON(string.Format("modes/{0}", modeName), true);

        if(modeConfig == null) {
            //set up new file
            modeConfig = rwJSONUtils.CreateJSONAt(string.Format("modes/{0}", modeName), true);
        }
        //now attempt to parse through and set variables or re-write a file

        maxGameTime = GetGameConfigSettingFloat(rwGlobalSettings.match_time, modeConfig, maxGameTime);
        playerSpeedMod = GetGameConfigSettingFloat(rwGlobalSettings.player_speed_mod, modeConfig, playerSpeedMod);
        jumpMod = GetGameConfigSettingFloat(rwGlobalSettings.jump_mod, modeConfig, jumpMod);
        gravityMod = GetGameConfigSettingFloat(rwGlobalSettings.gravity_mod, modeConfig, gravityMod);
        useMods = GetGameConfigSettingBool(rwGlobalSettings.mods_enabled, modeConfig, useMods);
        playerRespawnDelay = GetGameConfigSettingFloat(rwGlobalSettings.spawn_delay, modeConfig, playerRespawnDelay);
        ballWeightMod = GetGameConfigSettingFloat(rwGlobalSettings.ball_weight_mod, modeConfig, ballWeightMod);

        ApplyAllSettings();
    }

    //Takes in a json and the enum value and default value in order to parse through the/a config file
    protected float GetGameConfigSettingFloat(rwGlobalSettings value, rwJSONObj config, float defaultVal) {
        float realVal = defaultVal;
        string valueString = value.ToString();
        if (config.TryGetFloat(valueString, out realVal)) {
            //successful parse
            return realVal;
        }
        else {
            config.SetAsFloat(valueString, defaultVal);
            rwJSONUtils.SaveJSON(config);
            return defaultVal;
        }
    }

    //See float version - this is for bools
    protected bool GetGameConfigSettingBool(rwGlobalSettings value, rwJSONObj config, bool defaultVal) {
        bool realVal = defaultVal;
        string valueString = value.ToString();
        if (config.TryGetBool(valueString, out realVal)) {
            //successful parse
            return realVal;
        }
        else {
            config.SetAsBool(valueString, defaultVal);
            rwJSONUtils.SaveJSON(config);
            return defaultVal;
        }
    }

    //Should return values for what the mode can adjust
    public virtual List<rwGlobalSettings> GetGameSettings() {
        return gameSettings;
    }

    //takes the setting and adjusts it via some way the gamemode finds acceptable
    //returns the adjusted value of the seting
    public virtual float AdjustSetting(rwGlobalSettings setting, float adjustAmt) {

        //put our base value
        float retValue = 0;

        switch (setting) {

            case rwGlobalSettings.match_time:
                maxGameTime = Mathf.Clamp(maxGameTime + adjustAmt * 5, 20f, 600f);
                retValue = maxGameTime;
                break;
            case rwGlobalSettings.gravity_mod:
                gravityMod = Mathf.Clamp(gravityMod + adjustAmt * .1f, 0.1f, 4f);
                retValue = gravityMod;
                break;
            case rwGlobalSettings.player_speed_mod:
                playerSpeedMod = Mathf.Clamp(playerSpeedMod + adjustAmt * .1f, 0.1f, 6f);
                retValue = playerSpeedMod;
                break;
            case rwGlobalSettings.spawn_delay:
                playerRespawnDelay = Mathf.Clamp(playerRespawnDelay + adjustAmt * .1f, 0f, 5f);
                retValue = playerRespawnDelay;
                break;
            case rwGlobalSettings.mods_enabled:
                useMods = !useMods;
                retValue = useMods ? 1 : 0;
                break;
            case rwGlobalSettings.jump_mod:
                jumpMod = Mathf.Clamp(jumpMod + adjustAmt * .1f, 0.1f, 6f);
                retValue = jumpMod;
                break;
            case rwGlobalSettings.mod_spawn_time:
                modSpawnMod = Mathf.Clamp(modSpawnMod + adjustAmt * .1f, 0.1f, 6f);
                retValue = modSpawnMod;
                break;
            case rwGlobalSettings.ball_weight_mod:
                ballWeightMod = Mathf.Clamp(ballWeightMod + adjustAmt * .2f, 0.2f, 8f);
                retValue = ballWeightMod;
                break;
        }

        ApplyAllSettings();

        //send it back, we succeeded at our job
        return retValue;
    }

    //called when we load mods from profile, includes game nesessary global effects
    public virtual void ApplyAllSettings() {

        //there should be a lower gravity ceiling somewhere around here
        Physics.gravity = gravityMod * rwSettingsManager.Settings.BaseGravity;

        if (ScoreKeeper != null) {
            //adjusts all team settings
            List<rwTeam> gameTeams = ScoreKeeper.GetTeamList();

            Debug.LogFormat("Player speed mod is now is now: {0}", PlayerSpeedMod);
            for (int i = 0; i < gameTeams.Count; i++) {
                gameTeams[i].RecalcAllPlayerMods();
            }

            for (int i = 0; i < ScoreKeeper.balls.Count; i++) {
                ScoreKeeper.balls[i].PhysicsController.ModMass(BallWeightMod);
            }
        }
    }

    //gets the strings that represent current adjustment values
    public virtual string GetDisplayText(rwGlobalSettings setting) {
        switch (setting) {

            case rwGlobalSettings.match_time:
                return string.Format("{0}", maxGameTime);
            case rwGlobalSettings.mods_enabled:
                return useMods.ToString();
            case rwGlobalSettings.mod_spawn_time:
                return string.Format("{0:##.00}", modSpawnMod);
            case rwGlobalSettings.player_speed_mod:
                return string.Format("{0:##.00}", PlayerSpeedMod);
            case rwGlobalSettings.jump_mod:
                return string.Format("{0:##.00}", JumpMod);
            case rwGlobalSettings.gravity_mod:
                return string.Format("{0:##.00}", GravityMod);
            case rwGlobalSettings.spawn_delay:
                return string.Format("{0:##.00}", RespawnDelay);
            case rwGlobalSettings.ball_weight_mod:
                return string.Format("{0:##.00}", BallWeightMod);
        }

        return string.Empty;
    }

    //performs boolean action and returns state (for atomic val adjustments)
    public virtual bool ToggleSetting(rwGlobalSettings setting) {
        switch (setting) {
            case rwGlobalSettings.mods_enabled:
                useMods = !useMods;
                return useMods;
        }

        return false;
    }
}
