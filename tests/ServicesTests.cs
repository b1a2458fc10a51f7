// Start-up and service jobs (J2-J12) run through the game's own classes on the stand-ins.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using SimpleJSON;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts the game with Boot or BootSteam, drives it frame by frame through Engine.Step
/// or Engine.StepSeconds, and then checks files under DataPath or the game's static state. Restart
/// is used where a check needs a second run to read what the first one wrote. Boot, Restart,
/// DataPath and Manager are not declared here and come from World.
/// </summary>
public class ServicesTests : World
{
    /// <summary>
    /// Records that the load-complete hook ran. J9 creates one when mapselect is built and asserts
    /// seen after the scene swap.
    /// </summary>
    class LoadSeen : rwLoadCompleteNotify
    {
        public bool seen;
        /// <summary>
        /// The base handler runs first so the notify keeps its normal behaviour, and the flag is
        /// set only once that returns.
        /// </summary>
        protected override void OnLoadComplete() { base.OnLoadComplete(); seen = true; }
    }

    // loading_scene as the scene file holds it: the loading screen with its wipe prefab and canvas.
    static void LoadingSceneBuilder()
    {
        // The builder runs when loading_scene is built, so it must be registered before any scene
        // load starts. J9 and J10 call this after booting and before their first load.
        Engine.RegisterSceneBuilder("loading_scene", scene =>
        {
            rwLoadingScreen screen = new GameObject("LoadingScreen").AddComponent<rwLoadingScreen>();
            // rwLoadingScreen gets its wipe prefab and canvas here because nothing else in these
            // tests assigns them.
            screen.sceneWipePrefab = Engine.Prefab("Wipe", typeof(RectTransform), typeof(Animator));
            screen.canvas = new GameObject("LoadingCanvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        });
    }

    // A player's own copy of a data file (rwJSONUtils reads it before the shipped one).
    void WriteData(string name, string json)
    {
        // The directory comes from the name without its extension. "Saves/global_stats" creates
        // DataPath/Saves, while "build_info" yields DataPath itself.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(DataPath, name)));
        // The ".json" suffix is added only to the file, so callers pass bare names such as
        // "AchConfig".
        File.WriteAllText(Path.Combine(DataPath, name + ".json"), json);
    }

    /// <summary>
    /// Writes a build_info with platform 1 before booting. J3 then finds pcSteamworks as the
    /// platform services, whereas J5 writes platform 0 and gets an "ITCH Build" label.
    /// </summary>
    void BootSteam()
    {
        WriteData("build_info", "{\"major\":1,\"minor\":0,\"iteration\":0,\"platform\":1}");
        Boot();
        Engine.Step();
    }

    /// <summary>
    /// The key is down for exactly one stepped frame and is released without a further step, so the
    /// release is only seen on the caller's next step.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Step();
        Input.SetKey(key, false);
    }

    /// <summary>
    /// Puts the pause manager and its input layer on one object and steps a frame before returning.
    /// J3, J6 and J11 create it before they pause or read rwPauseManager.IsPaused.
    /// </summary>
    static rwPauseManager PauseManager()
    {
        GameObject go = new GameObject("pause");
        rwPauseManager pause = go.AddComponent<rwPauseManager>();
        pause.pauseInputLayer = go.AddComponent<rwUIInputLayer>();
        Engine.Step();
        return pause;
    }

    static rwUIDropText DropText(string name)
    {
        // The label gets its own Text plus a shadow prefab holding another Text. J5 reads the
        // shown string back through GetText.
        rwUIDropText text = new GameObject(name, typeof(RectTransform), typeof(Text)).AddComponent<rwUIDropText>();
        text.textGameObjectPrefab = Engine.Prefab(name + "_shadow", typeof(RectTransform), typeof(Text));
        return text;
    }

    static bool Achieved(pcAchievements ach)
    {
        // The call's own return value is discarded, so only the out flag decides the result.
        bool achieved;
        SteamUserStats.GetAchievement(ach.ToString(), out achieved);
        return achieved;
    }

    [Fact]
    public void J2_LocalSavesAreWrittenOnSceneLoadReadBackAfterRestartAndDeleted()
    {
        // J2 uses the default Boot, not BootSteam, so its saves are the files under
        // DataPath/Saves.
        Boot();
        rwPlayerProfile profile = rwStaticLoading.GetAllPlayerProfiles()[0];
        // A frame is stepped after GetPlayerFile and before the event is counted, giving the file
        // load a frame to finish.
        profile.GetPlayerFile();
        Engine.Step();
        profile.eventTracker.IncrementEvent(rwEventType.SCORE, 2, null);
        profile.SavePlayerFile();
        // The probe is set inside the global stats callback. The assertion expects it in
        // global_stats.json only after the mapselect scene load that follows.
        rwPersistanceManager.GetSDM().GetGlobalStats((ok, file) => file.SetAsInt("probe", 7));
        Engine.Step();
        SceneManager.LoadScene("mapselect");
        Engine.Step();
        string saves = Path.Combine(DataPath, "Saves");
        Assert.Contains("probe", File.ReadAllText(Path.Combine(saves, "global_stats.json")));

        // After Restart the profile is fetched afresh rather than reusing the earlier reference.
        // Its lifetime SCORE total of 2 comes from the increment saved before the restart.
        Restart();
        profile = rwStaticLoading.GetAllPlayerProfiles()[0];
        profile.GetPlayerFile();
        Engine.Step();
        Assert.Equal(2, profile.eventTracker.GetEventLifetimeTotal(rwEventType.SCORE));

        rwPersistanceManager.GetSDM().DeleteAll();
        // Directory.GetFiles lists only files, so DeleteAll is checked on the files directly under
        // Saves.
        Assert.Empty(Directory.GetFiles(saves));
    }

    [Fact]
    public void J3_SteamCloudFilesAchievementsPresenceAndOverlay()
    {
        BootSteam();
        Assert.IsType<pcSteamworks>(rwPersistanceManager.PlatformServices);
        rwJSONObj written = null;
        // written is used right after this call with no step in between, so the test relies on the
        // callback running within the call for a file that does not exist yet.
        rwPersistanceManager.GetSDM().GetSaveFileAsync("Player1", (ok, file) => written = file);
        written.SetAsInt("score", 5);
        rwPersistanceManager.GetSDM().SaveAll();
        Assert.True(SteamRemoteStorage.FileExists("Player1"));

        rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_NICE);
        rwPersistanceManager.PlatformServices.SetRichPresence("Main Menu");
        Assert.True(Achieved(pcAchievements.ACH_NICE));
        Assert.Equal("Main Menu", SteamFriends.GetFriendRichPresence(SteamUser.GetSteamID(), "status"));
        rwPauseManager pause = PauseManager();
        // The pause manager created just before must exist for the overlay to pause the game after
        // one frame.
        SteamUtils.SimulateOverlay(true);
        Engine.Step();
        Assert.True(rwPauseManager.IsPaused);

        // The next run reads the cloud file when the platform reports the read done.
        Restart();
        rwJSONObj read = null;
        // Unlike the first request, the read after Restart is answered on a later frame, so the
        // loop steps up to five frames until the callback has set read.
        rwPersistanceManager.GetSDM().GetSaveFileAsync("Player1", (ok, file) => read = file);
        for (int i = 0; i < 5 && read == null; i++) Engine.Step();
        Assert.Equal(5, read.GetAsInt("score"));

        // A file read from the cloud and changed is written back.
        read.SetAsInt("score", 6);
        rwPersistanceManager.GetSDM().SaveAll();
        byte[] body = File.ReadAllBytes(Path.Combine(DataPath, "cloud", "Player1"));
        // The cloud file body is a BinaryWriter string (a length prefix, then text) holding base64
        // JSON. That is why it is read with ReadString and decoded with LoadFromBase64.
        string base64 = new BinaryReader(new MemoryStream(body)).ReadString();
        Assert.Equal(6, JSONNode.LoadFromBase64(base64)["score"].AsInt);

        // A cloud file not in base64 reads as empty; one gone before its read starts is answered as failed.
        string cloud = Path.Combine(DataPath, "cloud");
        // Player3 has the same BinaryWriter framing but holds plain JSON text. Its read therefore
        // yields an empty file whose score reads as 0.
        using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(cloud, "Player3")))) w.Write("{\"score\":3}");
        File.Copy(Path.Combine(cloud, "Player1"), Path.Combine(cloud, "Player4"));
        rwJSONObj plain = null;
        bool? gone = null;
        rwPersistanceManager.GetSDM().GetSaveFileAsync("Player3", (ok, file) => plain = file);
        rwPersistanceManager.GetSDM().GetSaveFileAsync("Player4", (ok, file) => gone = ok);
        // Player4 is a valid copy of Player1, deleted after its read is requested but before any
        // step. The pending read finds the file gone and reports ok as false.
        File.Delete(Path.Combine(cloud, "Player4"));
        for (int i = 0; i < 5 && gone == null; i++) Engine.Step();
        Assert.Equal(0, plain.GetAsInt("score"));
        Assert.False(gone);

        // the cheat clears every cloud file
        rwPersistanceManager.GetSDM().GetSaveFileAsync("Player2", (ok, file) => file.SetAsInt("score", 1));
        rwPersistanceManager.GetSDM().SaveAll();
        // At least three files remain at this point: Player1, Player3 and the newly saved Player2.
        // Player4 was deleted.
        Assert.True(SteamRemoteStorage.GetFileCount() >= 3);
        // The cheat is called directly on the manager with an empty argument string.
        Manager<rwCheatManager>().ClearAllSaveFiles("");
        Assert.Equal(0, SteamRemoteStorage.GetFileCount());
    }

    [Fact]
    public void J4_EventCountReachingItsThresholdUnlocksThatAchievement()
    {
        // Sets the thresholds: ACH_NICE unlocks at 3 and ACH_SPLODER at 10.
        WriteData("AchConfig", "{\"version\":8,\"ACH_NICE\":3,\"ACH_SPLODER\":10}");
        BootSteam();
        rwPlayerProfile profile = rwStaticLoading.GetAllPlayerProfiles()[0];
        // SCORE reaches 2, below ACH_NICE's 3, so the achievement stays locked.
        profile.eventTracker.IncrementEvent(rwEventType.SCORE, 2, null);
        Assert.False(Achieved(pcAchievements.ACH_NICE));

        // The increment without a count is expected to bring SCORE to 3. That meets ACH_NICE's
        // threshold but stays short of ACH_SPLODER's 10.
        profile.eventTracker.IncrementEvent(rwEventType.SCORE, null);
        Assert.True(Achieved(pcAchievements.ACH_NICE));
        Assert.False(Achieved(pcAchievements.ACH_SPLODER));
    }

    [Fact]
    public void J5_MinutesPlayedAccumulateAndBuildLabelShowsNewOnce()
    {
        // The build is 1.0.1 on platform 0, while the saved stats last saw 1.0.0, so the build
        // counts as new.
        WriteData("build_info", "{\"major\":1,\"minor\":0,\"iteration\":1,\"platform\":0}");
        WriteData("Saves/global_stats", "{\"last_played_major\":1,\"last_played_minor\":0,\"last_played_iteration\":0}");
        Boot();
        rwUIDropText label = DropText("build");
        rwBuildStringUI build = label.gameObject.AddComponent<rwBuildStringUI>();
        build.newText = DropText("new");
        // With 0.5 s frames, 61 s is 122 frames. That passes one full minute but not two, so
        // minutes_played is expected to be 1.
        Engine.FrameTime = 0.5f;
        Engine.StepSeconds(61f);
        Assert.Equal("ITCH Build: 1.0.1", label.GetText());
        Assert.Equal("*NEW!*", build.newText.GetText());
        JSONNode stats = JSON.Parse(File.ReadAllText(Path.Combine(DataPath, "Saves", "global_stats.json")));
        Assert.Equal(1, stats["minutes_played"].AsInt);
        // The last played iteration is raised to the running build's 1. That is why the next run
        // on the same build shows no new marker.
        Assert.Equal(1, stats["last_played_iteration"].AsInt);

        Restart();
        build = DropText("build").gameObject.AddComponent<rwBuildStringUI>();
        build.newText = DropText("new");
        Engine.Step(3);
        Assert.Equal("", build.newText.GetText());

        // Raising major to 2 makes the build new again against the stored 1.0.1.
        WriteData("build_info", "{\"major\":2,\"minor\":0,\"iteration\":0,\"platform\":0}");
        Restart();
        build = DropText("build").gameObject.AddComponent<rwBuildStringUI>();
        build.newText = DropText("new");
        Engine.Step(3);
        Assert.Equal("*NEW!*", build.newText.GetText());
    }

    [Fact]
    public void MinutesKeepSavingWhenTheSaveFileAnswersAtOnce()
    {
        BootSteam();
        Engine.FrameTime = 0.5f;
        // 121 s at 0.5 s per frame is 242 frames, which passes two whole minutes, so the stored
        // total is expected to be 2.
        Engine.StepSeconds(121f);
        int minutes = -1;
        // minutes is read right after the call, so under the Steam boot the callback is expected
        // to run within GetGlobalStats.
        rwPersistanceManager.GetSDM().GetGlobalStats((ok, file) => minutes = file.GetAsInt(rwGlobalSaveData.minutesPlayed));
        Assert.Equal(2, minutes);
    }

    [Fact]
    public void J6_TimersFireOnceWithOvershootClearedNeverAndPausedTimeIsZero()
    {
        Boot();
        rwGlobalTimerCallbackManager timers = Manager<rwGlobalTimerCallbackManager>();
        List<float> fired = new List<float>();
        // The callback receives the overshoot. With 0.02 s frames, the 0.11 s timer would fire on
        // the sixth frame at 0.12 s and pass 0.01.
        timers.AddGlobalTimerCallback(over => fired.Add(over), 0.11f);
        int cleared = timers.AddGlobalTimerCallback(over => fired.Add(-1f), 0.05f);
        // ClearTimerByID reports true for a live timer id, and the cleared 0.05 s callback never
        // adds its -1.
        Assert.True(timers.ClearTimerByID(cleared));
        Engine.Step(30);
        Assert.Single(fired);
        // The overshoot must be strictly positive and at most one frame, and the timer must fire
        // only once within the 30 frames.
        Assert.InRange(fired[0], 0.0001f, Engine.FrameTime);

        PauseManager();
        // While paused, rwGameTime.DeltaTime stays 0. The new 0.05 s timer never reaches its time,
        // so fired still holds the single earlier entry.
        rwPauseManager.Pause(true);
        timers.AddGlobalTimerCallback(over => fired.Add(over), 0.05f);
        Engine.Step(30);
        Assert.Equal(0f, rwGameTime.DeltaTime);
        Assert.Single(fired);
    }

    // The settings menu prefab: the menu with its scroll view and options, each with a label and a
    // value text.
    static GameObject SettingsMenuPrefab(params rwGlobalSettings[] settings)
    {
        GameObject menu = Engine.Prefab("SettingsMenu", typeof(RectTransform), typeof(Animator), typeof(ScrollRect), typeof(rwSettingsMenu));
        menu.GetComponent<rwSettingsMenu>().globalSettings = new List<rwGlobalSettings>(settings);
        menu.GetComponent<rwSettingsMenu>().bAcceptKeyboard = true;
        // The loop runs settings.Length + 1 times, so two settings give three option objects.
        for (int i = 0; i <= settings.Length; i++)
        {
            GameObject option = Engine.Prefab("Option", typeof(RectTransform), typeof(Text), typeof(rwUIDropText), typeof(rwSettingsOption));
            GameObject value = Engine.Prefab("Value", typeof(RectTransform), typeof(Text), typeof(rwUIDropText));
            option.GetComponent<rwUIDropText>().textGameObjectPrefab = Engine.Prefab("Shadow", typeof(RectTransform), typeof(Text));
            value.GetComponent<rwUIDropText>().textGameObjectPrefab = Engine.Prefab("Shadow", typeof(RectTransform), typeof(Text));
            // The value text is parented under its option. Within an option,
            // GetComponentsInChildren<rwUIDropText> therefore returns the option's own text first
            // and the value text second.
            value.transform.SetParent(option.transform, false);
            option.transform.SetParent(menu.transform, false);
        }
        return menu;
    }

    [Fact]
    public void J7_SettingsMenuChangesPersistsStaysSingleAndBackRestoresInput()
    {
        Boot();
        // The menu opened later in this test is built from this prefab.
        rwPersistanceManager.Instance.settingsMenu = SettingsMenuPrefab(rwGlobalSettings.enable_music, rwGlobalSettings.music_volume);
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        rwUIInputLayer main = canvas.AddComponent<rwUIInputLayer>();
        // The main layer is attached first, so the test can see it detached while the menu is open
        // and reattached after Back.
        main.ActivateAndAttach();
        rwSettingsSelect select = new GameObject("Settings", typeof(RectTransform)).AddComponent<rwSettingsSelect>();
        select.canvasToAddTo = canvas.GetComponent<Canvas>();
        Engine.Step();
        // Notify opens the menu, and two frames pass before the menu is looked up.
        select.Notify();
        Engine.Step(2);
        rwSettingsMenu menu = Object.FindObjectOfType<rwSettingsMenu>();
        Assert.DoesNotContain(main, rwPersistanceManager.InputController.attachedLayers);

        // Each input below is held for exactly one stepped frame. Select toggles the first option,
        // Menu_Y -1 moves to the second, and Menu_X +1 raises the volume.
        Rewired.Player keyboard = Rewired.ReInput.players.GetPlayer(0);
        keyboard.SetButton("Select", true);
        Engine.Step();
        keyboard.SetButton("Select", false);
        keyboard.SetAxis("Menu_Y", -1f);
        Engine.Step();
        keyboard.SetAxis("Menu_Y", 0f);
        keyboard.SetAxis("Menu_X", 1f);
        Engine.Step();
        keyboard.SetAxis("Menu_X", 0f);
        Engine.Step();
        rwSettingsOption[] options = menu.GetComponentsInChildren<rwSettingsOption>();
        // Index 1 is the value text nested under the option, and index 0 is the option's label.
        Assert.Equal("OFF", options[0].GetComponentsInChildren<rwUIDropText>()[1].GetText());
        Assert.Equal("90%", options[1].GetComponentsInChildren<rwUIDropText>()[1].GetText());
        // Both changes are already in settings.json, with no explicit save call in the test.
        JSONNode saved = JSON.Parse(File.ReadAllText(Path.Combine(DataPath, "settings.json")));
        Assert.False(saved["enable_music"].AsBool);
        Assert.Equal(0.9f, saved["music_volume"].AsFloat, 3);

        // A second open returns the existing menu instead of creating another.
        Assert.Same(menu, rwPersistanceManager.OpenSettingsMenu(canvas.transform));
        keyboard.SetButton("Back", true);
        Engine.Step();
        keyboard.SetButton("Back", false);
        // Half a second after Back the menu object is destroyed, which Unity's bool conversion on
        // the destroyed object reports as false.
        Engine.StepSeconds(0.5f);
        Assert.False(menu);
        Assert.False(rwPersistanceManager.IsSettingsMenuOpen());
        Assert.Contains(main, rwPersistanceManager.InputController.attachedLayers);
    }

    [Fact]
    public void J8_MusicPlaysContextClipsInOrderLoopsTheLastAndStopsInGame()
    {
        Boot();
        rwMusicManager music = rwMusicManager.Instance;
        AudioSource source = Manager<AudioSource>();
        // A one-second clip: 44100 samples at 44100 Hz.
        AudioClip field = AudioClip.Create("field", 44100, 1, 44100, false);
        music.SetContext(rwMusicContext.MAIN_MENU);
        music.QueueMusic(field);
        Engine.Step();
        Assert.Equal("menu_screen", source.clip.name);
        // The context's own clip plays first, without looping and at volume 0.8. The queued field
        // clip comes next and, as the last in line, loops.
        Assert.False(source.loop);
        Assert.Equal(0.8f, source.volume);
        Engine.StepSeconds(1.1f);
        Assert.Same(field, source.clip);
        Assert.True(source.loop);
        music.SetContext(rwMusicContext.IN_GAME);
        // Switching to IN_GAME stops playback at once, without a step.
        Assert.False(source.isPlaying);
        music.SetContext(rwMusicContext.MAIN_MENU);
        Engine.Step();
        // IN_GAME followed at once by MAIN_MENU, within one frame, still leaves music playing
        // after the next step.
        music.SetContext(rwMusicContext.IN_GAME);
        music.SetContext(rwMusicContext.MAIN_MENU);
        Engine.Step();
        Assert.True(source.isPlaying);
        music.QueueMusic(field);
        Engine.StepSeconds(1.1f);
        Assert.Same(field, source.clip);

        // With enable_music toggled off, a context change leaves the source stopped.
        rwSettingsManager.Settings.ToggleSetting(rwGlobalSettings.enable_music);
        music.SetContext(rwMusicContext.MENUS);
        Engine.Step(3);
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void J9_LoadingScreenSwapsScenesNotifiesClearsPoolsAndQuitsOnlyFromMenu()
    {
        Boot();
        LoadingSceneBuilder();
        LoadSeen notify = null;
        Engine.RegisterSceneBuilder("mapselect", scene => notify = new GameObject("notify").AddComponent<LoadSeen>());
        // The pooled object is kept across loads with DontDestroyOnLoad, yet the assertion after
        // the load expects it destroyed by the pool clearing.
        GameObject pooled = rwStaticLoading.InstantiateInPool(rwPoolType.VFX, Engine.Prefab("spark"));
        Object.DontDestroyOnLoad(pooled);

        rwLoadingScreen.LoadScene(rwLoadScene.MODE_SELECT);
        // Four seconds covers the wipe and the load. Afterwards only mapselect is loaded and the
        // loading flag is off.
        Engine.StepSeconds(4f);
        Assert.Equal("mapselect", SceneManager.GetActiveScene().name);
        Assert.Equal(1, SceneManager.sceneCount);
        Assert.False(rwLoadingScreen.IsLoading);
        Assert.True(notify.seen);
        Assert.False(pooled);
        Assert.True(rwPersistantGameManager.Instance.IsInMenus());
        Assert.True(Cursor.visible);

        // Quit from mode select goes back to mode select; backing out twice reaches the menu.
        rwLoadingScreen.QuitGame();
        Engine.StepSeconds(4f);
        // From mode select, QuitGame loads mode select again instead of quitting.
        Assert.False(Engine.QuitRequested);
        // SceneBackOut is expected to return true each time here. Two steps back from mapselect
        // reach Intro_splash.
        Assert.True(rwLoadingScreen.SceneBackOut());
        Engine.StepSeconds(4f);
        Assert.True(rwLoadingScreen.SceneBackOut());
        Engine.StepSeconds(4f);
        Assert.Equal("Intro_splash", SceneManager.GetActiveScene().name);
        rwLoadingScreen.QuitGame();
        // From Intro_splash the quit request is set within the QuitGame call, with no step.
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void J10_AttractModeLaunchesAiGameCountsDownAndInputEndsIt()
    {
        // The persistence managers prefab is set up for attract mode before it is registered as
        // the resource that boot loads, so registration must come before Engine.Boot.
        GameObject prefab = Host.BuildPersistenceManagers();
        rwPersistanceManager manager = prefab.GetComponent<rwPersistanceManager>();
        manager.doAttract = true;
        manager.attractGameModePrefab = Engine.Prefab("AttractMode", typeof(rwGameMode));
        manager.attractGameModePrefab.GetComponent<rwGameMode>().allowedMaps = new List<string> { "Rocky Field" };
        manager.aiPersistancePrefab = Engine.Prefab("AI", typeof(rwPlayerPersistance));
        manager.aiPersistancePrefab.GetComponent<rwPlayerPersistance>().playerGameObjectPrefab = Engine.Prefab("AIBot", typeof(rwPlayerAI));
        prefab.GetComponent<rwGlobal>().attractModeTimer = 6f;
        Engine.RegisterResource("PersistenceManagers/PersistenceManagers", prefab);
        Rewired.ReInput.AddPlayer("Player0", "Keyboard", true);
        Engine.Boot(Host.FirstScene);
        LoadingSceneBuilder();
        Engine.StepSeconds(1.5f);

        // F12 starts attract mode at once, with four AI players built from aiPersistancePrefab.
        Press(KeyCode.F12);
        Assert.True(rwGlobal.IsInAttractMode());
        Assert.Equal(4, rwPersistanceManager.PlayerManager.GetCurrentAIPlayers().Count);
        Engine.StepSeconds(4f);
        // The attract game plays on the one allowed map, whose scene name appears here as it
        // stands.
        Assert.Equal("feild_rocky_victorybal", SceneManager.GetActiveScene().name);
        Engine.StepSeconds(5f);
        // Five more seconds later, the attract game has ended and the game is back in mapselect.
        Assert.Equal("mapselect", SceneManager.GetActiveScene().name);

        // A Select press from player 0 ends attract mode. After the load the AI players are gone
        // and mapselect stays active.
        Rewired.ReInput.players.GetPlayer(0).SetButton("Select", true);
        Engine.Step();
        Rewired.ReInput.players.GetPlayer(0).SetButton("Select", false);
        Engine.StepSeconds(4f);
        Assert.False(rwGlobal.IsInAttractMode());
        Assert.Equal("mapselect", SceneManager.GetActiveScene().name);
        Assert.Empty(rwPersistanceManager.PlayerManager.GetCurrentAIPlayers());
    }

    [Fact]
    public void J11_CheatHotkeysAndTypedCommandsRunByName()
    {
        Boot();
        Assert.NotNull(rwPersistanceManager.Instance.GetCheatManager());
        PauseManager();
        // F1 pauses the game, given the pause manager created just before.
        Press(KeyCode.F1);
        Assert.True(rwPauseManager.IsPaused);

        WriteData("Saves/old", "{}");
        // BackQuote opens the typed command input. The text is submitted by its trailing newline,
        // and its first word names the cheat.
        Press(KeyCode.BackQuote);
        Input.SetInputString("ClearAllSaveFiles now\n");
        Engine.Step();
        // The ClearAllSaveFiles command removes the save written just before.
        Assert.False(File.Exists(Path.Combine(DataPath, "Saves", "old.json")));

        Press(KeyCode.BackQuote);
        Input.SetInputString("Nonsense 1\n");
        Engine.Step();
        // An unknown name is reported through a GUILayout label that names only the command word,
        // without its argument.
        Assert.Contains("Cheat Error: Could not find cheat command Nonsense", GUILayout.Labels);
    }

    [Fact]
    public void J12_BlackboardAndConfigValuesRoundTrip()
    {
        Boot();
        rwGlobal global = rwPersistanceManager.Global();
        rwBlackboard board = rwGlobal.Blackboard;
        // Five values of five types are registered with no-op change callbacks.
        board.InitValue("flag", true, v => { });
        board.InitValue("aim", new Vector2(1.5f, -2f), v => { });
        board.InitValue("speed", 2.5f, v => { });
        board.InitValue("ball_appearance", "ball_spiked", v => { });
        board.InitValue("reach", new Vector3(0.125f, 2f, -3.75f), v => { });
        string oldDataPath = Engine.DataPath;
        // Engine.DataPath points at the test's DataPath so config and saves land there. The
        // finally block restores it even if something throws.
        Engine.DataPath = DataPath;
        // The RuleConfig folder is created before the config is loaded, and Config.json is read
        // from it afterwards.
        Directory.CreateDirectory(Path.Combine(DataPath, "Resources", "RuleConfig"));
        try
        {
            rwGlobalConfig.Instance.LoadInConfigValues();
            // The loaded value 30 wins over the default 99.
            Assert.Equal(30, rwGlobalConfig.Instance.RegisterAndReceiveConfig<int>("inactive_card_spawn_seconds", 99));
            // Registering a new key with its default adds it to the config file, where it later
            // appears under the Vector3 group.
            rwGlobalConfig.Instance.RegisterAndReceiveConfig<Vector3>("offset", new Vector3(1.25f, -0.05f, 3f));
            // SaveAll runs before every value is overwritten. LoadAll then restores the saved
            // ones, and the assertions below check that each type round-trips.
            global.SaveAll(DataPath);
            board.SetValue("flag", false);
            board.SetValue("aim", Vector2.zero);
            board.SetValue("speed", 0f);
            board.SetValue("ball_appearance", "");
            board.SetValue("reach", Vector3.zero);
            global.LoadAll(DataPath);
        }
        finally { Engine.DataPath = oldDataPath; }

        Assert.True(board.GetValue("flag", false));
        Assert.Equal(new Vector2(1.5f, -2f), board.GetValue("aim", Vector2.zero));
        Assert.Equal(2.5f, board.GetValue("speed", 0f));
        Assert.Equal("ball_spiked", board.GetValue("ball_appearance", ""));
        Assert.Equal(new Vector3(0.125f, 2f, -3.75f), board.GetValue("reach", Vector3.zero));

        // a comma-decimal locale reads the same file back alike
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under de-DE the comma is the decimal mark, yet the reads below must still give 0.5 and
        // 2.5.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        object half;
        try
        {
            // This board file is the one global.SaveAll wrote under Saves/Blackboards, named after
            // the board's object.
            board.LoadInValues(JSON.Parse(File.ReadAllText(Path.Combine(DataPath, "Saves", "Blackboards", board.name + ".json"))).AsObject);
            half = rwGlobalConfig.GetObject(typeof(float), "0.5"); // as the shipped config writes it
        }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal(0.5f, half);
        Assert.Equal(2.5f, board.GetValue("speed", 0f));
        Assert.Equal(new Vector2(1.5f, -2f), board.GetValue("aim", Vector2.zero));
        JSONNode config = JSON.Parse(File.ReadAllText(Path.Combine(DataPath, "Resources", "RuleConfig", "Config.json")));
        // The config stores values as strings grouped by type name. Index 0 is the Int32 group and
        // index 2 the Vector3 group.
        Assert.Equal("30", config["config"][0]["Int32"][0]["inactive_card_spawn_seconds"].Value);
        Assert.Equal(new Vector3(1.25f, -0.05f, 3f), rwGlobalConfig.GetObject(typeof(Vector3), config["config"][2]["Vector3"][0]["offset"].Value));
        // A second registration of the same key still returns 30.
        Assert.Equal(30, rwGlobalConfig.Instance.RegisterAndReceiveConfig<int>("inactive_card_spawn_seconds", 99));

        // A board of its own copies the global values under their types.
        rwBlackboard own = new GameObject("own", typeof(rwBlackboard)).GetComponent<rwBlackboard>();
        // CopyFrom gives the new board the same values under their types, so speed reads 2.5.
        own.CopyFrom(board);
        Assert.Equal(2.5f, own.GetValue("speed", 0f));
    }
}
