/*
 * Play-mode tests that build a small Victoryball match and step the engine to check the field
 * cameras, screen shake, HUD and the field's reactive props. Each camera or HUD test assigns a
 * field-building hook (CameraField, HudField or an inline lambda) to BuildFieldExtras before
 * calling StartMatch. That hook stores the objects it makes in the class fields or in captured
 * locals, and the test's assertions read them back. Victoryball supplies the mode prefab. The
 * tests then advance time with Engine.Step, StepSeconds and StepUntil and compare positions,
 * angles, texts and counters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Inherits the match harness members from MatchWorld, such as BuildMode, StartMatch, Keep, Humans,
/// Kid and Engine.
/// </summary>
public class CameraHudTests : MatchWorld
{
    // a victory-ball mode whose first state is the field intro; one goal wins
    GameObject Victoryball(params System.Type[] firstStates)
    {
        // The caller's states come first, then play and game over.
        // Victoryball(typeof(rwFeildIntroState)) gives intro, play, game over, and Victoryball()
        // gives only play and game over.
        List<System.Type> states = new List<System.Type>(firstStates) { typeof(rwVictoryBallState), typeof(rwVictoryBallGameOverState) };
        // The empty string array gives the mode no extra rules.
        GameObject prefab = BuildMode<rwVictoryBallGameMode>("Victoryball", "rwWC_FirstToN", new string[0], states.ToArray());
        rwGameMode mode = prefab.GetComponent<rwGameMode>();
        // With a goal of one, the first delivered goal ends the match. The HUD and props tests
        // raise it to 3 so they can keep playing after a goal.
        mode.scoreGoal = 1;
        mode.roundOverState = AddState<rwGameRoundOver>(prefab);
        mode.drawState = AddState<rwSuddenDeathVictoryball>(prefab);
        // The component is searched among the prefab's children, so the game-over state added
        // through the list above must exist by this point.
        prefab.GetComponentInChildren<rwVictoryBallGameOverState>().gameOverTimeout = 5f;
        return prefab;
    }

    // a path in the scene: a pcCurve with one child point per position, each turned by `pitch`
    static pcCurve Curve(string name, Transform parent, float pitch, params Vector3[] points)
    {
        pcCurve curve = new GameObject(name).AddComponent<pcCurve>();
        // With worldPositionStays false, the curve keeps the local values set below. A null parent
        // leaves the curve at the scene root.
        if (parent != null) curve.transform.SetParent(parent, false);
        foreach (Vector3 p in points)
        {
            pcCurvePoint point = new GameObject("point").AddComponent<pcCurvePoint>();
            point.transform.SetParent(curve.transform, false);
            point.transform.localPosition = p;
            // Positive pitch about X tilts each point's forward down. The 30 used for the vertical
            // rail curve points it down toward the field.
            point.transform.localRotation = Quaternion.Euler(pitch, 0, 0);
            // Points are appended in argument order, so the first position is the start of the
            // path.
            curve.m_points.Add(point);
        }
        return curve;
    }

    /// <summary>
    /// Uses a strict Euclidean distance check. It is used for both positions and unit direction
    /// vectors.
    /// </summary>
    static bool Near(Vector3 a, Vector3 b, float tolerance)
    {
        return (a - b).magnitude < tolerance;
    }

    static void PressEscape()
    {
        Input.SetKey(KeyCode.Escape, true);
        // The key is down for exactly one step, so each call is one press, and two calls toggle
        // pause on and then off.
        Engine.Step();
        Input.SetKey(KeyCode.Escape, false);
    }

    /// <summary>
    /// These three fields are filled by CameraField while the match is built and are read only by
    /// the J33 tests.
    /// </summary>
    rwGameCamera gameCamera;
    rwGameIntroCamera introCamera;
    rwEndOfMatchCamera endCamera;

    // the field's cameras as the scene holds them: intro fly-through, game camera on its rail with
    // the pause turn toward the scoreboard, the pause manager, and the end-of-match camera's path
    void CameraField(GameObject field)
    {
        GameObject cam = GameObject.Find("GameCamera");
        // Tagging the camera MainCamera lets lookups of the main camera find it.
        cam.tag = "MainCamera";
        // This start position is the midpoint of the horizontal rail curve below, which runs from
        // x -20 to x 20 at height 15 and z -30.
        cam.transform.position = new Vector3(0, 15, -30);
        gameCamera = cam.GetComponent<rwGameCamera>();
        // The scoreboard sits 15 above and 40 ahead of the camera, so the pause turn is a clear
        // upward look.
        gameCamera.scoreBoard.transform.position = new Vector3(0, 30, 10);
        gameCamera.pauseLookAtScoreboardCurve = AnimationCurve.Linear(0, 0, 1, 1);
        gameCamera.unpauseLookAtFieldCurve = AnimationCurve.Linear(0, 1, 1, 0);
        rwGameCameraRail rail = new GameObject("Rail").AddComponent<rwGameCameraRail>();
        rail.horizontalCurve = Curve("horizontal", null, 0, new Vector3(-20, 15, -30), new Vector3(20, 15, -30));
        // Moving along this curve takes the camera 5 down and 10 forward. The rail test checks for
        // exactly that direction: z above -30 and y below 15.
        rail.verticalCurve = Curve("vertical", null, 30, Vector3.zero, new Vector3(0, -5, 10));
        rail.railCamera = gameCamera;

        GameObject intro = new GameObject("IntroCamera");
        intro.AddComponent<Camera>();
        introCamera = intro.AddComponent<rwGameIntroCamera>();
        introCamera.bUseAnimation = false;
        introCamera.liveDuration = 1.5f;
        // The path ends at (0,25,-40), where J33 expects the intro camera to have stopped before
        // it hands over.
        introCamera.cameraCurve = Curve("introPath", null, 0, new Vector3(-40, 20, 0), new Vector3(0, 25, -40));
        rwIntroFlythroughManager flythrough = new GameObject("Flythrough").AddComponent<rwIntroFlythroughManager>();
        flythrough.introCameras.Add(introCamera);
        Field.flythroughManager = flythrough;

        MarkerArrows();
        rwPauseManager pause = new GameObject("Pause").AddComponent<rwPauseManager>();
        pause.pauseInputLayer = new GameObject("PauseMenu", typeof(RectTransform)).AddComponent<rwUIInputLayer>();

        // Passing true includes inactive children, so the camera is found even while the
        // end-of-match object is inactive.
        endCamera = EndOfMatch.GetComponentInChildren<rwEndOfMatchCamera>(true);
        // The midpoint of this path is (0,4,-14), which the test checks after one second of the
        // end sequence. The last point, (0,3,-8), is where the test expects the camera to come to
        // rest.
        endCamera.eomCameraCurve = Curve("eomPath", null, 0, new Vector3(0, 5, -20), new Vector3(0, 3, -8));
        endCamera.easingCurve = AnimationCurve.Linear(0, 0, 1, 1);
    }

    [Fact]
    public void J33_IntroRailPauseTurnAndEndOfMatchCameras()
    {
        // The hook must be set before StartMatch because the match build is what runs it.
        BuildFieldExtras = CameraField;
        // Starts the match with two humans and no bots.
        StartMatch(Victoryball(typeof(rwFeildIntroState)), 2, 0);
        // the intro camera flies its path, then hands over to the game camera
        Assert.True(StepUntil(() => rwCamera.ActiveInstance == gameCamera, 4f));
        Assert.True(Near(introCamera.transform.position, new Vector3(0, 25, -40), 1.5f), introCamera.transform.position.ToString());
        Assert.False(introCamera.gameObject.activeSelf);
        Assert.True(gameCamera.Cam.enabled);

        // once play starts the rail carries the camera and zooms in on the action
        Assert.True(StepUntil(() => Keep.IsPlaying, 6f));
        Engine.StepSeconds(2f);
        Vector3 onRail = gameCamera.transform.position;
        Assert.True(onRail.z > -30f && onRail.y < 15f, onRail.ToString());

        // once fully zoomed in, play on the right carries the camera along the rail to the right
        rwGameCameraRail rail = Object.FindObjectOfType<rwGameCameraRail>();
        // Sets both margins to -1 before the test waits for the vertical zoom to stop changing.
        rail.verticalZoomHorizontalMargin = rail.verticalZoomVerticalMargin = -1f;
        float zoom = -1f;
        // The assignment inside the comparison stores each new value. The condition is true only
        // when verticalSet reads the same on two checks in a row. For example, reads of 0.7, 0.9
        // and 0.9 stop on the third check. The -1 seed cannot match the first read if verticalSet
        // is not negative.
        Assert.True(StepUntil(() => zoom == (zoom = rail.verticalSet), 10f));
        // Both the humans and the ball are moved to x = 15 so that the action sits on the right.
        foreach (rwPlayerPersistance p in Humans) p.CurrentPlayer.transform.position = new Vector3(15, 0, 0);
        WaitForBall().transform.position = new Vector3(15, 1, 0);
        Engine.StepSeconds(2f);
        // The two thresholds agree: 0.6 of the way from -20 to 20 is x = 4.
        Assert.True(rail.horizontalSet > 0.6f && gameCamera.transform.position.x > 4f, gameCamera.transform.position.ToString());

        // pause: the camera turns to the scoreboard, and back on resume
        PressEscape();
        Assert.True(rwPauseManager.IsPaused);
        // While paused, the game clock's delta time is zero, yet the camera keeps turning under
        // the engine steps that follow.
        Assert.Equal(0f, rwGameTime.DeltaTime);
        Engine.StepSeconds(1.2f);
        Assert.True(gameCamera.IsLookingAtScoreboard());
        Vector3 toBoard = (gameCamera.scoreBoard.transform.position - gameCamera.transform.position).normalized;
        // A dot product above 0.99 means the forward vector is within about 8 degrees of the
        // direction to the scoreboard.
        Assert.True(Vector3.Dot(gameCamera.transform.forward, toBoard) > 0.99f, gameCamera.transform.forward.ToString());
        PressEscape();
        // The second press starts the turn back, so the manager reports a transition before any
        // step has run.
        Assert.True(rwPauseManager.IsTransitioning);
        Assert.True(StepUntil(() => !rwPauseManager.IsTransitioning, 2f));
        Assert.True(gameCamera.IsLookingAtFeild());
        // A dot product below 0.9 means more than about 26 degrees away from the scoreboard
        // direction.
        Assert.True(Vector3.Dot(gameCamera.transform.forward, toBoard) < 0.9f);

        // the winning goal hands over to the end-of-match camera, which flies its path
        DeliverIntoGoal(WaitForBall(), Humans[0].CurrentPlayer, 1);
        Assert.True(StepUntil(() => rwCamera.ActiveInstance == endCamera, 8f));
        Assert.False(gameCamera.Cam.enabled);
        Engine.StepSeconds(1f);
        // After one second, the camera is expected halfway along the end-of-match path.
        Assert.True(Near(endCamera.transform.position, new Vector3(0, 4, -14), 0.5f), endCamera.transform.position.ToString());
        Assert.True(StepUntil(() => !endCamera.IsCameraActive(), 2f));
        Assert.True(Near(endCamera.transform.position, new Vector3(0, 3, -8), 0.5f), endCamera.transform.position.ToString());
    }

    [Fact]
    public void J33_ResumingWhileTheCameraStillTurnsBringsItBack()
    {
        BuildFieldExtras = CameraField;
        StartMatch(Victoryball(typeof(rwFeildIntroState)), 2, 0);
        Assert.True(StepUntil(() => Keep.IsPlaying, 8f));
        // This is the field-facing direction, recorded as the baseline before any pause.
        Vector3 fieldForward = gameCamera.transform.forward;
        PressEscape();
        Engine.StepSeconds(0.3f);
        // The second press comes 0.3 s into the turn toward the scoreboard, so resume must reverse
        // a turn that is only partly done.
        PressEscape();
        Assert.True(StepUntil(() => !rwPauseManager.IsTransitioning, 3f));
        Assert.False(rwPauseManager.IsPaused);
        Assert.True(gameCamera.IsLookingAtFeild());

        // paused again (the overlay, the cheat) while the camera still turns back, then resumed
        PressEscape();
        Engine.StepSeconds(1.2f);
        // This press resumes. Pause(true) then arrives one step later, while the camera is turning
        // back, before Pause(false) resumes again.
        PressEscape();
        Engine.Step();
        rwPauseManager.Pause(true);
        Engine.StepSeconds(1.2f);
        Assert.True(gameCamera.IsLookingAtScoreboard());
        rwPauseManager.Pause(false);
        Assert.True(StepUntil(() => !rwPauseManager.IsTransitioning, 3f));
        Engine.StepSeconds(1.2f);
        Assert.True(gameCamera.IsLookingAtFeild());
        Assert.True(gameCamera.IsCameraActive());
        // After the interrupted turns, a reset must restore the baseline forward vector within
        // 0.01, which is well under one degree.
        gameCamera.ResetCamera(); // as the next round's reset does
        Assert.True(Near(gameCamera.transform.forward, fieldForward, 0.01f), gameCamera.transform.forward.ToString());
    }

    [Fact]
    public void J33_ScreenShakeJoltsTheCameraThenSettles()
    {
        Boot();
        GameObject cam = new GameObject("ShakeCamera");
        cam.AddComponent<Camera>();
        rwScreenShake shake = cam.AddComponent<rwScreenShake>();
        // A maximum deviation of 1 and a reduce amount of 1 give a shake that is visible after
        // three steps and gone within a second.
        shake.isEnabled = true;
        shake.maxDeviation = 1f;
        shake.screenShakeReduceAmt = 1f;
        Quaternion rest = cam.transform.rotation;
        Engine.Step(3);
        // Angles are in degrees, so 0.01 only separates a moved camera from one at rest.
        Assert.True(Quaternion.Angle(rest, cam.transform.rotation) > 0.01f);
        Engine.StepSeconds(1f);
        Assert.True(Quaternion.Angle(rest, cam.transform.rotation) < 0.01f);
        // A shake added after the camera settles must jolt it again.
        shake.AddScreenShake(0.8f);
        Engine.Step(2);
        Assert.True(Quaternion.Angle(rest, cam.transform.rotation) > 0.01f);
    }

    static Sprite Blank()
    {
        // Builds a 1x1 sprite with its pivot at the corner. The emote test only needs the sprite
        // to be non-null.
        return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
    }

    /// <summary>
    /// Set by HudField and read by J34 to find the lines it scrolls.
    /// </summary>
    rwTicker ticker;

    // the HUD as the field's canvas holds it: news ticker, emote bubbles, markers with arrows
    void HudField(GameObject field)
    {
        GameObject cam = GameObject.Find("GameCamera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 20, -35);
        // The camera is pitched 30 degrees down from (0,20,-35) so that the field origin is on
        // screen. This lets the marker test tell on-screen from off-screen.
        cam.transform.rotation = Quaternion.Euler(30, 0, 0);
        GameObject canvas = GameObject.Find("MainCanvas");
        // A 1920 by 1080 canvas gives a half-width of 960. The marker test's x above 800 is close
        // to that edge.
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        ticker = new GameObject("Ticker", typeof(RectTransform)).AddComponent<rwTicker>();
        ticker.transform.SetParent(canvas.transform, false);
        // At 200 units per second, ten steps move a line a visible distance to the left.
        ticker.tickerSpeed = 200f;
        ticker.tickerWidth = 800f;
        // Kid with a null parent makes a free-standing object that serves as the template for each
        // ticker line.
        ticker.tickerTextPrefab = Kid(null, "TickerLine", typeof(RectTransform), typeof(Text), typeof(rwTickerLine));
        Field.ticker = ticker;

        GameObject emote = Kid(null, "Emote", typeof(RectTransform), typeof(rwEmoteUI));
        rwEmoteUI e = emote.GetComponent<rwEmoteUI>();
        e.colorImageRef = Kid(emote, "bg", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        e.emoteImageRef = Kid(emote, "icon", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        e.happySprites.Add(Blank());
        // Adds two happy sprites so that the emote has a sprite to pick for HAPPY.
        e.happySprites.Add(Blank());
        e.driftEaseChart = AnimationCurve.EaseInOut(0, 0, 1, 1);
        e.driftScaleChart = AnimationCurve.Linear(0, 0.1f, 1, 1);
        // Bubbles come from the canvas's pool of this prefab. The test finds the shown one with
        // FindObjectOfType.
        canvas.GetComponent<rwMainCanvas>().emotePrefab = emote;

        MarkerArrows();
    }

    // the marker prefabs carry their off-screen arrow
    static void MarkerArrows()
    {
        // The change is made on the shared prefabs, so every marker spawned afterwards carries an
        // arrow image. Both CameraField and HudField call this.
        foreach (GameObject marker in new[] { rwPersistanceManager.Instance.playerIndicatorPrefab, rwPersistanceManager.Instance.ballIndicatorPrefab })
            marker.GetComponent<rwPositionUILoc>().offscreenArrowIndicator = Kid(marker, "arrow", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
    }

    [Fact]
    public void J34_HudFollowsTheMatch()
    {
        BuildFieldExtras = HudField;
        GameObject prefab = Victoryball();
        // A goal of 3 keeps the match running after the first goal and sets the status text
        // expected below.
        prefab.GetComponent<rwGameMode>().scoreGoal = 3;
        StartMatch(prefab, 2, 0);
        rwBall ball = WaitForBall();
        rwPlayer red = Humans[0].CurrentPlayer;

        // status text: the win condition's description
        Assert.Equal("FIRST TO 3", Object.FindObjectOfType<rwUIGameStatus>().GetComponentInChildren<rwUIDropText>().GetText());

        // score bar: each team has its ticker; a goal shows 001 and pops +1 in the team colour
        rwTickerUIScoreIndicator redTicker = Object.FindObjectOfType<rwUIScoreBar>().GetTicker(Keep.teams[0].TeamId);
        // The score shows as three zero-padded digits.
        Assert.Equal("000", redTicker.UIText.text);
        DeliverIntoGoal(ball, red, 1);
        Assert.Equal("001", redTicker.UIText.text);
        // The popup is taken as the last Text under the ticker, after the score text itself.
        Text popup = redTicker.GetComponentsInChildren<Text>().Last();
        Assert.Equal("+1", popup.text);
        Assert.Equal(Keep.teams[0].GetTeamColor(0), popup.color);
        // Taking the point back drops the display to 000 and pops "-1".
        Keep.teams[0].AddScore(-1);
        Assert.Equal("000", redTicker.UIText.text);
        Assert.Equal("-1", redTicker.GetComponentsInChildren<Text>().Last().text);

        // news ticker: a line from the ticker file scrolls in from the right and leaves
        Engine.Step();
        rwTickerLine line = ticker.GetComponentInChildren<rwTickerLine>();
        Assert.Contains(line.text.text, new[] { "Welcome to the field!", "Kick the ball into the other goal" });
        // A smaller anchored x after ten steps shows the line moving left.
        float x = line.Rect.anchoredPosition.x;
        Engine.Step(10);
        Assert.True(line.Rect.anchoredPosition.x < x);

        // a card played shows in the ticker and in the player's speech bubble
        rwSlapCard card = Mode.Deck.ForceDrawCardInternal("pick_up_ball");
        card.Play(red, Keep);
        Engine.Step();
        Assert.Contains(ticker.GetComponentsInChildren<rwTickerLine>(), l => l.text.text.StartsWith(card.cardName.text + ": "));
        // Single fails if the card produced no bubble for red, or more than one.
        rwCardNameDisplay bubble = Object.FindObjectsOfType<rwCardNameDisplay>().Single(b => b.target == red);
        Assert.Equal(card.cardName.text + "!", bubble.textMesh.text);
        // Comparing a destroyed Unity object with null returns true, so this waits for the
        // bubble's destruction.
        Assert.True(StepUntil(() => bubble == null, 3f));

        // markers: a player leaving the screen gets its marker and an arrow pointing its way
        rwPlayerLoc marker = Object.FindObjectsOfType<rwPlayerLoc>().Single(m => m.LinkedTranslator == red.playerIndicator);
        Engine.Step(2);
        Assert.False(marker.offscreenArrowIndicator.enabled);
        // x = 80 is far to the right of the camera's view, so red's marker should be pinned at the
        // screen edge with its arrow showing.
        red.transform.position = new Vector3(80, 0, 0);
        Engine.Step(2);
        Assert.True(marker.IsOffscreen && marker.IsVisible && marker.offscreenArrowIndicator.enabled);
        Assert.True(marker.transform.localPosition.x > 800f, marker.transform.localPosition.ToString());
        // Back at the origin, red is on screen again and the arrow hides.
        red.transform.position = Vector3.zero;
        Engine.Step(2);
        Assert.False(marker.offscreenArrowIndicator.enabled);
        Assert.True(marker.IsVisible);
        // (held in view: the stand-in has no ground to stand on)
        Assert.True(StepUntil(() => { red.transform.position = Vector3.zero; return !marker.IsVisible; }, 3f));

        // emotes: a bubble from the canvas pool tinted with the team colour, gone after its time
        red.Emote(PlayerEmoteType.HAPPY);
        rwEmoteUI emote = Object.FindObjectOfType<rwEmoteUI>();
        Assert.True(emote.IsActive() && emote.gameObject.activeSelf);
        // The bubble is tinted with red's team colour at index 0, the same colour the score popup
        // uses.
        Assert.Equal(Keep.teams[0].GetTeamColor(0), emote.colorImageRef.color);
        Assert.NotNull(emote.emoteImageRef.sprite);
        // The bubble is deactivated rather than destroyed, so it stays in the pool.
        Assert.True(StepUntil(() => !emote.gameObject.activeSelf, 3f));

        // a pick list: removing the first pick shifts the others up
        rwPickDisplay picks = Kid(null, "picks", typeof(RectTransform), typeof(rwPickDisplay)).GetComponent<rwPickDisplay>();
        // The pick text prefab is a drop-text object. The line below adds rwPickText so the
        // display can find its rows.
        picks.pickTextPrefab = DropText(null, "pick").gameObject;
        picks.pickTextPrefab.AddComponent<rwPickText>();
        picks.SetPick(0, "A"); picks.SetPick(1, "B"); picks.SetPick(2, "C");
        picks.RemovePick(0);
        Engine.Step();
        // Once the step has run, only B and C remain, in that order.
        Assert.Equal(new[] { "B", "C" }, picks.GetComponentsInChildren<rwPickText>().Select(p => p.GetComponent<Text>().text));
    }

    static T Piece<T>(string name, Vector3 at, params System.Type[] extra) where T : Component
    {
        GameObject go = new GameObject(name, extra);
        go.transform.position = at;
        // The extra components and the position already exist when T is added. Its Awake can
        // therefore rely on them.
        return go.AddComponent<T>();
    }

    /// <summary>
    /// T is added as the concrete type but returned as the base type, so the net fence is cast back
    /// at its call site.
    /// </summary>
    static rwLaserFence Fence<T>(string name) where T : rwLaserFence
    {
        T fence = Piece<T>(name, Vector3.zero, typeof(LineRenderer));
        fence.laserRenderer = fence.GetComponent<LineRenderer>();
        // Three line positions: the two ends and one middle point at offset 0.5.
        fence.laserRenderer.positionCount = 3;
        fence.lineOffsets.Add(0.5f);
        fence.nodeA = Piece<rwLaserNode>(name + "A", new Vector3(0, 0, 30), typeof(Rigidbody), typeof(BoxCollider));
        // The two nodes start 5 apart along x at z 30.
        fence.nodeB = Piece<rwLaserNode>(name + "B", new Vector3(5, 0, 30), typeof(Rigidbody), typeof(BoxCollider));
        return fence;
    }

    [Fact]
    public void J30_FencesDialPistonsAndFansReactToPlay()
    {
        // These locals are filled in when the hook runs during StartMatch and are read after it.
        rwLaserFence laser = null;
        rwNetFence net = null;
        rwFireAndIceDialPointer dial = null;
        rwFireAndIcePistons pistons = null;
        List<rwFanBot> fans = new List<rwFanBot>();
        BuildFieldExtras = field =>
        {
            laser = Fence<rwLaserFence>("laser");
            net = (rwNetFence)Fence<rwNetFence>("net");
            net.boxNet = new GameObject("netBox", typeof(BoxCollider));
            rwFanBotCoordinator crowd = Piece<rwFireAndIceFanCoordinator>("crowd", new Vector3(0, 5, 40));
            for (int i = 0; i < 4; i++)
            {
                // Places four fans at x -4, -1, 2 and 5, all parented to the crowd coordinator.
                rwFanBot fan = Piece<rwFanBot>("fan" + i, new Vector3(i * 3 - 4, 5, 40), typeof(Animator), typeof(MeshRenderer));
                fan.transform.SetParent(crowd.transform, true);
                fan.GetComponent<MeshRenderer>().material = new Material((Shader)null);
                fan.colorSchemeSetters.Add(fan.gameObject.AddComponent<rwColorSchemeSetter>());
                fans.Add(fan);
            }
            dial = Piece<rwFireAndIceDialPointer>("dial", new Vector3(0, 10, 40));
            dial.maxAxisRot = 45f;
            dial.minAxisRot = -45f;
            dial.axisTurnAccel = 100f;
            // The linear curve reaches 1 at time 0.5.
            dial.percentOffsets = AnimationCurve.Linear(0, 0, 0.5f, 1);
            pistons = Piece<rwFireAndIcePistons>("pistons", new Vector3(-25, 0, 0), typeof(Animator));
            // Only team 0 has pistons, so a red goal should fire them.
            pistons.supportedTeamIndexs.Add(0);
            crowd.victoryIndicators = new List<rwTeamVictoryIndicator> { dial, pistons };
        };
        GameObject prefab = Victoryball();
        prefab.GetComponent<rwGameMode>().scoreGoal = 3;
        StartMatch(prefab, 2, 0);
        rwBall ball = WaitForBall();
        rwPlayer red = Humans[0].CurrentPlayer;

        // fans split evenly at the start, wear their team's colour and turn toward the ball
        Assert.Equal(2, fans.Count(f => f.GetTeamIdx() == 0));
        Assert.Equal(Keep.teams[1].GetTeamColor(0), fans.Single(f => f.name == "fan3").GetComponent<MeshRenderer>().material.color);
        Settle();
        // The ball is frozen at (20,1,0) for a second so the fans have time to turn toward it. It
        // is then released for the goal below.
        ball.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
        ball.transform.position = new Vector3(20, 1, 0);
        Vector3 before = fans[0].transform.forward;
        Engine.StepSeconds(1f);
        ball.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        Assert.True(Vector3.Angle(before, fans[0].transform.forward) > 5f, fans[0].transform.forward.ToString());

        // a red goal: the crowd swings to red, the pistons fire and the dial turns to red's side
        DeliverIntoGoal(ball, red, 1);
        // The red goal moves one fan across, giving three of four on red.
        Assert.Equal(3, fans.Count(f => f.GetTeamIdx() == 0));
        Assert.True(pistons.GetComponent<Animator>().GetBool("score"));
        Engine.StepSeconds(2f);
        // DeltaAngle maps the z angle into -180 to 180. For example, an euler z of 320 becomes
        // -40.
        float angle = Mathf.DeltaAngle(0, dial.transform.rotation.eulerAngles.z);
        // The angle must be past 30 but not beyond the dial's 45-degree maximum.
        Assert.True(angle > 30f && angle <= 45f, angle.ToString());

        // the net fence stretches its net between the nodes
        net.SetNodeALocation(new Vector3(-5, 0, 30));
        net.SetNodeBLocation(new Vector3(5, 0, 30));
        Engine.Step();
        // Nodes at x -5 and 5 put the net's centre at (0,0,30). The z scale of 10 is the distance
        // between them, and its forward lies along x.
        Assert.Equal(new Vector3(0, 0, 30), net.boxNet.transform.position);
        Assert.Equal(10f, net.boxNet.transform.localScale.z, 2);
        Assert.True(Mathf.Abs(Vector3.Dot(Vector3.right, net.boxNet.transform.forward)) > 0.99f);

        // a player across the laser fence is zapped, and the beam bends to it
        Vector3 at = red.transform.position;
        // Red stands between nodes placed 3 to its left and 15 to its right, 0.5 below its
        // position.
        laser.SetNodeALocation(at + new Vector3(-3, -0.5f, 0));
        laser.SetNodeBLocation(at + new Vector3(15, -0.5f, 0));
        Engine.Step(2);
        // A zap leaves red with no health remaining.
        Assert.True(red.characterHealth <= 0f);
        // straight, the beam's middle would be 6 along; bent, it is drawn toward the player
        Assert.True(laser.laserRenderer.GetPosition(1).x < at.x + 4f, laser.laserRenderer.GetPosition(1) + " " + at);
    }
}
