// The start: does the engine's part of starting the game and no more. It registers the manager
// prefab that start-up loads from Resources/PersistenceManagers, boots the engine stand-in (which
// runs rwPersistanceUberSpawner.CreatePersistence), loads the first scene and runs frames, feeding
// standard input to the Input stand-in and to Rewired player 0 as a keyboard.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Host
{
    public const string FirstScene = "Intro_splash";

    // What the PersistenceManagers prefab holds: the manager, the global hub with its required
    // components, every rule of the project (switched off: the mode's ruleset picks each pair's
    // default), and the cheat console. Fields that start-up does not reach stay empty.
    public static GameObject BuildPersistenceManagers()
    {
        GameObject prefab = Engine.Prefab("PersistenceManagers", typeof(rwPersistanceManager), typeof(rwGlobal), typeof(rwCheatManager));
        prefab.GetComponent<rwPersistanceManager>().acceptsKeyboard = true;
        foreach (Type rule in typeof(ruleBase).Assembly.GetTypes())
            if (rule.IsSubclassOf(typeof(ruleBase)) && !rule.IsAbstract && !rule.ContainsGenericParameters)
                ((ruleBase)prefab.AddComponent(rule)).isActive = false;
        return prefab;
    }

    // Registers the prefab and the keyboard player, then boots into the first scene.
    public static void Start(string persistentDataPath)
    {
        Engine.PersistentDataPath = persistentDataPath;
        Engine.RegisterResource("PersistenceManagers/PersistenceManagers", BuildPersistenceManagers());
        Rewired.ReInput.AddPlayer("Player0", "Keyboard", true);
        Engine.Boot(FirstScene);
    }

    // Applies one line of input (see README) and runs its frames.
    public static void Feed(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 ? words[0] : "";
        string arg = words.Length > 1 ? words[1] : "";
        Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
        switch (verb)
        {
            case "key":
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
                Input.SetKey(key, true);
                Engine.Step();
                Input.SetKey(key, false);
                break;
            case "type":
                Input.SetInputString(arg + "\n");
                Engine.Step();
                break;
            case "button":
                player.SetButton(arg, true);
                Engine.Step();
                player.SetButton(arg, false);
                break;
            case "axis":
                string[] parts = arg.Split(' ');
                player.SetAxis(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture));
                break;
            case "wait":
                Engine.StepSeconds(float.Parse(arg, CultureInfo.InvariantCulture));
                return;
        }
        Engine.Step();
    }

    public static int Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        if (string.IsNullOrEmpty(data))
            data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
        Start(Path.Combine(data, "robot-arena"));
        string line;
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
            Feed(line);
        if (!Engine.QuitRequested)
            Application.Quit();
        Debug.LogFormat("Quit after {0} frames", Time.frameCount);
        return 0;
    }
}
