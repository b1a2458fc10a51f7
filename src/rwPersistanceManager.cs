/*
 * Holds the shared services for the whole game on one object that survives scene loads. Init runs
 * once: it adds the input, loading, player, game, audio, music, settings, timer and optional
 * attract components, then chooses a Steam or itch.io platform service and adds achievements. It
 * then subscribes to scene events, so pools are cleared on unload and save data is written on
 * load. Other code reaches these services through the static Instance and its shortcut properties,
 * and this class also opens and closes the single settings menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class rwPersistanceManager : MonoBehaviour
{
    public bool acceptsKeyboard;
    public bool doAttract;

    // public common prefabs
    public GameObject playerPersistancePrefab;
    public GameObject aiPersistancePrefab;
    public GameObject attractGameModePrefab;

	public GameObject ballIndicatorPrefab;
	public GameObject playerIndicatorPrefab;

    // menu related
    public GameObject settingsMenu;
    protected rwSettingsMenu activeSettingsMenu = null;

    private rwInputController inputController;
    private rwPersistantGameManager gameManager;
    private rwPersistantPlayerManager playerManager;
    private rwStaticLoading staticLoader;

    private rwSettingsManager settingsManager;

    private rwAudioMaster audioMaster;
    private rwMusicManager musicManager;

    private rwAttractManager attractManager;

    private rwGlobalTimerCallbackManager timerManager;

    private pcPlatformServices platformServicesManager;
    private pcAchievementManager achievementsManager;

    public rwColorScheme defaultColorScheme;
    
    protected static rwPersistanceManager instance = null;

    private void Awake() { 
        Init();
    }

    private void OnApplicationQuit(){
        // Pending asynchronous save requests are dropped on quit. This goes through the platform
        // service, so it relies on Init having run.
        GetSDM().ClearAllAsyncRequests();
    }

    public void Init(){
        // A manager that finds instance already set adds nothing and is not kept across scene
        // loads.
        if ( instance == null ){
            instance = this;

            // only want to do the following once.
            if ( gameObject.GetComponent<rwInputController>() == null ){
                inputController = gameObject.AddComponent<rwInputController>();
                if ( inputController ){
                    inputController.SetAcceptsKeyboard( acceptsKeyboard );
                }

                staticLoader = gameObject.AddComponent<rwStaticLoading>();

                // needs prefab set before calling init
                playerManager = gameObject.AddComponent<rwPersistantPlayerManager>();
                playerManager.playerPersistancePrefab = playerPersistancePrefab;
                playerManager.AIPersistancePrefab = aiPersistancePrefab;

                // Adding this component runs its Awake, which picks a random field and its color
                // scheme; the next line then replaces that scheme with defaultColorScheme when it
                // is not null.
                gameManager = gameObject.AddComponent<rwPersistantGameManager>();
                gameManager.SetColorScheme( defaultColorScheme );

                audioMaster = gameObject.AddComponent<rwAudioMaster>();
                musicManager = gameObject.AddComponent<rwMusicManager>();

                settingsManager = gameObject.AddComponent<rwSettingsManager>();
                // LoadConfig is static and runs after the component is added, so settings are
                // loaded before the music manager's Update reads them.
                rwSettingsManager.LoadConfig();

                timerManager = gameObject.AddComponent<rwGlobalTimerCallbackManager>();

                if ( doAttract ){
                    attractManager = gameObject.AddComponent<rwAttractManager>();
                    attractManager.attractGameMode = attractGameModePrefab;
                }

                Debug.LogFormat( "Platform is: {0}", rwBuildNotification.GetPlatform().ToString() );
                if ( rwBuildNotification.GetPlatform() == rwPlatform.STEAM ) {
                    platformServicesManager = gameObject.AddComponent<pcSteamworks>();
                } else {
                    platformServicesManager = gameObject.AddComponent<pcItchPlatformServices>();
                }

                // Platform services are set up before achievements are added, and the save data
                // manager comes from these services, so GetSDM is unusable before this point.
                platformServicesManager.Init();
                achievementsManager = gameObject.AddComponent<pcAchievementManager>();

                // The handlers are subscribed only once, inside the one-time block, so each scene
                // event calls them a single time.
                SceneManager.sceneUnloaded += SceneUnloaded;
                SceneManager.sceneLoaded += SceneLoaded;
                SceneManager.activeSceneChanged += ActiveSceneChanged;

                DontDestroyOnLoad( gameObject );
            } 
        }
    }

    private void ActiveSceneChanged(Scene arg0, Scene arg1){
        instance = this;
    }

    private void SceneUnloaded( Scene unloaded ){
        instance = this;
        // Pools are cleared on every scene unload, so pooled objects never carry over into the
        // next scene.
        Instance.GetStaticLoader().ClearPools();
    }

    private void SceneLoaded( Scene loaded, LoadSceneMode sceneMode ){
        instance = this;
        // Every scene load writes all save data. The cursor is then shown only while the game
        // manager reports it is in menus.
        GetSaveDataManager().SaveAll();
        Cursor.visible = GetGameManager().IsInMenus();
    }

    public void MovePeristentObjectsTo( Scene nextScene ){
        playerManager.MovePersitantPlayers( nextScene );
    }

    public static rwPersistanceManager Instance { 
        get {
            // Unity's overloaded bool check also treats a destroyed manager as missing, and in
            // that case it falls back to searching the scene. The result can still be null, which
            // the spawner checks for.
            if (!instance) {
                instance = FindObjectOfType<rwPersistanceManager>();
            }

            return instance;
        } 
    }

    public rwStaticLoading GetStaticLoader(){
        return staticLoader;
    }
    public pcPlatformServices GetPlatformServices(){
        return platformServicesManager;
    }

    public static pcPlatformServices PlatformServices{ 
        get { return Instance.GetPlatformServices(); } 
    }

    public rwSettingsManager GetSettings(){
        return settingsManager;
    }

    public rwCheatManager GetCheatManager() { 
        return GetComponent<rwCheatManager>();
    }

    public rwInputController GetInputController() { 
        return inputController; 
    }

    public rwPersistantGameManager GetGameManager() { 
        return gameManager; 
    }

    public rwPersistantPlayerManager GetPlayerManager(){
        return playerManager;
    }
    
    public static rwPersistantPlayerManager PlayerManager{ 
        get { return Instance.GetPlayerManager(); }
    }

    public rwGlobalTimerCallbackManager GetTimerManager(){
        return timerManager;
    }

    public rwGlobal GetGlobal(){
        // Looked up on each call rather than cached; it returns null when the object has no
        // rwGlobal.
        return GetComponent<rwGlobal>();
    }

    public static rwGlobal Global(){
        return Instance.GetGlobal();
    }

    public static rwInputController InputController{ 
        get { return Instance.GetInputController(); }
    }

    public rwSaveDataManager GetSaveDataManager(){
        return platformServicesManager.SDM();
    }

    public static rwSaveDataManager GetSDM(){
        return Instance.GetSaveDataManager();
    }
     
    public static pcAchievementManager Achievements{
        get { return Instance.achievementsManager; }
    }

    public static rwSettingsMenu OpenSettingsMenu( Transform canvasTransform ){
        // Only one settings menu exists at a time: calling this again while one is open returns
        // the existing menu instead of creating another.
        if ( Instance.activeSettingsMenu == null ){
            // create settings menu
            GameObject menuGO = Instantiate( Instance.settingsMenu, canvasTransform );
            Instance.activeSettingsMenu = menuGO.GetComponent<rwSettingsMenu>();

            Instance.activeSettingsMenu.ActivateAndAttach();
        }

        return Instance.activeSettingsMenu;
    }

    public static bool IsSettingsMenuOpen(){
        // A menu that exists but has been deactivated counts as closed here, even though the
        // reference is kept.
        return (Instance.activeSettingsMenu != null && Instance.activeSettingsMenu.isActiveAndEnabled);
    }

    public static bool CloseSettingsMenu() {
        bool closed = false;
        if ( Instance.activeSettingsMenu != null ){
            // Input layers are restored before Close, and the reference is cleared, so the next
            // Open builds a fresh menu.
            Instance.activeSettingsMenu.RestoreInputLayers();
            Instance.activeSettingsMenu.Close();
            Instance.activeSettingsMenu = null;
            closed = true;
        }
       
        return closed;
    }


}
