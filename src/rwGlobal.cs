/*
 * A persistent hub that holds the blackboard and rule master components, the master input
 * reference, and caches of phrase and ticker text loaded from JSON resources. Its static accessors
 * resolve the instance through rwPersistanceManager on first use, then fetch components lazily. It
 * attaches and removes the game input layer on the master input. It saves and loads blackboard and
 * rule values on disk by matching file names to object names. In attract mode it counts down
 * attractModeTimer and then calls rwLoadingScreen.QuitGame. Attract state itself lives in the
 * persistent game manager; this class only reads and toggles it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.IO;
using Rewired;
using UnityEngine.Assertions;
using UnityEngine.UI;
using SimpleJSON;

[RequireComponent(typeof(rwBlackboard), typeof(rwRuleMaster))]
public class rwGlobal  : rwBase 
{
    private static rwGlobal instance = null;

    /// <summary>
    /// Falls back to the persistence manager until Awake assigns the field. Awake and Init both set
    /// the field to this object.
    /// </summary>
    public static rwGlobal Instance
    {
        get
        {
            if (!instance)
            {
                instance = rwPersistanceManager.Instance.GetGlobal();
            }

            return instance;
        }
    }

    rwWinCondition winCondition = null;
    rwInputController masterInput = null;
    bool finishedInit = false;

    public List<rwTickerLineData> loadedTickers = new List<rwTickerLineData>();
    public Dictionary<string, List<string>> loadedPhrases = new Dictionary<string, List<string>>();
    /// <summary>
    /// attractModeTimer is the full countdown length and currentTimer is the running value.
    /// currentTimer is reset in Awake, in Init, in EnterAttractMode and when it expires.
    /// </summary>
    public float attractModeTimer = 100.0f;
    private float currentTimer = 100.0f;

    /// <summary>
    /// ruleMaster and board are inherited fields. Each getter fills its field from this object's
    /// components on first use, and RequireComponent ensures both components exist.
    /// </summary>
    public static rwRuleMaster RuleMaster
    {
        get
        {
            if (!Instance.ruleMaster)
            {
                Instance.ruleMaster = Instance.GetComponent<rwRuleMaster>();
            }

            return Instance.ruleMaster;
        }
    }

    public static rwBlackboard Blackboard
    {
        get
        {
            if (!Instance.board)
            {
                Instance.board = Instance.GetComponent<rwBlackboard>();
            }

            return Instance.board;
        }
    }

    /// <summary>
    /// Awake runs before any Start, so Instance and the component fields are ready when other
    /// scripts run their Start methods.
    /// </summary>
    void Awake()
    {
        instance = this;
        masterInput = rwInputController.Instance;
        currentTimer = attractModeTimer;

        if (!board)
        {
            board = GetComponent<rwBlackboard>();
        }

        if (!ruleMaster)
        {
            ruleMaster = GetComponent<rwRuleMaster>();
        }
    }
	// Use this for initialization
	void Start ()
    {
        Init();
    }

    /// <summary>
    /// Only removes the game layer. Returns false and leaves input unchanged when the master input,
    /// the score keeper or its layer is missing.
    /// </summary>
    public bool SetInputToUILayer()
    {
        bool success = false;

        if (masterInput && rwGameMode.Instance.ScoreKeeper && rwGameMode.Instance.ScoreKeeper.GameInputLayer)
        {
            masterInput.RemoveLayer(rwGameMode.Instance.ScoreKeeper.GameInputLayer);
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Has the same preconditions as SetInputToUILayer. On failure it logs each missing link
    /// separately.
    /// </summary>
    public bool SetInputToGameLayer()
    {
        bool success = false;

        if (masterInput && rwGameMode.Instance.ScoreKeeper && rwGameMode.Instance.ScoreKeeper.GameInputLayer)
        {
            Debug.LogFormat("Successfully attached Game Input Layer");
            masterInput.AttachLayer(rwGameMode.Instance.ScoreKeeper.GameInputLayer);
            success = true;
        }
        else
        {
            if (!masterInput)
            {
                Debug.LogError("Global has no Master Input reference");
            }
            if (!rwGameMode.Instance.ScoreKeeper)
            {
                Debug.LogError("Game Mode has no ScoreKeeper reference");
            }
            if (rwGameMode.Instance.ScoreKeeper && !rwGameMode.Instance.ScoreKeeper.GameInputLayer)
            {
                Debug.LogError("ScoreKeeper has no Game Input Layer reference");
            }
        }

        return success;
    }

    /// <summary>
    /// Swaps the game layer for the given layer. It still needs the game layer to exist, even
    /// though only the given layer is attached.
    /// </summary>
    public bool SetInputToLayer(rwInputLayer layer)
    {
        bool success = false;

        if (masterInput && rwGameMode.Instance.ScoreKeeper && rwGameMode.Instance.ScoreKeeper.GameInputLayer)
        {
            masterInput.RemoveLayer(rwGameMode.Instance.ScoreKeeper.GameInputLayer);
            masterInput.AttachLayer(layer);
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Runs from Start, after every Awake. If the loading screen recorded a next scene, that scene
    /// becomes the active scene, so objects created afterwards are placed in it.
    /// </summary>
    private void Init()
    {
        currentTimer = attractModeTimer;

        instance = this;
        masterInput = rwInputController.Instance;

        if (rwLoadingScreen.nextScene != string.Empty)
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(rwLoadingScreen.nextScene));
        }
        
    }

    public string DebugGetRandomTeamNameFromProfiles()
    {
        TextAsset defaultData = Resources.Load<TextAsset>("Defaults/teams");
        JSONNode N = JSON.Parse(defaultData.text);

        JSONArray teams = N["teams"].AsArray;

        int rand = Random.Range(0, teams.Count);

        return teams[rand]["name"];
    }

    /// <summary>
    /// Writes the config first, then every rule master and blackboard found in the loaded scenes.
    /// The last two calls save this object's own components directly, and the searches above also
    /// reach them when the object is active.
    /// </summary>
    public void SaveAll(string basePath)
    {
        rwGlobalConfig.Instance.SaveOutConfigValues();

        rwRuleMaster[] rulinMaestros = Object.FindObjectsOfType<rwRuleMaster>();
        for (int i = 0; i < rulinMaestros.Length; ++i)
        {
            rulinMaestros[i].SaveOutValues(basePath);
        }

        rwBlackboard[] blackBographers = Object.FindObjectsOfType<rwBlackboard>();
        for (int i = 0; i < blackBographers.Length; ++i)
        {
            blackBographers[i].SaveOutValues(basePath);
        }

        ruleMaster.SaveOutValues(basePath);
        board.SaveOutValues(basePath);
        Debug.Log("SAVED OUR SUCCESSFULLY to " + basePath);
    }

    /// <summary>
    /// Strips the directory (either slash style) and the extension, so
    /// "C:\data\Blackboards\Arena.json" yields "Arena". The path needs a dot after the last
    /// separator; without one the Substring length is negative.
    /// </summary>
    private string GetFileNameFromPath(string path)
    {
        int slashIndex = path.LastIndexOf('/') + 1;
        int backIndex = path.LastIndexOf('\\') + 1;

        if (backIndex > slashIndex)
            slashIndex = backIndex;

        path = path.Substring(slashIndex, path.LastIndexOf('.') - slashIndex);

        return path;
    }

    /// <summary>
    /// Reads every .json file under Saves/Blackboards, then under Saves/Rules, below loadPath, where
    /// SaveAll writes them. Each file is
    /// applied to every scene object whose GameObject name equals the file name. Files with no
    /// matching object are skipped, and a name shared by several objects loads into all of them.
    /// Config values load last.
    /// </summary>
    public void LoadAll(string loadPath)
    {
        var jsonfilez = Directory.GetFiles(loadPath + "/Saves/Blackboards", "*.json");
        rwBlackboard[] blackBographers = Object.FindObjectsOfType<rwBlackboard>();
        Debug.Log("Loading " + jsonfilez.Length + " blackboard files");
        for (int i = 0; i < jsonfilez.Length; ++i)
        {
            string fileName = GetFileNameFromPath(jsonfilez[i]);
            Debug.Log(fileName);

            for (int b = 0; b < blackBographers.Length; ++b)
            {
                Debug.Log("checking against: " + blackBographers[b].name);

                if (blackBographers[b].name == fileName)
                {
                    Debug.Log("applying to " + blackBographers[b].name);

                    string jsonString = System.IO.File.ReadAllText(jsonfilez[i]);
                    Debug.Log(jsonString);
                    blackBographers[b].LoadInValues(JSON.Parse(jsonString).AsObject);
                }
            }
            
        }

        var rulefilez = Directory.GetFiles(loadPath + "/Saves/Rules", "*.json");
        rwRuleMaster[] rulinMaestros = Object.FindObjectsOfType<rwRuleMaster>();
        Debug.Log("Loading " + rulefilez.Length + " rule files");
        for (int i = 0; i < rulefilez.Length; ++i)
        {
            string fileName = GetFileNameFromPath(rulefilez[i]);
            Debug.Log(fileName);

            for (int r = 0; r < rulinMaestros.Length; ++r)
            {
                Debug.Log("checking against: " + rulinMaestros[r].name);

                if (rulinMaestros[r].name == fileName)
                {
                    Debug.Log("applying to " + rulinMaestros[r].name);

                    string jsonString = System.IO.File.ReadAllText(rulefilez[i]);
                    rulinMaestros[r].LoadInValues(JSON.Parse(jsonString).AsObject);
                }
            }
            
        }

        rwGlobalConfig.Instance.LoadInConfigValues();
    }

    /// <summary>
    /// Converts a world position into coordinates measured from the canvas centre, which suits
    /// centre-anchored RectTransforms.
    /// </summary>
    public static Vector2 GetCanvasAnchorPos(Canvas canvas, Camera targetCam, Vector3 worldPos)
    {
        RectTransform canvasRect = canvas.GetComponent<RectTransform>();
        Vector2 viewportPosition = targetCam.WorldToViewportPoint(worldPos);
        // Example: a 1920x1080 canvas and viewport point (0.75, 0.5) give (1440-960, 540-540) =
        // (480, 0).
        return new Vector2(viewportPosition.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, viewportPosition.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
    }

	/// <summary>
	/// Retries until attaching the game layer succeeds; after that it does nothing.
	/// </summary>
	void CompleteInit ()
    {
        if (!finishedInit)
        {
            finishedInit = SetInputToGameLayer();
        }
	}

    void Update()
    {
        // DeltaTime comes from rwBase. When the countdown reaches zero it is reset before the quit
        // call, so a later demo session starts with the full length.
        if (IsInAttractMode())
        {
            currentTimer -= DeltaTime;

            if (currentTimer <= 0.0f)
            {
                currentTimer = attractModeTimer;
                rwLoadingScreen.QuitGame();
            }
        }       
    }

    public void LoadAllPhrases()
    {
        TextAsset defaultData = Resources.Load<TextAsset>("Defaults/phrases");
        JSONNode N = JSON.Parse(defaultData.text);

        JSONArray phrases = N["phrases"].AsArray;

        for (int i = 0; i < phrases.Count; ++i)
        {
            // Groups phrases by their situation string, and repeated situations append to the same
            // list. The dictionary is not cleared first, so a second call adds every phrase again.
            if (!loadedPhrases.ContainsKey(phrases[i]["situation"]))
            {
                loadedPhrases.Add(phrases[i]["situation"], new List<string>());
            }

            loadedPhrases[phrases[i]["situation"]].Add(phrases[i]["phrase"]);
        }
    }

    public void LoadAllTickerLines()
    {
        TextAsset defaultData;
        // The ticker file is chosen by attract state at load time. The list is then cached, so a
        // later mode change does not swap the lines.
        if (IsInAttractMode())
        {
            defaultData = Resources.Load<TextAsset>("Defaults/tickers_attract");
        }
        else
        {
            defaultData = Resources.Load<TextAsset>("Defaults/tickers");
        }
        
        JSONNode N = JSON.Parse(defaultData.text);

        JSONArray tickers = N["ticker_lines"].AsArray;

        for (int i = 0; i < tickers.Count; ++i)
        {
            loadedTickers.Add(rwTickerLineData.GetTickerFromJSON(tickers[i]));
        }
    }

    public static string GetRandomPhrase(string situation)
    {
        // Loads the phrases on the first request. An unknown situation makes the dictionary lookup
        // throw KeyNotFoundException.
        if (Instance.loadedPhrases.Count == 0)
        {
            Instance.LoadAllPhrases();
        }

        // Random.Range with int bounds excludes the maximum, so the index runs from 0 to Count-1.
        return Instance.loadedPhrases[situation][Random.Range(0, Instance.loadedPhrases[situation].Count)];
    }

    public static rwTickerLineData GetRandomTickerLine(string situation)
    {
        if (Instance.loadedTickers.Count == 0)
        {
            Instance.LoadAllTickerLines();
        }

        // Loads the ticker lines on the first request; any loaded line may then be picked.
        return Instance.loadedTickers[Random.Range(0, Instance.loadedTickers.Count)];
    }

    public static bool IsInAttractMode()
    {
        // Returns false while no game manager exists.
        if (rwPersistanceManager.Instance.GetGameManager() != null)
        {
            return rwPersistanceManager.Instance.GetGameManager().IsInAttractMode();
        }

        return false;
    }

    /// <summary>
    /// Does nothing unless attract mode is on. It clears the flag, loads mode select, and removes
    /// the AI that were added on entry.
    /// </summary>
    public static void ExitAttractMode()
    {
        if (IsInAttractMode())
        {
            Debug.LogFormat("Exiting attract mode...");
            rwPersistantGameManager.Instance.SetIsInAttractMode(false);
            rwLoadingScreen.LoadScene(rwLoadScene.MODE_SELECT);
            rwPersistantPlayerManager.Instance.ClearPersistantAIList();
        }
    }

    public static void EnterAttractMode()
    {
        // Resets the countdown so each demo session gets the full attractModeTimer. The null check
        // covers calls made before this object exists.
        rwPersistantGameManager.Instance.SetIsInAttractMode(true);
        if (Instance != null)
        {
            Instance.currentTimer = Instance.attractModeTimer;
        }
    }

    /// <summary>
    /// Multiplies component by component, so (1,2,3) scaled by (2,0,-1) gives (2,0,-3).
    /// </summary>
    public static Vector3 ScaleVector(Vector3 inVec, Vector3 scale)
    {
        Vector3 vec = inVec;
        vec.x *= scale.x;
        vec.y *= scale.y;
        vec.z *= scale.z;

        return vec;
    }
}
