// The match scene set-up shared by the match tests: what the field scene ("feild_rocky_victorybal")
// and a mode's prefabs hold, and a match started as the program starts one (players joined, mode
// set on the game manager, the field scene loaded through the loading screen).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the field scene, mode prefab and match start-up that MatchTests builds on. Prefabs are
/// built in the constructor, the field objects appear only once StartMatch has loaded the field
/// scene, and the helpers below step the engine until a condition holds.
/// </summary>
public abstract class MatchWorld : World
{
    /// <summary>
    /// StartMatch registers BuildField under this scene name, so loading the scene builds the field
    /// in code.
    /// </summary>
    public const string FieldScene = "feild_rocky_victorybal";
    /// <summary>
    /// Must equal both the fieldName that BuildField gives the rwFeildObj and the single entry in
    /// each mode's allowedMaps.
    /// </summary>
    public const string FieldName = "Rocky Field";

    // prefabs the mode and the persistent players hold
    protected GameObject PlayerPrefab, AIPlayerPrefab, ModelPrefab, BallPrefab;
    // the field scene's objects, once loaded
    protected rwFeildObj Field;
    /// <summary>
    /// Spawner and EndOfMatch stay null until the field scene builds, so Settle can only be used
    /// after StartMatch.
    /// </summary>
    protected rwSpawnController Spawner;
    protected rwEndOfMatchManager EndOfMatch;
    /// <summary>
    /// Filled by StartMatch in join order: human i plays for team i % 2, and bot i for team (humans
    /// + i) % 2.
    /// </summary>
    protected readonly List<rwPlayerPersistance> Humans = new List<rwPlayerPersistance>();
    protected readonly List<rwPlayerPersistance> Bots = new List<rwPlayerPersistance>();
    // what rwStaticLoading's item list holds (found by name)
    protected readonly List<GameObject> ItemPrefabs = new List<GameObject>();

    // called while the field scene builds, for a mode's own scene objects
    protected Action<GameObject> BuildFieldExtras;

    /// <summary>
    /// Both properties read the live mode instance on every access. Keep throws
    /// NullReferenceException while no mode exists, which is why StartMatch's wait checks Mode
    /// before Keep.
    /// </summary>
    protected static rwGameMode Mode { get { return rwGameMode.Instance; } }
    protected static rwScoreKeep Keep { get { return rwGameMode.Instance.ScoreKeeper; } }

    /// <summary>
    /// Runs once per test instance. BuildMode and StartMatch read these four prefabs, and BuildMode
    /// also puts BallPrefab in every mode's ball list.
    /// </summary>
    protected MatchWorld()
    {
        ModelPrefab = BuildModel();
        PlayerPrefab = BuildPlayer("PlayerAvatar", false);
        AIPlayerPrefab = BuildPlayer("PlayerAIAvatar", true);
        BallPrefab = BuildBall("Ball", typeof(rwBall));
    }

    // ---- prefabs ----

    protected static GameObject Kid(GameObject parent, string name, params Type[] components)
    {
        GameObject go = Engine.Prefab(name, components);
        // With worldPositionStays false, the child keeps its local position under the parent
        // instead of its world position.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject BuildModel()
    {
        GameObject model = Kid(null, "Model", typeof(rwModelType), typeof(Animator));
        Kid(model, "hand", typeof(rwItemHand));
        // The Head attach point is where the trophy and the Head item attach in the trophy test.
        Kid(model, "head", typeof(rwAttachPoint)).GetComponent<rwAttachPoint>().attachPointName = "Head";
        GameObject actions = Kid(model, "actions", typeof(rwPlayerJumpObj), typeof(rwPlayerDash));
        // The jump and dash components sit on one child, and both are registered as the model's
        // actions.
        model.GetComponent<rwModelType>().actions.Add(actions.GetComponent<rwPlayerJumpObj>());
        model.GetComponent<rwModelType>().actions.Add(actions.GetComponent<rwPlayerDash>());
        return model;
    }

    // a ball prefab of the given ball class with its one appearance "ball_normal"
    protected static GameObject BuildBall(string name, Type ballClass)
    {
        // Only the ballClass component is looked up again, and the cast needs it to be rwBall or a
        // subclass, or it throws InvalidCastException.
        GameObject ball = Kid(null, name, ballClass, typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer));
        rwBall b = (rwBall)ball.GetComponent(ballClass);
        b.ballRenderer = ball.GetComponent<MeshRenderer>();
        b.ballRenderer.material = new Material(Shader.Find("Standard"));
        b.ballCollisionVFXPrefab = Kid(null, "HitVFX");
        // The single ball type uses the ball's own SphereCollider and a child object named look.
        b.ballTypesContained.Add(new rwBallType { name = "ball_normal", collider = ball.GetComponent<SphereCollider>(), subObject = Kid(ball, "look") });
        return ball;
    }

