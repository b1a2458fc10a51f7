using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class rwLoadingScreen : MonoBehaviour {

    private AsyncOperation nextScreenLoad = null;

    public GameObject sceneWipePrefab;
    private Animator wipeAnimator;

    public Canvas canvas;
    private GameObject wipe;

    private bool bShouldUpdate = true;
    public float minLoadingTime = 3.0f;

    public float loadDelaySeconds = 0.0f;
    private string loadDelaySceneName;

    private float minLoadingTimeMax;
    private bool bShouldUnloadWipeScreen = false;

    public static bool IsLoading = false;
    private static Scene nextLoadingScene;
    //http://docs.unity3d.com/Manual/SceneAsyncLoad.html

    public static string bitbashMenu = "Intro_splash";
    public static string bitbashModeSelect = "mapselect";
    public static string bitbashSelect = "playerselect";
    public static string bitbashController = "controller_layout_pre_game";
    public static string bitbashGame = "feild_rocky_victorybal";

    public static bool HasEverLoaded = false;

    private static List<string> levelNavigationStack = new List<string>();
    private static List<string> currentLoadedLevels = new List<string>();
    public static string currentScene = string.Empty;
    public static string nextScene = string.Empty;

    public static Scene GetScene
    {
        get { return nextLoadingScene; }
    }

    public static void WipeLevelStack()
    {
        levelNavigationStack.Clear();
    }
    public static bool IsLevelOpen(string levelName)
    {

        bool bLevelFound = false;
        levelName = levelName.ToLower();
        for (int i = 0; i < SceneManager.sceneCount; ++i)
        {
            string name =  SceneManager.GetSceneAt(i).name.ToLower();
            
            if (name == levelName)
            {
               bLevelFound = true;
                break;
            }
        }
        return bLevelFound;
    }
    // Use this for initialization
    void Start () {
        // Move the loading screen out of the persistant space
        rwPersistanceManager.Instance.MovePeristentObjectsTo(SceneManager.GetSceneByName("loading_scene"));
        // let the loading screen be the current level while loading
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("loading_scene"));

        wipe = Instantiate(sceneWipePrefab, Vector3.zero, Quaternion.identity);
        wipe.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        wipe.transform.SetParent(canvas.transform,false);
        
        wipeAnimator = wipe.GetComponent<Animator>();

        wipeAnimator.SetBool("isLoading", true);

        if (nextScene == string.Empty)
        {
            nextScene = bitbashMenu;
        }
        Debug.LogFormat("Loading {0}",nextScene);
	    minLoadingTimeMax = minLoadingTime;

        SceneManager.sceneLoaded += OnNewSceneLoaded;
        SceneManager.sceneUnloaded += OnOldSceneUnloaded;
	}

    protected void CompletedLoadingNewLevel()
    {
        Debug.LogFormat("Cleaning Up for and closing out loading screen for {0}", SceneManager.GetActiveScene().name);


        SetLoading(currentLoadedLevels.Count == 0 ? false : true);
        bShouldUpdate = false;
        bShouldUnloadWipeScreen = false;
        nextScene = string.Empty;
        SceneManager.sceneLoaded -= OnNewSceneLoaded;
    }


	// Update is called once per frame
	void Update () {

        if (!bShouldUpdate)
        {
            return;
        }

        // Once we're ready to unload the wipe, kill the level and reset listener
        if (bShouldUnloadWipeScreen)
        {
            // we no longer need a loading image, unload this scene
            Debug.LogFormat("Should be unloading the loading scene {0}", System.DateTime.Now.ToString());
            CompletedLoadingNewLevel();
            SceneManager.UnloadSceneAsync("loading_scene");
        }

        // if we've lazily waited long enough to let the new level load, finish cleanup
        minLoadingTime -= Time.deltaTime;
        
        // moves the loading screen wipe picture and the canvas to the top of the
        // hierarchy
        if (canvas)
        {
            wipe.transform.SetAsFirstSibling();
            canvas.transform.SetAsFirstSibling();
            wipeAnimator.transform.SetAsFirstSibling();
        }

        if (minLoadingTime <= minLoadingTimeMax/2.0f)
        {
            if (nextScreenLoad == null)
            {
                // unload the rest of the scenes active
                UnloadPreviousScenesAsync();

                // pull the trigger on the new scene being loaded
                nextScreenLoad = SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Additive);      
            }
            return;
        }
	}

    private void OnNewSceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        // spin down the loading screen
        if (scene.name == nextScene && scene.IsValid() == true)
        {
            Debug.LogFormat("Completed loading {0}", scene.name);
            if (wipeAnimator)
            {
                wipeAnimator.SetBool("isDoneLoading", true);
            }

            //Delete canvas
            rwLimitedLifepsan toSelfDestruct = canvas.gameObject.AddComponent<rwLimitedLifepsan>();
            toSelfDestruct.SetLifeSpan(2.0f);

            //Delete screen fade wipe
            SceneManager.MoveGameObjectToScene(canvas.gameObject, SceneManager.GetSceneByName(nextScene));
            rwPersistanceManager.Instance.MovePeristentObjectsTo(SceneManager.GetSceneByName(nextScene));

            // Tell the unity engine we are done loading and this scene is named properly

            SceneManager.SetActiveScene(scene);
            canvas = null;
            bShouldUnloadWipeScreen = true;
        }
    }

    static private void SetLoading(bool bValue)
    {
        IsLoading = bValue;
        if (IsLoading)
        {
            Debug.LogFormat("Setting game to 'Loading' Phase @ {0}", System.DateTime.Now.ToString());
        }
        else
        {
            Debug.LogFormat("load is complete @ {0}", System.DateTime.Now.ToString());

            rwLoadCompleteNotify[] listeners = FindObjectsOfType<rwLoadCompleteNotify>();
            for (int i = 0; i < listeners.Length; i++ )
            {
                listeners[i].SetLoadComplete();
            }
        }

    }

    private void OnOldSceneUnloaded(Scene scene)
    {
        if (currentLoadedLevels.Contains(scene.name))
        {
            currentLoadedLevels.Remove(scene.name);
        }

        Debug.LogFormat("Unloaded {0} ({1}) loaded level(s) remaining.", scene.name,currentLoadedLevels.Count);
        // We should have fully cleaned up and unloaded the last scene without the loading scene in it
        if (currentLoadedLevels.Count == 0)
        {
            Debug.LogFormat("Finished clearing last loaded level {0}, resetting global rule master and blackboard", scene.name);

            rwPersistanceManager.Global().ruleMaster.Reset();
            rwPersistanceManager.Global().board.Reset();

            // UnloadSceneAsync may return before UnloadSceneAsync finishes executing, so
            // don't switch the loading flag until all levels have been unloaded.
            if (IsLoading == true && (bShouldUnloadWipeScreen == true || bShouldUpdate == false))
            {
                SetLoading(false);
            }
            SceneManager.sceneUnloaded -= OnOldSceneUnloaded;
        }
    }

    public static void QuitGame(bool force = false)
    {
        if (IsLevelOpen(GetSceneNameFromEnum(rwLoadScene.MENU)) == true || force == true)
        {
            Application.Quit();
        }
        else
        {
            
            levelNavigationStack.Add(SceneManager.GetActiveScene().name);
            LoadScene(GetSceneNameFromEnum(rwLoadScene.MODE_SELECT));
        }
        
    }

    public static void LoadScene(rwLoadScene toLoad)
    {
        // record current level to backout list
        levelNavigationStack.Add(SceneManager.GetActiveScene().name);
        LoadScene(GetSceneNameFromEnum(toLoad));
    }

    public static void CollectCurrentScenes()
    {
        currentLoadedLevels.Clear();
        for (int i = 0; i < SceneManager.sceneCount; ++i)
        {
            Debug.LogFormat("Adding Scene {0} to current loaded scene list", SceneManager.GetSceneAt(i).name);
            currentLoadedLevels.Add(SceneManager.GetSceneAt(i).name);
        }
    }

    public static void UnloadPreviousScenesAsync()
    {
        
        for (int i = 0; i < currentLoadedLevels.Count; ++i)
        {
           SceneManager.UnloadSceneAsync(currentLoadedLevels[i]);
        }
    }

    public static bool SceneBackOut()
    {
        int TargetOut = levelNavigationStack.Count - 1;

        if (TargetOut >= 0)
        {

            string nextLevel = levelNavigationStack[TargetOut];
            levelNavigationStack.RemoveAt(TargetOut);
            LoadScene(nextLevel);
            return true;
            
        }
        return false;
    }

    public static string GetSceneNameFromEnum(rwLoadScene toLoad)
    {
        switch (toLoad)
        {
            case rwLoadScene.GAME:
                return bitbashGame;
            case rwLoadScene.CONTROLS:
                return bitbashController;
            case rwLoadScene.MODE_SELECT:
                return bitbashModeSelect;
            case rwLoadScene.MENU:
            default:
                return bitbashMenu;
        }
    }

    public static void LoadScene(string toLoad)
    {
        // Make sure a different scene isn't already active, loading the same with an in progress call isn't well-tested
        if (IsLoading == true)
        {
            Debug.LogWarningFormat("rwLoadingScreen: Trying to load {0} while already loading {1}", toLoad, nextScene);
            return;
        }
        
        CollectCurrentScenes();

        // any scene but the chosen field is a menu; LaunchReadyGame clears the flag for the field
        if (toLoad != rwPersistantGameManager.Instance.GetCurrentField().scene_name)
        {
            rwPersistantGameManager.Instance.SetIsInMenus();
        }

        Debug.LogFormat("Setting next loading scene {0}", toLoad);
        nextLoadingScene = SceneManager.GetSceneByName(toLoad);
        SetLoading(true);
        currentScene = SceneManager.GetActiveScene().name;
        SceneManager.LoadSceneAsync("loading_scene", LoadSceneMode.Additive);
        nextScene = toLoad;
        HasEverLoaded = true;

    }
    


}
