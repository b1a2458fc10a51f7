/*
 * Holds the chosen game mode, playing field and color scheme for the next match, and the flags for
 * attract mode and menus. SetGameMode takes a mode prefab, reads its rwGameMode settings and picks
 * a random allowed field. LaunchReadyGame then loads that field's scene once both mode and field
 * are valid, and SpawnGameMode creates the live mode object in the match. Most getters read the
 * mode prefab's component and fall back to a default when no mode is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwPersistantGameManager : MonoBehaviour
{
    private static rwPersistantGameManager instance = null;
    public static rwPersistantGameManager Instance { 
        get {
            // instance is only assigned in Awake, so this returns null until the component added
            // by the persistence manager has woken up.
            if ( !instance ){
                rwPersistanceManager.Instance.GetGameManager();
            }

            return instance;
        }
    }

    private GameObject gameModeControllerPrefab;
    private rwGameMode gameModeController;
    private rwGameMode currentInstance;
    private rwColorScheme currentGlobalColorScheme;
    private rwFeildProfile currentFeild;

    protected bool bIsInAttractMode = false;
    private bool bIsInMenus = false;

// Monodevelop stuff
    private void Awake() {
        instance = this;
        DontDestroyOnLoad( gameObject );
        currentGlobalColorScheme = new rwColorScheme();

        if ( currentGlobalColorScheme == null ){
            Debug.LogWarning( "rwPersistentGameManager - On Awake: failed to create color scheme" );
        }
        List<rwFeildProfile> feilds = rwStaticLoading.GetAllFeildProfiles();
        // Requires at least one field profile. Random.Range with int bounds excludes the upper
        // bound: with 4 fields it returns 0 to 3.
        currentFeild = feilds[Random.Range( 0, feilds.Count )];
        currentGlobalColorScheme = currentFeild.colorScheme;
    }

// Methods
    public bool IsInAttractMode() { return bIsInAttractMode; }
    public void SetIsInAttractMode( bool value ) { bIsInAttractMode = value; }

    // game modes
    public bool HasValidGameMode() {
        // A mode counts as valid only when the prefab is set and carries an rwGameMode component.
        return ( gameModeControllerPrefab != null && gameModeController != null );
    }
    public Sprite GetGameModeControlsSprite( int index = 0 ) {
        if ( HasValidGameMode() ) {
            // index must be below GetGameModeControlSpritesCount(); the default 0 needs at least
            // one sprite.
            return gameModeController.howToSprites[index];
        }

        return null;
    }
    public rwGameMode GetGameMode() {
        // Once SpawnGameMode has run, the live object is returned in place of the prefab's
        // component; SetGameMode with a null prefab clears it again.
        if (currentInstance != null){
            return currentInstance;
        }

        if ( HasValidGameMode() ) {
            return gameModeController;
        }

        return null;
    }
    public float GetGameModeMatchTime(){ 
        if( HasValidGameMode() ) { 
            return gameModeController.maxGameTime; 
        }

        return 0.0f;
    }
    public int GetGameModeControlSpritesCount() {
        if ( HasValidGameMode() ) {
            return gameModeController.howToSprites.Count;
        }

        return 0;
    }
    public string GetGameModeDescription() { 
        if( HasValidGameMode() ) { 
            return gameModeController.modeDescription; 
        }
        
        Debug.LogWarning( "rwPersistantGameMangaer::GetGameModeDescription - Had not Game Mode Controller - defaulting to '???'" );
        return "???";
    }
    public string GetGameModeName() { 
        if( HasValidGameMode() ) { 
            return gameModeController.modeName;  
        }

        Debug.LogWarning( "rwPersistantGameMangaer::GetGameModeName - Had not Game Mode Controller - defaulting to '???'" );
        return "???"; 
    }
    public int GetGameModeMaxTeams() {
        if ( HasValidGameMode() ) {
            return gameModeController.GetAllowedTeamCount();
        }

        Debug.LogWarning( "rwPersistantGameMangaer::GetGameModeMaxTeams - Had not Game Mode Controller - defaulting to two teams" );
        return 2;
    }
    public List<rwTeamProfile> GetAllowedTeams() {
        if ( HasValidGameMode() ){
            return gameModeController.GetAllowedTeams();
        }

        Debug.LogError( "rwPersistantGameMangaer::GetAllowedTeams - Had not Game Mode Controller - defaulting to nothin'" );
        return null;
    }
    public List<rwGlobalSettings> GetAdditionalSettings() {
        if ( HasValidGameMode() ){
            return gameModeController.GetGameSettings();
        }

        return null;
    }
    public int GetGameModeMinTeams() {
        if ( HasValidGameMode() ) {
            return gameModeController.GetMinimumTeamCount();
        }

        Debug.LogWarning( "rwPersistantGameMangaer::GetGameModeMinTeams - Had not Game Mode Controller - defaulting to two teams" );
        return 2;
    }
    // game feilds
    public rwFeildProfile GetCurrentField() {
        return currentFeild;
    }
    public bool HasValidGameScene() { 
        // A field counts as chosen when its feild_name is not empty.
        return ( currentFeild.feild_name != string.Empty );
    }
    
    // colorscheme acessors
    public void SetColorScheme( rwColorScheme inColorScheme ){
        if ( inColorScheme != null ){
            currentGlobalColorScheme = inColorScheme;
        } else {
            Debug.LogWarning( "rwPersistentGameManager - Attempted to set NULL color scheme" );
        }
    }
    public rwColorScheme GetColorScheme(){
        if ( currentGlobalColorScheme == null ){
            Debug.LogWarning( "rwPersistentGameManager - Could not get global color scheme" );
        }

        return currentGlobalColorScheme;
    }

    public bool IsGameReady() { 
        return ( HasValidGameMode() && HasValidGameScene() );
    }
    public bool SetGameMode( GameObject controllerPrefab ) {
        gameModeControllerPrefab = controllerPrefab;
        
        // The prefab must carry rwGameMode, because its allowedMaps are read right after.
        if ( gameModeControllerPrefab ) {
            gameModeController = gameModeControllerPrefab.GetComponent<rwGameMode>();
            if( gameModeController ) {
                // Settings are loaded from config onto the prefab's component, so later getters
                // and the spawned copy both see them.
                gameModeController.LoadSettingsFromConfig();
            } else {
                currentInstance = null;
            }

            if ( gameModeController.allowedMaps.Count > 0 ){
                // Picks uniformly among the allowed maps; with 3 maps the index is 0, 1 or 2. The
                // field's color scheme then replaces the current one.
                int mapIndex = UnityEngine.Random.Range( 0, gameModeController.allowedMaps.Count );
                SetGameScene( gameModeController.allowedMaps[mapIndex] );
            } else {
                // With no allowed maps, any field profile can be chosen, just as in Awake.
                Debug.LogErrorFormat( "Mode {0} has no allowed maps, selecting at Total Random!", gameModeController.modeName );
                List<rwFeildProfile> feilds = rwStaticLoading.GetAllFeildProfiles();
                currentFeild = feilds[Random.Range( 0, feilds.Count )];
                currentGlobalColorScheme = currentFeild.colorScheme;
            }

        } else {
            currentInstance = null;
            gameModeController = null;
        }

        return HasValidGameMode();
    }
    public bool SetGameScene( string feildName ) {
        // The color scheme always follows the field, so any scheme set earlier through
        // SetColorScheme is replaced.
        currentFeild = rwStaticLoading.GetFeildProfile( feildName );
        currentGlobalColorScheme = currentFeild.colorScheme;

        return HasValidGameScene();
    } 
    public void LaunchReadyGame() {
        if ( IsGameReady() ) {
            // The menu flag is cleared only when a load actually starts; this is the only place it
            // goes back to false.
            bIsInMenus = false;
            rwLoadingScreen.LoadScene( currentFeild.scene_name );
        }
    }

    public rwGameMode SpawnGameMode() {
        Debug.LogFormat( "Attempting to spawn {0}", gameModeControllerPrefab.name );
        // Placed at the world origin with the prefab's own rotation. It is then activated, so a
        // prefab saved inactive still runs. Requires a mode prefab from SetGameMode.
        GameObject gameModeGO = Instantiate( gameModeControllerPrefab, Vector3.zero, gameModeControllerPrefab.transform.rotation );
        if ( gameModeGO ) {
            gameModeGO.SetActive( true );
            currentInstance = gameModeGO.GetComponent<rwGameMode>();
            return currentInstance;
        }

        Debug.LogErrorFormat( "Fialed to spawn the {0} game mode", gameModeControllerPrefab.name );
        return null;
    }

// menu specific
    public bool IsInMenus() { return bIsInMenus; }
    /// <summary>
    /// The persistence manager reads this flag on each scene load to decide whether the cursor is
    /// shown.
    /// </summary>
    public void SetIsInMenus() { bIsInMenus = true; }
}