    // a speech bubble: text that grows, floats up, fades and goes
    protected static GameObject SpeechPrefab()
    {
        GameObject speech = Kid(null, "Speech", typeof(TextMesh), typeof(MeshRenderer), typeof(rwCardNameDisplay));
        rwCardNameDisplay display = speech.GetComponent<rwCardNameDisplay>();
        display.textMesh = speech.GetComponent<TextMesh>();
        display.textMeshRenderer = speech.GetComponent<MeshRenderer>();
        display.textMeshRenderer.sharedMaterial = new Material(Shader.Find("Standard"));
        // The bubble lives 2 seconds, starts fading after 1, and drifts up by at most 2 along a
        // linear curve.
        display.maxLifetime = 2f;
        display.fadeStart = 1f;
        display.maxDriftUp = 2f;
        display.floatUpCurve = AnimationCurve.Linear(0, 0, 1, 1);
        return speech;
    }

    static GameObject BuildPlayer(string name, bool ai)
    {
        // one binding: the one rwPlayer requires, or the bot's
        List<Type> parts = new List<Type> { typeof(rwPlayer), typeof(Rigidbody), typeof(CapsuleCollider), typeof(MeshRenderer),
            typeof(rwPlayerThrowObj), typeof(rwPlayerInteractWithPickup), typeof(rwPlayerStopInteractingWithPickup) };
        // For a bot, rwPlayerAI is placed ahead of the other components in the list passed to Kid.
        if (ai) parts.Insert(0, typeof(rwPlayerAI));
        GameObject player = Kid(null, name, parts.ToArray());
        rwPlayer p = player.GetComponent<rwPlayer>();
        p.baseMaterial = new Material(Shader.Find("Standard"));
        p.maxPlayerSpeed = 6f;
        // Every player gets 100 health, so the tests' 1000-damage hits always kill.
        p.characterHealth = 100;
        p.onDeathParticleEffectPrefab = Kid(null, "DeathVFX");
        p.throwItemAction = player.GetComponent<rwPlayerThrowObj>();
        p.useItemAction = player.GetComponent<rwPlayerInteractWithPickup>();
        p.stopUsingItemAction = player.GetComponent<rwPlayerStopInteractingWithPickup>();
        Kid(player, "indicator", typeof(rwWorldToCanvasTranslator));
        return player;
    }

    /// <summary>
    /// A persistence prefab points at the avatar it spawns. StartMatch builds one for humans and
    /// one for AI.
    /// </summary>
    static GameObject BuildPersistance(string name, GameObject avatar)
    {
        GameObject pers = Kid(null, name, typeof(rwPlayerPersistance));
        pers.GetComponent<rwPlayerPersistance>().playerGameObjectPrefab = avatar;
        pers.GetComponent<rwPlayerPersistance>().slapHandPrefab = Kid(null, "Hand", typeof(rwSlapHand));
        pers.GetComponent<rwPlayerPersistance>().visualAttachements = new List<string>();
        return pers;
    }

    static GameObject UIText(GameObject parent, string name, params Type[] extra)
    {
        // Every UI text gets a RectTransform and a Text, and any extra components are added after
        // them.
        List<Type> parts = new List<Type> { typeof(RectTransform), typeof(Text) };
        parts.AddRange(extra);
        return Kid(parent, name, parts.ToArray());
    }

