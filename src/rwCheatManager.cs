/*
 * A debug console that turns typed text into calls on this class's own methods. At Start it uses
 * reflection to collect every public method declared here that takes a single string, keyed by
 * method name. It also loads a key-to-command table from the "Cheat/hotkeys" resource.
 * EnterCheatCommand splits the text at the first space into a method name and an argument string,
 * then invokes the match. If there is no match, it records an error, and OnGUI shows that error
 * instead of the command line. Adding a cheat only needs a new public method with one string
 * parameter; its name becomes the command.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using SimpleJSON;

public class rwCheatManager : MonoBehaviour
{
    public delegate void CheatFunc(string args);

    private bool isEnteringCheat = false;
    private bool cheatError = false;
    private string cheatErrorString = string.Empty;
    private string cheatCmdString = string.Empty;
    private GUIStyle cmdStyle;
    private GUIStyle errStyle;
    /// <summary>
    /// Keys are exact method names and use case-sensitive lookup. The values are invoked on this
    /// instance.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, MethodInfo> cheatFuncMap = new System.Collections.Generic.Dictionary<string, MethodInfo>();
    /// <summary>
    /// Filled from the hotkeys resource; each KeyCode maps to a command string.
    /// </summary>
    private System.Collections.Generic.Dictionary<KeyCode, string> hotkeyMap = new System.Collections.Generic.Dictionary<KeyCode, string>();

    private void Start()
    {
        SetupCheatMap();
        LoadHotkeyMap(out hotkeyMap);

        cmdStyle = new GUIStyle();
        cmdStyle.active.textColor = Color.green;
        cmdStyle.wordWrap = true;
        cmdStyle.fixedHeight = 0;
        cmdStyle.fixedWidth = 0;

        errStyle = new GUIStyle();
        errStyle.active.textColor = Color.red;
    }

    // A hotkey runs its command; BackQuote opens or closes the command line, typed text builds it
    // and Return runs it.
    private void Update()
    {
        foreach (KeyValuePair<KeyCode, string> hotkey in hotkeyMap)
        {
            if (Input.GetKeyDown(hotkey.Key))
            {
                EnterCheatCommand(hotkey.Value);
            }
        }

        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            ToggleCheat();
            return;
        }

        if (!isEnteringCheat)
        {
            return;
        }

        foreach (char c in Input.inputString)
        {
            if (c == '\n' || c == '\r')
            {
                string command = cheatCmdString;
                ToggleCheat();
                EnterCheatCommand(command);
                return;
            }
            else if (c == '\b')
            {
                if (cheatCmdString.Length > 0)
                {
                    cheatCmdString = cheatCmdString.Substring(0, cheatCmdString.Length - 1);
                }
            }
            else
            {
                cheatCmdString += c;
            }
        }
    }

    public void SetupCheatMap()
    {
        // Cleared first so that calling this again does not hit duplicate keys in Add.
        cheatFuncMap.Clear();

        System.Type thisType = typeof(rwCheatManager);

        MethodInfo[] myMethodInfo = thisType.GetMethods();

        for (int i = 0; i < myMethodInfo.Length; i++)
        {
            // GetMethods returns only public methods, inherited ones included. The DeclaringType
            // check drops those from MonoBehaviour and its bases, so only methods written in this
            // class count.
            if (myMethodInfo[i].IsPublic && myMethodInfo[i].DeclaringType == thisType)
            {
                ParameterInfo[] myParamInfo = myMethodInfo[i].GetParameters();
                // Only methods that take exactly one string qualify, which is why cheats without
                // arguments still declare a string parameter.
                if (myParamInfo.Length == 1 && myParamInfo[0].ParameterType == typeof(string))
                {
                    cheatFuncMap.Add(myMethodInfo[i].Name, myMethodInfo[i]);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same filter as SetupCheatMap but is static, so command names can be listed without
    /// an instance. The two filters must stay in step.
    /// </summary>
    public static List<string> GetCheatMapNames()
    {
        System.Type thisType = typeof(rwCheatManager);
        System.Collections.Generic.List<string> cheats = new System.Collections.Generic.List<string>();

        MethodInfo[] myMethodInfo = thisType.GetMethods();

        for (int i = 0; i < myMethodInfo.Length; i++)
        {
            if (myMethodInfo[i].IsPublic && myMethodInfo[i].DeclaringType == thisType)
            {
                ParameterInfo[] myParamInfo = myMethodInfo[i].GetParameters();
                if (myParamInfo.Length == 1 && myParamInfo[0].ParameterType == typeof(string))
                {
                    cheats.Add(myMethodInfo[i].Name);
                }
            }
        }

        return cheats;
    }

    public static bool LoadHotkeyMap(out System.Collections.Generic.Dictionary<KeyCode, string> map)
    {
        // The cast expects the resource to exist and be a TextAsset. Returns true only when at
        // least one hotkey was read.
        TextAsset textAsset = (TextAsset)Resources.Load("Cheat/hotkeys");

        JSONNode N = JSON.Parse(textAsset.text);

        SetupCheatHotkeys(N, out map);
        return map.Count > 0;
    }

    /// <summary>
    /// Example: "SetGameTime 30" gives the name SetGameTime and the args "30". "TogglePause" has no
    /// space, so it gives empty args.
    /// </summary>
    private void EnterCheatCommand(string cheatString)
    {
        if (cheatString.Length == 0)
        {
            return;
        }

        string funcName = cheatString;
        int indexOfSpace = cheatString.IndexOf(' ');

        if (indexOfSpace >= 0)
        {
            funcName = cheatString.Substring(0, Mathf.Min(indexOfSpace, cheatString.Length));
        }

        if (funcName.Length > 0)
        {
            // check for function in map
            MethodInfo mi = null;
            if (cheatFuncMap.TryGetValue(funcName, out mi))
            {
                string args = string.Empty;
                // Everything after the first space, further spaces included, becomes one argument
                // string, so "KillPlayer " yields empty args.
                int postSpaceIndex = cheatString.IndexOf(' ') + 1;

                if (postSpaceIndex > 0)
                {
                    args = cheatString.Substring(postSpaceIndex, cheatString.Length - postSpaceIndex);
                }

                // Exceptions thrown inside the cheat reach the caller wrapped by reflection.
                mi.Invoke(this, new object[]{ args });
            }
            else
            {
                // The error flag stays set until ToggleCheat clears it. While it is set, OnGUI
                // shows the error instead of the command line.
                cheatError = true;
                cheatErrorString = string.Format("Could not find cheat command {0}", funcName);
            }
        }
    }

    private void ToggleCheat()
    {
        // Opening or closing the console also clears any error and any typed text.
        isEnteringCheat = !isEnteringCheat;
        cheatError = false;
        cheatErrorString = string.Empty;
        cheatCmdString = string.Empty;
    }

    private void OnGUI()
    {
        if (isEnteringCheat && !cheatError)
        {
            GUILayout.Label(string.Format("Cheat Cmd: {0}", cheatCmdString), cmdStyle, GUILayout.Width(Screen.width), GUILayout.Height(12));
        }
        else if (cheatError)
        {
            GUILayout.Label(string.Format("Cheat Error: {0}", cheatErrorString));
        }
    }

    /// <summary>
    /// Expects {"hotkeys":[{"key":int,"command":string},...]}. Key integers are cast directly to
    /// KeyCode, and a key listed twice makes Dictionary.Add throw.
    /// </summary>
    public static void SetupCheatHotkeys(JSONNode inJSON, out System.Collections.Generic.Dictionary<KeyCode, string> map)
    {
        map = new System.Collections.Generic.Dictionary<KeyCode, string>();

        // load in proper objects
        JSONArray hotkeys = inJSON["hotkeys"].AsArray;
        Debug.LogFormat("Loading in {0} hotkeys", hotkeys.Count);

        for (int i = 0; i < hotkeys.Count; ++i)
        {
            JSONNode node = hotkeys[i];

            map.Add((KeyCode)node["key"].AsInt, node["command"]);
        }
    }

    /// <summary>
    /// Writes the same layout that SetupCheatHotkeys reads, so a map saved here loads back
    /// unchanged.
    /// </summary>
    public static void SaveOutCheatHotkeys(System.Collections.Generic.Dictionary<KeyCode, string> map, out JSONNode json)
    {
        json = new JSONClass();
        JSONArray hotkeys = new JSONArray();

        foreach (KeyValuePair<KeyCode, string> kvp in map)
        {
            JSONClass hotkey = new JSONClass();

            hotkey.Add("key", new JSONData((int)kvp.Key));
            hotkey.Add("command", new JSONData(kvp.Value));
            hotkeys.Add(hotkey);
        }

        json.Add("hotkeys", hotkeys);
    }

    public void ToggleCapture(string unused)
    {
        rwCamera camera = rwCamera.ActiveInstance;

        if (camera)
        {
            camera.ToggleCapture();
        }
        else
        {
            Debug.LogErrorFormat("Cheat Manager: No camera to toggle capture on!");
        }
    }

    public void PlayCard(string cardName)
    {
        rwSlapDeck deck = GameObject.FindObjectOfType<rwSlapDeck>();

        if (deck)
        {
            deck.DebugPlayCard(cardName);
        }
        else
        {
            Debug.LogErrorFormat("Cheat Manager: Could not find Slap Deck to play card from");
        }
    }

    /// <summary>
    /// Non-numeric text, or no active game mode, leaves the clock untouched. "45" sets the
    /// remaining time to 45.
    /// </summary>
    public void SetGameTime(string gameTime)
    {
        float newTime = 0f;

        if (float.TryParse(gameTime, out newTime) && rwGameMode.Instance)
        {
            rwGameMode.Instance.WinCondition.SetRemainingTime(newTime);
        }
    }

    public void SpawnAI(string teamId)
    {
        int parsedTeamId = 0;

        if (int.TryParse(teamId, out parsedTeamId))
        {
        }
    }

    public void AddDummyPlayerPrompt(string unused)
    {
        rwPlayerSelectManager selectManager = GameObject.FindObjectOfType<rwPlayerSelectManager>();

        if (!selectManager || !selectManager.CanReceive())
        {
            Debug.LogError("Can't add a dummy player prompt without an active player select manager");
            return;
        }
    }

    public void RemoveDummyPlayerPrompt(string unused)
    {
        rwPlayerSelectManager selectManager = GameObject.FindObjectOfType<rwPlayerSelectManager>();

        if (!selectManager || !selectManager.CanReceive())
        {
            Debug.LogError("Can't add a dummy player prompt without an active player select manager");
            return;
        }
    }

    public void TogglePause(string unused)
    {
        rwPauseManager.Pause(!rwPauseManager.IsPaused);
    }

    public void WipeAchievements(string unused)
    {
        rwPersistanceManager.PlatformServices.WipeUserData();
    }

    public void ForceUnlockAllAchievements(string unused)
    {
        rwPersistanceManager.PlatformServices.DebugUnlockAllAchievements();
    }

    public void ClearAllSaveFiles(string unused)
    {
        rwPersistanceManager.GetSDM().DeleteAll();
    }

    public void TakeScreenShot(string unused)
    {
        // generate file name
        string name = string.Format("rw{0}_{1}_{2}", rwLoadingScreen.currentScene, System.DateTime.Now, unused).Trim().Replace('/','_').Replace(':','_');
        Debug.LogFormat("Taking screenshot at {0}", name);
        Application.CaptureScreenshot(name);
    }

    /// <summary>
    /// Any argument that does not parse as an integer, including an empty one, kills every entry
    /// that currently has a player. "2" kills only the entry whose PlayerID is 2.
    /// </summary>
    public void KillPlayer(string ifUnusedThenAllElsePlayerNumber)
    {
        bool all = true;
        int playerNum = 0;

        if (int.TryParse(ifUnusedThenAllElsePlayerNumber, out playerNum))
        {
            all = false;
        }

        System.Collections.Generic.List<rwPlayerPersistance> players = rwPersistanceManager.PlayerManager.GetCurrentPlayers();

        for (int i = 0; i < players.Count; ++i)
        {
            if (all)
            {
                if (players[i].HasCurrentPlayer)
                {
                    players[i].CurrentPlayer.StartDieHorribly();
                }
            }
            else if (players[i].PlayerID == playerNum && players[i].HasCurrentPlayer)
            {
                players[i].CurrentPlayer.StartDieHorribly();
            }
        }
    }
}
