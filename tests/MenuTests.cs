/*
 * Drives menu scenes, built in code by the static builders, through the World base by feeding
 * player 0's input one frame at a time. Each test then checks component state, the loading
 * screen's next scene and the console output it captured. The constructor redirects Console into a
 * per-instance StringWriter so AssertRanClean can scan everything logged, and Dispose restores the
 * real writer before base teardown. Press, Key and Stick each take two frames: the input is set
 * for one frame and cleared for the next. In most tests Boot runs before anything is built,
 * because the builders and helpers read managers that exist only after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The menu jobs J13-J18: the menus built as their scenes hold them, driven by player 0.
public class MenuTests : World
{
    /// <summary>
    /// Captured by the field initializer, which runs before the constructor swaps Console's writer,
    /// so this holds the writer that was active before.
    /// </summary>
    readonly TextWriter stdout = Console.Out;
    readonly StringWriter log = new StringWriter();

    public MenuTests()
    {
        // xUnit makes a new instance per test, so each test's log starts empty.
        Console.SetOut(log);
    }

    // The build (this test's copy) says Steam, so the Steam services (achievements, overlay) start.
    static void UseSteam()
    {
        // Called before Boot in the tests that check achievements or the overlay, so the platform
        // is already set when boot starts its services.
        rwBuildNotification.SetPlatformID((int)rwPlatform.STEAM);
    }

    static bool Achieved(pcAchievements achievement)
    {
        bool achieved;
        // Looks the achievement up by its enum name; the call's own return value is ignored and
        // only the out flag is reported.
        Steamworks.SteamUserStats.GetAchievement(achievement.ToString(), out achieved);
        return achieved;
    }

    public override void Dispose()
    {
        // Restored before base.Dispose, so anything written during the base teardown goes to the
        // original writer, not the log.
        Console.SetOut(stdout);
        base.Dispose();
    }

    // What the job logged must hold no exception; the log shows when it does.
    void AssertRanClean()
    {
        // The message argument is the whole log, so a failure prints what was written. Only the
        // text "Exception:" with its colon counts.
        Assert.False(log.ToString().Contains("Exception:"), log.ToString());
    }

    /// <summary>
    /// Re-fetched from ReInput on each access rather than cached.
    /// </summary>
    static Player P0 { get { return ReInput.players.GetPlayer(0); } }

    // Player 0 presses and releases an action, a frame each.
    static void Press(string action)
    {
        // The button is held for one frame and released on the next, so back-to-back Press calls
        // register as separate presses rather than one long hold.
        P0.SetButton(action, true);
        Engine.Step();
        P0.SetButton(action, false);
        Engine.Step();
    }

    static void Key(KeyCode key)
    {
        // Same two-frame press and release as Press, but on a raw Unity key rather than a player
        // action.
        Input.SetKey(key, true);
        Engine.Step();
        Input.SetKey(key, false);
        Engine.Step();
    }

    static GameObject UI(string name, Transform parent, params Type[] components)
    {
        // RectTransform is given at construction so UI children lay out in canvas space. SetParent
        // with false keeps local values rather than world position. A null parent leaves the
        // object at the scene root.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent) go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    static T UI<T>(string name, Transform parent) where T : Component
    {
        // Adds only T and returns that component, not the GameObject.
        return UI(name, parent, typeof(T)).GetComponent<T>();
    }

    static rwUIDropText DropText(string name, Transform parent)
    {
        // The drop text needs a Text on the same object and a prefab for the shadow copy it makes.
        rwUIDropText drop = UI(name, parent, typeof(Text), typeof(rwUIDropText)).GetComponent<rwUIDropText>();
        drop.textGameObjectPrefab = Engine.Prefab("shadow", typeof(RectTransform), typeof(Text));
        return drop;
    }

    static T Layer<T>(string name, Transform parent) where T : rwInputLayer
    {
        // Every layer built here accepts keyboard input. The pad test turns this off afterwards so
        // that only joysticks count.
        T layer = UI<T>(name, parent);
        layer.bAcceptKeyboard = true;
        return layer;
    }

    // The loading scene as it is built: the loading screen with its canvas and wipe.
    static void RegisterLoadingScene()
    {
        // The builder runs whenever the named scene loads. The tests that reach this scene step
        // one to two seconds, well past the 0.2 second minimum loading time.
        Engine.RegisterSceneBuilder("loading_scene", scene =>
        {
            rwLoadingScreen screen = new GameObject("loading").AddComponent<rwLoadingScreen>();
            screen.canvas = new GameObject("canvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
            screen.sceneWipePrefab = Engine.Prefab("wipe", typeof(RectTransform), typeof(Animator));
            screen.minLoadingTime = 0.2f;
        });
    }

    static GameObject ModePrefab()
    {
        // The mode's only allowed map is "Rocky Field", which must match the selector's mapName in
        // BuildModeSelect for the map step to accept it.
        GameObject prefab = Engine.Prefab("VictoryballMode", typeof(rwVictoryBallGameMode));
        rwGameMode mode = prefab.GetComponent<rwGameMode>();
        mode.modeName = "Victoryball";
        mode.modeDescription = "score goals";
        mode.allowedMaps = new List<string> { "Rocky Field" };
        return prefab;
    }

    // The mode-select scene: a swap over the mode, map, controls and play layers.
    static rwUICenterCanvasSwap BuildModeSelect()
    {
        // The layers are children of the canvas, not of the swap; the swap reaches them only
        // through subMenus.
        Transform canvas = UI("canvas", null, typeof(Canvas)).transform;
        rwUICenterCanvasSwap swap = UI<rwUICenterCanvasSwap>("swap", canvas);
        swap.subMenus = new List<rwUIInputLayer>();

        rwUIInputLayer modes = Layer<rwUIInputLayer>("modes", canvas);
        rwModeSelect mode = UI<rwModeSelect>("victoryball", modes.transform);
        mode.gameModePrefab = ModePrefab();
        modes.startingElement = mode;

        rwUIInputLayer maps = Layer<rwUIInputLayer>("maps", canvas);
        rwUIMapSelector map = UI<rwUIMapSelector>("rocky", maps.transform);
        // The preview image and the name text hang off the canvas, outside the maps layer, so they
        // stay up as layers change.
        map.imageRef = UI<Image>("preview", canvas);
        map.modeSetText = DropText("mapName", canvas);
        map.mapName = "Rocky Field";
        maps.startingElement = map;

        rwUIInputLayer controls = Layer<rwUIInputLayer>("controls", canvas);
        controls.startingElement = UI<rwControlsAck>("ok", controls.transform);

        rwUIInputLayer play = Layer<rwUIInputLayer>("play", canvas);
        rwPlaySelect playSelect = UI<rwPlaySelect>("play", play.transform);
        // J13 expects this name as the loading screen's next scene once play is chosen.
        playSelect.levelName = "playerselect";
        play.startingElement = playSelect;

        // The list order is the step order, mode then map then controls then play. J13's Select
        // and Back presses walk it in this order.
        swap.subMenus.AddRange(new[] { modes, maps, controls, play });
        return swap;
    }

    static void Stick(string axis, float value)
    {
        // The axis is held for one frame and then zeroed, so each call moves a menu by one step.
        P0.SetAxis(axis, value);
        Engine.Step();
        P0.SetAxis(axis, 0f);
        Engine.Step();
    }

    // The player-select scene: the manager under a scaled canvas, with the slot prefab it makes per
    // device (model, team and profile pickers, a ready picker two levels down).
    static rwPlayerSelectManager BuildPlayerSelect()
    {
        GameObject canvas = UI("canvas", null, typeof(Canvas), typeof(CanvasScaler), typeof(rwAutoResolutionAdjust));
        // 896 by 504 is the layout size the scaler fits to the screen.
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(896, 504);
        // The manager is itself an input layer and starts active, so player 0 can join without
        // another menu opening it first.
        rwPlayerSelectManager manager = Layer<rwPlayerSelectManager>("select", canvas.transform);
        manager.startActive = true;
        manager.parentCanvas = canvas.GetComponent<Canvas>();
        manager.noControllersWarning = DropText("noPads", canvas.transform);
        manager.playerSelectCamRoot = new GameObject("camRoot").transform;
        manager.timerCountDown = UI("timer", canvas.transform, typeof(Text), typeof(rwUIElement)).GetComponent<rwUIElement>();
        // After everyone is ready the countdown runs one second; J14 then steps two seconds,
        // enough for it to finish.
        manager.timerCountDownMax = 1f;
        manager.nextScene = "mapselect";

        // The slot prefab is the template the manager instantiates for each device.
        GameObject slotPrefab = Engine.Prefab("slot", typeof(RectTransform), typeof(rwPlayerSlot));
        rwPlayerSlot slot = slotPrefab.GetComponent<rwPlayerSlot>();
        // Each child prefab is parented under the slot prefab so it is copied along with every
        // slot instance.
        Func<string, Type[], GameObject> kid = (name, types) =>
        {
            GameObject go = Engine.Prefab(name, typeof(RectTransform));
            foreach (Type t in types) go.AddComponent(t);
            go.transform.SetParent(slotPrefab.transform, false);
            return go;
        };
        // Menu_Y moves through this list in order, index 0 model, 1 team, 2 profile; J14 reads the
        // profile text at index 2.
        slot.NavigatableUI = new List<rwPicker> {
            kid("model", new[] { typeof(rwRoboPicker) }).GetComponent<rwPicker>(),
            kid("team", new[] { typeof(Text), typeof(rwTeamPicker) }).GetComponent<rwPicker>(),
            kid("profile", new[] { typeof(Text), typeof(rwProfiePicker) }).GetComponent<rwPicker>() };
        GameObject ready = Engine.Prefab("ready", typeof(RectTransform), typeof(Text), typeof(rwUIDropText), typeof(rwReadyToPlayPicker));
        // The ready picker sits under readyRow, two levels below the slot root, and is not in
        // NavigatableUI. The slot reaches it only through readyPicker.
        ready.transform.SetParent(kid("readyRow", new Type[0]).transform, false);
        ready.GetComponent<rwUIDropText>().textGameObjectPrefab = Engine.Prefab("shadow", typeof(RectTransform), typeof(Text));
        rwReadyToPlayPicker readyPicker = ready.GetComponent<rwReadyToPlayPicker>();
        readyPicker.readyFlashers = kid("flashers", new Type[0]);
        slot.readyPicker = readyPicker;
        slot.preJoinUI = kid("pre", new Type[0]);
        slot.postJoinUI = kid("post", new Type[0]);
        slot.promptText = kid("prompt", new[] { typeof(Text) }).GetComponent<Text>();
        slot.playerIndexIndicator = kid("index", new[] { typeof(Text) }).GetComponent<Text>();
        slot.selectionBackdrop = kid("backdrop", new Type[0]);
        slot.selectionLeftArrow = kid("left", new[] { typeof(rwUIElement) }).GetComponent<rwUIElement>();
        slot.selectionRightArrow = kid("right", new[] { typeof(rwUIElement) }).GetComponent<rwUIElement>();
        slot.renderTargetOutput = kid("render", new[] { typeof(RawImage) }).GetComponent<RawImage>();
        // The list starts empty.
        slot.renderTextures = new List<RenderTexture>();
        slot.cameraRenderTargetPrefab = Engine.Prefab("pickerCam", typeof(Camera));
        slot.moveCurve = new AnimationCurve();
        manager.playerSlotPrefab = slotPrefab;
        return manager;
    }

    static void LoadModels()
    {
        // The persistence prefab makes a player record on demand, with its hand and robot prefabs.
        GameObject persistance = Engine.Prefab("PlayerPersistance", typeof(rwPlayerPersistance));
        persistance.GetComponent<rwPlayerPersistance>().slapHandPrefab = Engine.Prefab("Hand", typeof(rwSlapHand));
        persistance.GetComponent<rwPlayerPersistance>().playerGameObjectPrefab = Engine.Prefab("Robot");
        Manager<rwPersistantPlayerManager>().playerPersistancePrefab = persistance;
        // The list order sets the model indices: Robo is 0 and Tank is 1. J14 expects ModelIndex 1
        // after one step right.
        Manager<rwStaticLoading>().modelPrefabs = new List<GameObject> { Engine.Prefab("Robo"), Engine.Prefab("Tank") };
    }

    [Fact]
    public void J14_PlayerJoinsPicksReadiesAndTheGameLaunches()
    {
        Boot();
        LoadModels();
        // The mode is set before the player-select scene is built.
        rwPersistantGameManager.Instance.SetGameMode(ModePrefab());
        rwPlayerSelectManager manager = BuildPlayerSelect();
        // Two frames so the manager and its layer start before input arrives.
        Engine.Step(2);

        // Trace: one step right from model 0 gives Tank, index 1, shown as "P1: Tank" for player
        // index 0. One step right on team gives CurrentTeamID 1. One step right on profile gives
        // "Player2".
        Press("Select");            // join
        Stick("Menu_X", 1f);        // model: Tank
        Stick("Menu_Y", -1f);       // down to the team
        Stick("Menu_X", 1f);        // team: Blues
        Stick("Menu_Y", -1f);       // down to the profile
        Stick("Menu_X", 1f);        // profile: Player2
        Press("Select");            // ready

        rwPlayerSlot slot = manager.GetPrompt(0);
        Assert.Equal("P1: Tank", slot.playerIndexIndicator.text);
        Assert.Equal("Player2", slot.NavigatableUI[2].GetComponent<Text>().text);
        rwPlayerPersistance player = rwPersistantPlayerManager.Instance.GetOrAddPlayer(0);
        Assert.Equal(1, player.ModelIndex);
        Assert.Equal(1, player.CurrentTeamID);

        // Two seconds exceeds the one second countdown, so the load begins; the asserted next
        // scene is the mode's field scene.
        Engine.StepSeconds(2f);
        Assert.Equal("feild_rocky_victorybal", rwLoadingScreen.nextScene);
        AssertRanClean();
    }

    [Fact]
    public void J14_UnreadyThenBackLeavesThenBacksOut()
    {
        Boot();
        LoadModels();
        rwPlayerSelectManager manager = BuildPlayerSelect();
        Engine.Step(2);
        // The first Select joins and the second readies, which puts the player in the game.
        Press("Select");
        Press("Select");
        rwPlayerPersistance player = rwPersistantPlayerManager.Instance.GetOrAddPlayer(0);
        Assert.True(player.IsInGame);

        // Back steps out one stage at a time: the first un-readies and clears IsInGame, so no load
        // starts even after two seconds.
        Press("Back");              // un-ready: the countdown stops
        Engine.StepSeconds(2f);
        Assert.True(manager.GetPrompt(0).IsInGame());
        Assert.False(manager.GetPrompt(0).IsReady());
        Assert.False(player.IsInGame);
        Assert.False(rwLoadingScreen.IsLoading);

        // The second Back leaves the slot but does not yet back out.
        Press("Back");              // leave the slot
        Assert.False(manager.GetPrompt(0).IsInGame());
        Assert.False(manager.WantsBackout);
        // Only with no one joined does Back set WantsBackout.
        Press("Back");              // nobody joined: back out of the menu
        Assert.True(manager.WantsBackout);
        AssertRanClean();
    }

    static rwControlsScreen BuildControlsScreen()
    {
        // Built at the root, not under a canvas. readyList starts empty and the screen adds
        // entries as input sources appear.
        rwControlsScreen screen = Layer<rwControlsScreen>("controls", null);
        screen.startActive = true;
        screen.timeRemainOnScreen = 10f;
        screen.nextSceneToLoad = "feild_rocky_victorybal";
        screen.readyList = new List<bool>();
        screen.timerUI = UI<Text>("timer", screen.transform);
        return screen;
    }

    [Fact]
    public void J15_ControlsScreenCountsDownAndEveryoneReadyCutsItShort()
    {
        Boot();
        rwControlsScreen screen = BuildControlsScreen();
        Engine.StepSeconds(1f);
        // Ten seconds minus one, shown as two digits.
        Assert.Equal("09", screen.timerUI.text);

        // Once everyone in readyList is ready, the remaining time drops to about two seconds,
        // which the next 2.1 seconds then exhausts.
        Press("Select");
        Assert.InRange(screen.timeRemainOnScreen, 1.9f, 2f);
        Engine.StepSeconds(2.1f);
        Assert.Equal("feild_rocky_victorybal", rwLoadingScreen.nextScene);
        AssertRanClean();
    }

    [Fact]
    public void ControlsScreenReadiesFollowPadsThatComeAndGo()
    {
        Boot();
        rwControlsScreen screen = BuildControlsScreen();
        // Keyboard off, so readyList follows joysticks only. Connecting, disconnecting and
        // reconnecting a pad must leave a single entry.
        screen.bAcceptKeyboard = false;
        Engine.Step();
        Joystick pad = ReInput.ConnectJoystick(0, "pad");
        ReInput.DisconnectJoystick(pad.id);
        ReInput.ConnectJoystick(0, "pad");
        Assert.Single(screen.readyList);

        // With the single pad's entry readied, the same two second cut applies.
        Press("Select");
        Assert.InRange(screen.timeRemainOnScreen, 1.9f, 2f);
        AssertRanClean();
    }

    // The main menu with its credits entry, and the credits screen it opens.
    static rwCreditsScreen BuildCredits(out GameObject menuPanel)
    {
        GameObject canvas = UI("canvas", null, typeof(Canvas), typeof(CanvasScaler), typeof(rwAutoResolutionAdjust));
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(896, 504);
        // The main menu layer with one entry, the credits selector.
        rwUIInputLayer menu = Layer<rwUIInputLayer>("menu", canvas.transform);
        menu.startActive = true;
        rwCreditsSelect entry = UI<rwCreditsSelect>("credits", menu.transform);
        menu.startingElement = entry;
        menuPanel = menu.gameObject;

        rwCreditsScreen credits = Layer<rwCreditsScreen>("creditsScreen", canvas.transform);
        credits.canvasRef = canvas.GetComponent<Canvas>();
        // The credits screen hides the menu panel while it shows and brings it back when it
        // closes.
        credits.toHide.Add(menuPanel);
        // At 500 units per second, J16 waits totalScrollLength / 500 plus 0.2 seconds. For example
        // a 1000 unit length gives 2.2 seconds.
        credits.autoScrollSpeed = 500f;
        // Each segment carries a nested name text, and the two drop texts each need their own
        // shadow prefab.
        GameObject segment = Engine.Prefab("segment", typeof(RectTransform), typeof(Text), typeof(rwUIDropText), typeof(rwCreditsSegment));
        GameObject name = Engine.Prefab("name", typeof(RectTransform), typeof(Text), typeof(rwUIDropText));
        name.transform.SetParent(segment.transform, false);
        segment.GetComponent<rwUIDropText>().textGameObjectPrefab = Engine.Prefab("shadow", typeof(RectTransform), typeof(Text));
        name.GetComponent<rwUIDropText>().textGameObjectPrefab = Engine.Prefab("shadow", typeof(RectTransform), typeof(Text));
        segment.GetComponent<rwCreditsSegment>().nameText = name.GetComponent<rwUIDropText>();
        credits.segmentPrefab = segment;
        entry.screenToActivate = credits;
        return credits;
    }

    [Fact]
    public void J16_CreditsStackScrollAndBackOutAtTheEndOrOnBack()
    {
        UseSteam();
        Boot();
        GameObject menuPanel;
        rwCreditsScreen credits = BuildCredits(out menuPanel);
        Engine.Step();
        // After one frame the screen has built two segments. The second's top is below the first's
        // bottom, so they stack downward without overlap.
        Assert.Equal(2, credits.segmentsList.Count);
        Assert.True(credits.segmentsList[1].GetTop().y < credits.segmentsList[0].GetBottom().y);

        Press("Select");
        Engine.StepSeconds(0.3f);
        Assert.False(menuPanel.activeSelf);
        Assert.True(credits.scrollAmt > 0f);
        // Back closes early: the menu returns, scrollAmt resets to zero, and no achievement is
        // granted.
        Press("Back");
        Assert.True(menuPanel.activeSelf);
        Assert.Equal(0f, credits.scrollAmt);
        Assert.False(Achieved(pcAchievements.ACH_HOMEWORK));

        Press("Select");
        // Scrolling to the end closes the screen by itself and grants the achievement; the screen
        // then stops taking input.
        Engine.StepSeconds(credits.totalScrollLength / credits.autoScrollSpeed + 0.2f);
        Assert.True(menuPanel.activeSelf);
        Assert.False(credits.CanReceive());
        Assert.True(Achieved(pcAchievements.ACH_HOMEWORK));
        AssertRanClean();
    }

    // A match scene's pause parts: the game camera facing the field, a robot, the pause menu with
    // its resume entry, and the pause manager.
    static rwPauseManager BuildPause(out rwGameCamera camera, out rwBase robot, out rwUIInputLayer pauseMenu)
    {
        GameObject scoreBoard = new GameObject("scoreboard");
        // The scoreboard's position is the point the camera turns toward while paused.
        scoreBoard.transform.position = new Vector3(0f, 10f, 10f);
        camera = new GameObject("camera", typeof(Camera), typeof(rwGameCamera)).GetComponent<rwGameCamera>();
        camera.scoreBoard = scoreBoard;
        // The turn lasts at most 0.2 seconds. The pause curve rises from 0 to 1 and the unpause
        // curve falls from 1 to 0, so the steps of 0.3 and 0.5 seconds cover each turn.
        camera.pauseTransitionMaxTime = 0.2f;
        camera.pauseLookAtScoreboardCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        camera.unpauseLookAtFieldCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
        robot = new GameObject("robot").AddComponent<rwBase>();
        // The pause menu is not started active; the pause manager attaches it to the input
        // controller when pausing.
        pauseMenu = Layer<rwUIInputLayer>("pauseMenu", null);
        pauseMenu.startingElement = UI<rwResumeGameUI>("resume", pauseMenu.transform);
        rwPauseManager pause = new GameObject("pause").AddComponent<rwPauseManager>();
        pause.pauseInputLayer = pauseMenu;
        return pause;
    }

    [Fact]
    public void J17_PauseSuspendsEverythingAndResumeRestoresIt()
    {
        UseSteam();
        Boot();
        rwGameCamera camera;
        rwBase robot;
        rwUIInputLayer pauseMenu;
        BuildPause(out camera, out robot, out pauseMenu);
        Engine.Step();

        // Escape pauses, and while paused game time, the robot and the camera all report zero
        // DeltaTime.
        Key(KeyCode.Escape);
        Engine.StepSeconds(0.3f);   // the camera turns to the scoreboard
        Assert.True(rwPauseManager.IsPaused);
        Assert.Equal(0f, rwGameTime.DeltaTime);
        Assert.Equal(0f, robot.DeltaTime);
        Assert.Equal(0f, camera.DeltaTime);
        Assert.Contains(pauseMenu, rwInputController.Instance.attachedLayers);

        // Resume clears IsPaused at once, but IsTransitioning stays set until the camera has
        // turned back to the field.
        Press("Select");            // resume: the camera turns back to the field first
        Assert.False(rwPauseManager.IsPaused);
        Assert.True(rwPauseManager.IsTransitioning);
        Engine.StepSeconds(0.5f);
        Assert.False(rwPauseManager.IsTransitioning);
        Assert.True(robot.DeltaTime > 0f);
        Assert.True(camera.IsLookingAtFeild());
        Assert.DoesNotContain(pauseMenu, rwInputController.Instance.attachedLayers);

        // The Steam overlay opening pauses the game, and closing it unpauses.
        Steamworks.SteamUtils.SimulateOverlay(true);
        Engine.StepSeconds(0.3f);
        Assert.True(rwPauseManager.IsPaused);
        Steamworks.SteamUtils.SimulateOverlay(false);
        Engine.StepSeconds(0.5f);
        Assert.False(rwPauseManager.IsPaused);
        Assert.True(robot.DeltaTime > 0f);

        // The backquote key followed by the typed line "TogglePause" and a newline pauses again.
        Key(KeyCode.BackQuote);
        Input.SetInputString("TogglePause\n");
        Engine.Step();
        Assert.True(rwPauseManager.IsPaused);

        // quitting from the pause menu leaves nothing that outlives the scene suspended
        RegisterLoadingScene();
        rwLoadSceneUI toModeSelect = UI<rwLoadSceneUI>("modeSelect", pauseMenu.transform);
        toModeSelect.sceneToLoad = rwLoadScene.MODE_SELECT;
        // Notify is called directly instead of through a key or button press.
        toModeSelect.Notify();
        Engine.StepSeconds(2f);
        Assert.Equal("mapselect", SceneManager.GetActiveScene().name);
        // After the quit from a paused state, persistent objects must run with a nonzero DeltaTime
        // again.
        Assert.True(rwPersistanceManager.Global().DeltaTime > 0f);
        AssertRanClean();
    }

    // The main menu: the legacy key control and a layer of entries, the first one on top.
    static rwUIInputLayer BuildMainMenu(params rwUIElement[] entries)
    {
        // Adds the menu key control next to the menu.
        new GameObject("menuControl").AddComponent<rwMenuControl>();
        // The layer is found as the first entry's parent, so the entries must already be children
        // of a layer.
        rwUIInputLayer menu = entries[0].transform.parent.GetComponent<rwUIInputLayer>();
        menu.startActive = true;
        menu.startingElement = entries[0];
        // Links each entry down to the next, so Menu_Y moves from entry to entry. A single entry
        // gets no links.
        for (int i = 1; i < entries.Length; ++i)
        {
            entries[i - 1].elementDOWN = entries[i];
        }
        return menu;
    }

    static GameObject GoodbyeCard()
    {
        // A card prefab with one drop text child that the quit entry fills in.
        GameObject card = Engine.Prefab("goodbye", typeof(RectTransform));
        GameObject text = Engine.Prefab("text", typeof(RectTransform), typeof(Text), typeof(rwUIDropText));
        text.GetComponent<rwUIDropText>().textGameObjectPrefab = Engine.Prefab("shadow", typeof(RectTransform), typeof(Text));
        text.transform.SetParent(card.transform, false);
        return card;
    }

    [Fact]
    public void J18_MenuKeysEnterAttractAndEntriesLoadScenesByEnum()
    {
        Boot();
        Transform menu = Layer<rwUIInputLayer>("menu", null).transform;
        rwLoadSceneUI play = UI<rwLoadSceneUI>("play", menu);
        play.sceneToLoad = rwLoadScene.MODE_SELECT;
        BuildMainMenu(play);
        Engine.Step();

        // F3 puts the game into attract mode.
        Key(KeyCode.F3);
        Assert.True(rwPersistantGameManager.Instance.IsInAttractMode());

        // The play entry's MODE_SELECT value loads the scene named "mapselect".
        Press("Select");
        Assert.True(rwLoadingScreen.IsLoading);
        Assert.Equal("mapselect", rwLoadingScreen.nextScene);
        AssertRanClean();
    }

    [Fact]
    public void J18_QuitSelectShowsAGoodbyeThenQuits()
    {
        Boot();
        Transform menu = Layer<rwUIInputLayer>("menu", null).transform;
        rwQuitSelect quit = UI<rwQuitSelect>("quit", menu);
        quit.goodbyeScoreCardUpdateObj = GoodbyeCard();
        quit.goodbyeTexts = new List<string> { "BYE" };
        BuildMainMenu(quit);
        Engine.Step();

        // Select shows the goodbye text right away. The quit request comes after 1.2 seconds and
        // before 1.6 seconds.
        Press("Select");
        Assert.Contains(menu.GetComponentsInChildren<Text>(), t => t.text == "BYE");
        Engine.StepSeconds(1.2f);
        Assert.False(Engine.QuitRequested);
        Engine.StepSeconds(0.4f);
        Assert.True(Engine.QuitRequested);
        AssertRanClean();
    }

    [Fact]
    public void QuitSelectNotValidOnlyShowsABuildCardAndQuitOptionQuitsFromTheMenu()
    {
        Boot();
        Transform menu = Layer<rwUIInputLayer>("menu", null).transform;
        rwQuitSelect quit = UI<rwQuitSelect>("quit", menu);
        // When not valid, Select shows the build card text instead of quitting.
        quit.isValid = false;
        quit.goodbyeScoreCardUpdateObj = GoodbyeCard();
        quit.showBuildTexts = new List<string> { "DEMO BUILD" };
        rwQuitOption quitOption = UI<rwQuitOption>("quitOption", menu);
        BuildMainMenu(quit, quitOption);
        Engine.Step();

        Press("Select");
        Engine.StepSeconds(2f);
        Assert.Contains(menu.GetComponentsInChildren<Text>(), t => t.text == "DEMO BUILD");
        Assert.False(Engine.QuitRequested);

        // Down moves to the quit option through the elementDOWN link, and selecting it quits at
        // once.
        Stick("Menu_Y", -1f);
        Press("Select");
        Assert.True(Engine.QuitRequested);
        AssertRanClean();
    }

    [Fact]
    public void J13_ModeSelectStepsThroughModeMapControlsAndPlay()
    {
        Boot();
        BuildModeSelect();
        Engine.Step();

        // Trace through the swap: mode, map, Back to the map, map again, controls, play. The game
        // then holds the mode and field, and the loading screen targets playerselect.
        Press("Select");   // mode
        Press("Select");   // map
        Press("Back");     // back to the map
        Press("Select");   // map again
        Press("Select");   // controls
        Press("Select");   // play
        Engine.StepSeconds(1f);

        rwPersistantGameManager game = rwPersistantGameManager.Instance;
        Assert.Equal("Victoryball", game.GetGameMode().modeName);
        Assert.Equal("feild_rocky_victorybal", game.GetCurrentField().scene_name);
        Assert.True(rwLoadingScreen.IsLoading);
        Assert.Equal("playerselect", rwLoadingScreen.nextScene);
        AssertRanClean();
    }

    [Fact]
    public void J13_BackAtTheFirstStepReturnsToTheMenuScene()
    {
        // Registered before Boot, unlike J17, so the load from this scene finds the loading scene
        // builder.
        RegisterLoadingScene();
        Boot();
        BuildModeSelect();
        Engine.Step();

        // Back at the first layer leaves the mode select. After a second the load has finished,
        // the intro splash scene is active, and the swap is gone.
        Press("Back");
        Engine.StepSeconds(1f);

        Assert.False(rwLoadingScreen.IsLoading);
        Assert.Equal("Intro_splash", SceneManager.GetActiveScene().name);
        Assert.Null(UnityEngine.Object.FindObjectOfType<rwUICenterCanvasSwap>());
        AssertRanClean();
    }
}