    // a text with its drop shadow (rwUIDropText)
    protected static rwUIDropText DropText(GameObject parent, string name)
    {
        rwUIDropText text = UIText(parent, name, typeof(rwUIDropText)).GetComponent<rwUIDropText>();
        // The shadow prefab is a separate root object, not a child of the text.
        text.textGameObjectPrefab = UIText(null, "shadow");
        return text;
    }

    // an on-screen marker (rwPlayerLoc / rwBallLoc) with its label
    static GameObject Marker<T>(string name) where T : rwPositionUILoc
    {
        GameObject marker = Kid(null, name, typeof(RectTransform), typeof(T));
        marker.GetComponent<T>().indicatorText = DropText(marker, "label");
        marker.GetComponent<T>().offscreenArrowIndicator = Kid(marker, "arrow", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        // Only player markers carry an alert image, chosen by checking for the rwPlayerLoc
        // component.
        if (marker.GetComponent<rwPlayerLoc>()) marker.GetComponent<rwPlayerLoc>().alertImage = Kid(marker, "alert", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        return marker;
    }

    // The mode prefab: the mode component T, its managers' prefabs, the states (each on its own
    // child, chained in order), and the default ruleset. Returns the prefab for mode-specific fields.
    protected GameObject BuildMode<T>(string modeName, string winRule, string[] extraRules, params Type[] states) where T : rwGameMode
    {
        // Only the mode component sits on the prefab root. The managers' prefabs are separate root
        // objects that the mode references.
        GameObject prefab = Kid(null, modeName, typeof(T));
        T mode = prefab.GetComponent<T>();
        mode.modeName = modeName;
        mode.allowedMaps = new List<string> { FieldName };
        mode.allowedCards = new List<string> { "big_ball", "pick_up_ball" };

        GameObject keep = Kid(null, "ScoreKeeper", typeof(rwScoreKeep), typeof(rwGameInputLayer));
        GameObject card = Kid(null, "ScoreCard", typeof(RectTransform), typeof(rwAutoDestroyGameObject));
        DropText(card, "text");
        keep.GetComponent<rwScoreKeep>().ScoreCardPrefab = card;
        keep.GetComponent<rwScoreKeep>().slapCardPickupPrefab = Kid(null, "CardPickup", typeof(rwSlapCardPickup), typeof(Rigidbody), typeof(BoxCollider));
        mode.scoreKeeperPrefab = keep;

        GameObject win = Kid(null, "WinCondition", typeof(RectTransform), typeof(rwWinCondition));
        win.GetComponent<rwWinCondition>().descriptionText = UIText(win, "desc").GetComponent<Text>();
        mode.winConditionPrefab = win;
        mode.slapDeckPrefab = Kid(null, "Deck", typeof(rwSlapDeck));

        GameObject team = Kid(null, "Team", typeof(rwTeam));
        team.GetComponent<rwTeam>().scoreUIPrefab = UIText(null, "ScoreUI");
        team.GetComponent<rwTeam>().scoreZonePrefab = Kid(null, "Goal", typeof(rwScoreZone), typeof(BoxCollider));
        mode.teamManagerPrefab = team;

        GameObject bar = Kid(null, "ScoreBar", typeof(RectTransform), typeof(rwUIScoreBar));
        GameObject popup = UIText(null, "ScoreChange");
        UIText(popup, "inner");
        // All three score tickers share one score-change popup and the same animator trigger and
        // bool names.
        for (int i = 0; i < 3; i++)
        {
            rwTickerUIScoreIndicator ticker = Kid(bar, "ticker" + i, typeof(RectTransform), typeof(Image), typeof(Animator), typeof(rwTickerUIScoreIndicator)).GetComponent<rwTickerUIScoreIndicator>();
            ticker.UIText = UIText(ticker.gameObject, "score").GetComponent<Text>();
            ticker.UIBackImage = ticker.GetComponent<Image>();
            ticker.scoreAnimation = ticker.GetComponent<Animator>();
            ticker.ScoreChangePrefab = popup;
            ticker.animationTrigger = "update";
            ticker.winningBool = "winning";
        }
        GameObject status = Kid(bar, "status", typeof(RectTransform), typeof(rwUIGameStatus));
        DropText(status, "text");
        mode.scoreBarPreafb = bar;

        GameObject refBot = Kid(null, "RefBot", typeof(rwRefBot), typeof(Rigidbody), typeof(Animator));
        rwRefBot r = refBot.GetComponent<rwRefBot>();
        r.textDisplay = Kid(refBot, "text", typeof(TextMesh)).GetComponent<TextMesh>();
        r.backTextDisplay = Kid(refBot, "back", typeof(TextMesh)).GetComponent<TextMesh>();
        r.cardReleasePoints.Add(Kid(refBot, "release").transform);
        r.speechPrefab = SpeechPrefab();
        mode.speechBubblePrefabBig = mode.speechBubblePrefabSmall = SpeechPrefab();
        mode.refBotPrefab = refBot;
        mode.ballTypes = new List<GameObject> { BallPrefab };
        mode.playerObj = PlayerPrefab;
        mode.playerAIObj = AIPlayerPrefab;

        // States are chained in the given order: the first becomes startState, and each later one
        // becomes the previous state's nextState. With no states, startState is never set.
        rwGameState previous = null;
        for (int i = 0; i < states.Length; i++)
        {
            rwGameState state = (rwGameState)Kid(prefab, states[i].Name, states[i]).GetComponent(states[i]);
            state.objectsForStateDuration = new List<GameObject>();
            if (previous == null) mode.startState = state; else previous.nextState = state;
            previous = state;
        }

        // one rule per pair: the win rule, round start, cards and the player rules
        List<string> rules = new List<string> { winRule, "rwStartRoundRule", "rwRandomPlayerReceivesCard", "rwPlayerBindingRule",
            "rwPlayerKickBallRule", "rwPlayerCollideRule", "rwPlayerThrowObjRule", "rwPlayerJumpObjRule", "rwPlayerDashRule",
            "rwBallNormalBehavior", "rwBallVSurfaceFrictionRule", "rwPlayerVSurfaceRule", "rwPlayerVPickups", "rwBallVPickups",
            "rwPlayerVCardPickup", "rwTimeScaleNormal", "rwBallTouchPlayerRule", "rwBallVBase", "rwBallVBumper", "rwBaseVBuzzSaw",
            "rwFeildEyeLookAtBall", "rwPlayerVBullet", "rwPlayerVBumper", "rwPlayerVBuzzSaw", "rwPlayerDestroyedRule" };
        // Extra rules are added only when they are not already listed, so duplicates are dropped
        // and the win rule always stays first.
        foreach (string rule in extraRules) if (!rules.Contains(rule)) rules.Add(rule);
        mode.defaultRuleTypes = new List<string>();
        mode.defaultRuleValues = new List<string>();
        // Types and values are filled in step with the same string, so index i in one list matches
        // index i in the other.
        foreach (string rule in rules)
        {
            mode.defaultRuleTypes.Add(rule);
            mode.defaultRuleValues.Add(rule);
        }
        return prefab;
    }

    // adds a state to the prefab outside the chain (round over, draw)
    protected static T AddState<T>(GameObject modePrefab) where T : rwGameState
    {
        T state = Kid(modePrefab, typeof(T).Name, typeof(T)).GetComponent<T>();
        state.objectsForStateDuration = new List<GameObject>();
        return state;
    }

    // ---- the field scene ----

    void BuildField(Scene scene)
    {
        GameObject field = new GameObject("Field");
        Field = field.AddComponent<rwFeildObj>();
        Field.fieldName = FieldName;

        GameObject ground = new GameObject("Ground");
        ground.layer = LayerMask.NameToLayer("FieldLayer");
        // The ground box is centred at y = -0.5 with height 1, so its top surface lies at y = 0.
        ground.AddComponent<BoxCollider>().size = new Vector3(60, 1, 40);
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<rwSurface>();

        GameObject spawner = new GameObject("Spawner");
        Spawner = spawner.AddComponent<rwSpawnController>();
        Spawner.spawnPoints = new List<rwSpawnPoint>();
        Spawner.reusableDropBots = new List<rwSpawnDropBot>();
        GameObject dropBot = Kid(null, "DropBot", typeof(rwSpawnDropBot));
        dropBot.GetComponent<rwSpawnDropBot>().easingFunc = AnimationCurve.Linear(0, 0, 1, 1);
        dropBot.GetComponent<rwSpawnDropBot>().dropTimeMax = 1;
        Spawner.spawnBotPrefab = dropBot;
        // Even i gives x = -10 and team 0, odd i gives x = +10 and team 1; the first two points
        // sit at z = -3 and the last two at z = +3. For example, i = 3 gives (10, 0, 3) on team 1.
        for (int i = 0; i < 4; i++)
        {
            GameObject point = new GameObject("PlayerSpawn" + i);
            point.transform.SetParent(spawner.transform, false);
            point.transform.position = new Vector3(i % 2 == 0 ? -10 : 10, 0, i < 2 ? -3 : 3);
            point.AddComponent<rwPlayerSpawnPoint>().teamIndex = i % 2;
        }
        GameObject ballPoint = new GameObject("BallSpawn");
        ballPoint.transform.SetParent(spawner.transform, false);
        // The ball spawns 5 units above the centre of the field.
        ballPoint.transform.position = new Vector3(0, 5, 0);
        ballPoint.AddComponent<rwBallSpawnPoint>();

        GameObject canvas = new GameObject("MainCanvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<rwMainCanvas>().canvas = canvas.GetComponent<Canvas>();
        Field.gameCanvas = canvas.GetComponent<Canvas>();

        GameObject camera = new GameObject("GameCamera");
        // The MainCamera tag lets Unity's Camera.main find this camera.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<rwGameCamera>().startActive = true;
        camera.GetComponent<rwGameCamera>().scoreBoard = new GameObject("ScoreBoard");
        Field.mainCamera = camera.GetComponent<Camera>();

        GameObject end = new GameObject("EndOfMatch");
        end.AddComponent<rwAccoladeManager>();
        EndOfMatch = end.AddComponent<rwEndOfMatchManager>();
        EndOfMatch.refGameOverSpot = end.transform;
        GameObject endCamera = new GameObject("EndCamera");
        endCamera.transform.SetParent(end.transform, false);
        endCamera.AddComponent<Camera>();
        endCamera.AddComponent<rwEndOfMatchCamera>().liveDuration = 2;
        // The end camera starts inactive. The end-of-match test waits for rwCamera.ActiveInstance
        // to become this camera.
        endCamera.SetActive(false);
        // Four end-of-match placement slots, matching the four player spawn points.
        for (int i = 0; i < 4; i++)
        {
            GameObject slot = new GameObject("Place" + i);
            slot.transform.SetParent(end.transform, false);
            slot.AddComponent<rwGameOverPlayerPosition>();
        }
        Field.endOfMatchManager = EndOfMatch;

        // The mode's extras run last, after Field and the other field objects are assigned.
        if (BuildFieldExtras != null) BuildFieldExtras(field);
    }

    static void BuildLoadingScene(Scene scene)
    {
        GameObject canvas = new GameObject("LoadingCanvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        rwLoadingScreen screen = new GameObject("LoadingScreen").AddComponent<rwLoadingScreen>();
        screen.canvas = canvas.GetComponent<Canvas>();
        screen.sceneWipePrefab = Kid(null, "Wipe", typeof(RectTransform), typeof(Animator));
    }

    // ---- the match ----

    // Boots, joins `humans` human players (teams alternate) and `ai` AI players, sets the mode on the
    // game manager and launches the field through the loading screen, then runs until the mode has
    // spawned everyone (or `seconds` pass).
    protected void StartMatch(GameObject modePrefab, int humans, int ai, float seconds = 8f)
    {
        // The scene builders are registered before LaunchReadyGame, so the loading and field
        // scenes are built as they load.
        Boot();
        Engine.RegisterSceneBuilder(FieldScene, BuildField);
        Engine.RegisterSceneBuilder("loading_scene", BuildLoadingScene);
        rwStaticLoading loading = Manager<rwStaticLoading>();
        loading.modelPrefabs = new List<GameObject> { ModelPrefab };
        loading.itemPrefabs = ItemPrefabs;
        rwPersistantPlayerManager players = Manager<rwPersistantPlayerManager>();
        players.playerPersistancePrefab = BuildPersistance("PlayerPersistance", PlayerPrefab);
        players.AIPersistancePrefab = BuildPersistance("AIPersistance", AIPlayerPrefab);
        rwPersistanceManager.Instance.playerIndicatorPrefab = Marker<rwPlayerLoc>("PlayerLoc");
        rwPersistanceManager.Instance.ballIndicatorPrefab = Marker<rwBallLoc>("BallLoc");

        // humans must not exceed the number of profiles returned, or profiles[i] throws
        // ArgumentOutOfRangeException.
        List<rwPlayerProfile> profiles = rwStaticLoading.GetAllPlayerProfiles();
        for (int i = 0; i < humans; i++)
        {
            rwPlayerPersistance p = players.GetOrAddPlayer(i);
            p.SetProfile(profiles[i]);
            p.SetModelIndex(0);
            p.SetTeamId(i % 2);
            p.SetIsInGame(true);
            Humans.Add(p);
        }
        for (int i = 0; i < ai; i++)
        {
            rwPlayerPersistance p = players.AddNewAI();
            // AI teams continue the alternation after the humans. With 2 humans, the first bot
            // gets (2 + 0) % 2 = 0.
            p.SetTeamId((humans + i) % 2);
            p.SetIsInGame(true);
            Bots.Add(p);
        }

        rwPersistantGameManager game = Manager<rwPersistantGameManager>();
        game.SetGameMode(modePrefab);
        game.LaunchReadyGame();
        // The wait's result is discarded. If spawning does not finish within `seconds`, the test's
        // own assertions catch it later.
        StepUntil(() => Mode != null && Keep != null && AllSpawned(), seconds);
    }

    // runs until every drop bot has let go and every spawn blink (invincibility) has ended
    protected void Settle(float seconds = 5f)
    {
        // Five frames always run first, before the settle condition is checked.
        Engine.Step(5);
        // Settled means every player has spawned, every reusable drop bot is free, and no
        // rwSpawnBlink remains.
        StepUntil(() => AllSpawned() && Spawner.reusableDropBots.TrueForAll(b => b.IsFree()) && Object.FindObjectsOfType<rwSpawnBlink>().Length == 0, seconds);
    }

    protected bool AllSpawned()
    {
        foreach (rwPlayerPersistance p in Humans) if (!p.HasCurrentPlayer) return false;
        foreach (rwPlayerPersistance p in Bots) if (!p.HasCurrentPlayer) return false;
        return true;
    }

    // steps frames until the condition holds or the seconds run out; returns the condition
    protected static bool StepUntil(Func<bool> condition, float seconds)
    {
        // The frame count is seconds divided by the frame time, truncated. If the frame time were
        // 0.02, 8 seconds would give 400 frames.
        int frames = (int)(seconds / Engine.FrameTime);
        for (int i = 0; i < frames && !condition(); i++) Engine.Step();
        // The condition is checked once more after the loop, so it is also true when it already
        // held before any frame ran.
        return condition();
    }

    // a spawned ball, once round start has spawned one
    protected static rwBall WaitForBall(float seconds = 6f)
    {
        StepUntil(() => Keep.balls.Count > 0, seconds);
        // Returns the first ball, or null if none appeared within the time.
        return Keep.balls.Count > 0 ? Keep.balls[0] : null;
    }

    // the ball last touched by `player` enters the goal of the team at `goalTeamIndex`
    protected static void DeliverIntoGoal(rwBall ball, rwPlayer player, int goalTeamIndex)
    {
        // A null player skips the touch, so the ball enters the goal with no new last toucher.
        if (player != null) Physics.DeliverCollision(ball.GetComponent<Collider>(), player.GetComponent<Collider>(), ball.transform.position, Vector3.up);
        // Uses the team's first score zone, so the team must have at least one.
        rwScoreZone goal = Keep.teams[goalTeamIndex].scoreZones[0];
        Physics.DeliverTrigger(goal.GetComponent<Collider>(), ball.GetComponent<Collider>());
        // One frame is stepped so the delivered contacts take effect before the caller checks
        // scores.
        Engine.Step();
    }
}
