using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ArenaTests : MatchWorld
{
    // the global object carries the rule components the arena uses, as the modes' globals do
    GameObject BootWithRules(params System.Type[] rules)
    {
        Boot();
        GameObject global = rwPersistanceManager.Global().gameObject;
        foreach (System.Type t in rules) global.AddComponent(t);
        global.GetComponent<rwRuleMaster>().MarkRulesChanged();
        return global;
    }

    // what a ball prefab holds: body, collider, renderer and the ball script
    static rwBall Ball(Vector3 at)
    {
        GameObject go = new GameObject("ball");
        go.SetActive(false);
        go.transform.position = at;
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<SphereCollider>();
        rwBall ball = go.AddComponent<rwBall>();
        ball.ballRenderer = go.AddComponent<MeshRenderer>();
        ball.ballRenderer.sharedMaterial = new Material((Shader)null);
        ball.ballTrail = go.AddComponent<TrailRenderer>();
        go.SetActive(true);
        return ball;
    }

    [Fact]
    public void J30_ArenaPiecesActOnWhatTouchesThem()
    {
        BootWithRules(typeof(rwBallVBumper), typeof(rwBaseVBuzzSaw));
        // bumper: a body with the bumper as its child
        GameObject bumperRoot = new GameObject("bumper_root");
        bumperRoot.AddComponent<Rigidbody>();
        GameObject bumperGo = new GameObject("bumper");
        bumperGo.transform.SetParent(bumperRoot.transform, false);
        bumperGo.AddComponent<Rigidbody>();
        Collider bumperCol = bumperGo.AddComponent<SphereCollider>();
        rwBumper bumper = bumperGo.AddComponent<rwBumper>();
        bumper.animator = bumperGo.AddComponent<Animator>();
        rwBall ball = Ball(new Vector3(2, 0, 0));
        Engine.Step();

        Physics.DeliverCollision(ball.GetComponent<Collider>(), bumperCol, new Vector3(1, 0, 0), Vector3.right);
        Engine.Step(2);
        Assert.True(bumper.animator.GetBool("hit"));
        Assert.True(ball.GetComponent<Rigidbody>().velocity.x > 5f, ball.GetComponent<Rigidbody>().velocity.ToString());
        // the bumper's speed cap is for the next step only: a later push is not held to it
        ball.AddForce(Vector3.right * 30f, ForceMode.VelocityChange);
        Engine.Step(2);
        Assert.True(ball.GetComponent<Rigidbody>().velocity.x > 30f, ball.GetComponent<Rigidbody>().velocity.ToString());

        // buzz saw: its damage plane (a child collider) relays the hit and the ball is thrown off
        GameObject sawGo = new GameObject("saw");
        sawGo.transform.position = new Vector3(0, 0, 10);
        sawGo.AddComponent<Rigidbody>();
        sawGo.AddComponent<rwBuzzSaw>().sawCollider = sawGo.AddComponent<BoxCollider>();
        GameObject plane = new GameObject("damage_plane");
        plane.transform.SetParent(sawGo.transform, false);
        Collider planeCol = plane.AddComponent<BoxCollider>();
        plane.AddComponent<rwDamagePlane>();
        rwBall ball2 = Ball(new Vector3(0, 0, 12));
        Engine.Step();
        Physics.DeliverCollision(ball2.GetComponent<Collider>(), planeCol, new Vector3(0, 0, 11), Vector3.forward);
        Engine.Step(2);
        Assert.True(ball2.GetComponent<Rigidbody>().velocity.z > 5f, ball2.GetComponent<Rigidbody>().velocity.ToString());
        // a bump that ignores mass gives a heavy ball the bump's own speed
        ball2.GetComponent<Rigidbody>().mass = 4f;
        ball2.Bump(Vector3.up * 3f, true);
        Engine.Step(3);
        Assert.Equal(3f, ball2.GetComponent<Rigidbody>().velocity.y, 1);
        // held forces (no wipe after each step) keep acting after one wipe and one next-step force
        rwBall ball5 = Ball(new Vector3(0, 0, 30));
        Engine.Step();
        rwPhysicsController held = ball5.PhysicsController;
        held.autoWipeAfterFixed = false;
        held.WipeAfterNext();
        held.AddForce(Vector3.right, ForceMode.VelocityChange, true);
        Engine.Step(2);
        held.AddForce(Vector3.up * 10f, ForceMode.Acceleration);
        Engine.Step(5);
        Assert.True(held.Velocity.y > 0.5f, held.Velocity.ToString());
        // a hit reporting two contact points on the blade throws the ball off once
        rwBuzzSaw saw = sawGo.GetComponent<rwBuzzSaw>();
        saw.maxBumpVelocityMag = 100f;
        rwBall ball6 = Ball(new Vector3(3, 0, 10));
        Engine.Step();
        ContactPoint onBlade = new ContactPoint { point = new Vector3(2, 0, 10), thisCollider = saw.sawCollider };
        sawGo.SendMessage("OnCollisionEnter", new Collision { collider = ball6.GetComponent<Collider>(), contacts = new[] { onBlade, onBlade } }, SendMessageOptions.DontRequireReceiver);
        Engine.Step(2);
        Assert.Equal(saw.bumpForce, ball6.GetComponent<Rigidbody>().velocity.x, 1);

        // portal: what enters one pipe leaves the other, pushed out, and the exit burps
        rwPortal a = Portal("portal_a", new Vector3(-20, 0, 0));
        rwPortal b = Portal("portal_b", new Vector3(20, 0, 0));
        a.portalExits = new List<rwPortal> { b };
        b.portalExits = new List<rwPortal> { a };
        rwBall ball3 = Ball(new Vector3(-20, 0, 1));
        Engine.Step();
        ball3.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -5);
        Physics.DeliverTrigger(a.GetComponent<Collider>(), ball3.GetComponent<Collider>());
        Engine.Step(2);
        Assert.Equal(20f, ball3.transform.position.x, 0);
        Assert.True(ball3.GetComponent<Rigidbody>().velocity.z <= -10f, ball3.GetComponent<Rigidbody>().velocity.ToString());
        Assert.True(b.pipeAnimator.GetBool("burp"));
        // arriving in the exit's trigger does not send it back
        Physics.DeliverTrigger(b.GetComponent<Collider>(), ball3.GetComponent<Collider>());
        Engine.Step();
        Assert.Equal(20f, ball3.transform.position.x, 0);
        // a ball with no trail goes through as well
        rwBall bare = Ball(new Vector3(-20, 0, -1));
        bare.ballTrail = null;
        Engine.Step();
        Physics.DeliverTrigger(a.GetComponent<Collider>(), bare.GetComponent<Collider>());
        Engine.Step(2);
        Assert.Equal(20f, bare.transform.position.x, 0);

        // air vent: what stays over it is pushed up
        GameObject ventGo = new GameObject("vent");
        ventGo.AddComponent<Rigidbody>();
        Collider ventCol = ventGo.AddComponent<BoxCollider>();
        ventCol.isTrigger = true;
        ventGo.AddComponent<rwAirVent>().verticalPushForce = 30f;
        rwBall ball4 = Ball(new Vector3(0, 0, -10));
        Engine.Step();
        for (int i = 0; i < 10; i++) { Physics.DeliverTriggerStay(ventCol, ball4.GetComponent<Collider>()); Engine.Step(); }
        Assert.True(ball4.GetComponent<Rigidbody>().velocity.y > 2f, ball4.GetComponent<Rigidbody>().velocity.ToString());
    }

    static rwPortal Portal(string name, Vector3 at)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>().isTrigger = true;
        rwPortal portal = go.AddComponent<rwPortal>();
        portal.pipeAnimator = go.AddComponent<Animator>();
        return portal;
    }

    GameObject VictoryBall()
    {
        return BuildMode<rwVictoryBallGameMode>("Victoryball", "rwWC_FirstToN", new string[0], typeof(rwVictoryBallState), typeof(rwVictoryBallGameOverState));
    }

    [Fact]
    public void J31_SpawnControllerDropsPlayersBallsAndItems()
    {
        // the scene lists its spawn points on the controller instead of parenting them to it
        BuildFieldExtras = field =>
        {
            foreach (rwSpawnPoint point in Spawner.GetComponentsInChildren<rwSpawnPoint>())
            {
                point.transform.SetParent(null, true);
                Spawner.spawnPoints.Add(point);
            }
            GameObject box = Kid(null, "Crate", typeof(rwCharacter), typeof(Rigidbody), typeof(BoxCollider));
            Manager<rwStaticLoading>().itemPrefabs = new List<GameObject> { box };
            GameObject container = Kid(null, "SpawnContainer", typeof(rwSpawnEffectContainer), typeof(Rigidbody));
            container.GetComponent<rwSpawnEffectContainer>().growthCurve = AnimationCurve.Linear(0, 0, 1, 1);
            Spawner.spawnEffectContainerPrefab = container;
            Spawner.spawnSurface = GameObject.Find("Ground").AddComponent<rwSpawnSurface>();
        };
        StartMatch(VictoryBall(), 2, 0);
        Assert.True(AllSpawned());
        rwPlayer red = Humans[0].CurrentPlayer;
        // carried in by a drop bot and let go at its team's point, then blinking and invincible
        rwSpawnBlink blink = red.GetComponent<rwSpawnBlink>();
        Assert.False(blink.IsRunning);
        Assert.True(StepUntil(() => blink.IsRunning, 3f));
        Assert.Equal(-10f, red.transform.position.x, 0);
        Assert.True(red.GetComponent<Rigidbody>().detectCollisions);
        float health = red.characterHealth;
        rwPlayer blue = Humans[1].CurrentPlayer;
        red.TakeDamage(10f, blue, false);
        Assert.Equal(health, red.characterHealth);
        Assert.True(StepUntil(() => red.GetComponent<rwSpawnBlink>() == null, 4f));
        red.TakeDamage(10f, blue, false);
        Assert.True(red.characterHealth < health);

        Assert.NotNull(WaitForBall());

        // items: on the surface, at a position by drop bot, and from a player in a container
        GameObject onSurface = Spawner.SpawnItemOnSurface("Crate");
        Assert.Equal(Spawner.offSurfaceSpawnDistance, onSurface.transform.position.y, 1);
        GameObject dropped = Spawner.SpawnItemAtPosition("Crate", new Vector3(5, 0, 5), true);
        rwPhysicsController carried = dropped.GetComponent<rwPhysicsController>();
        Assert.False(carried.IsActive);
        Assert.True(StepUntil(() => carried.IsActive, 3f));
        Assert.Equal(5f, dropped.transform.position.x, 0);
        GameObject fromPlayer = Spawner.SpawnFromPlayer("Crate", red, 0, 2);
        rwSpawnEffectContainer box = fromPlayer.GetComponentInParent<rwSpawnEffectContainer>();
        Assert.NotNull(box);
        Assert.True(fromPlayer.transform.position.y > red.transform.position.y);
        Assert.True(StepUntil(() => fromPlayer.transform.parent == null, 2f));
        Assert.True(fromPlayer.GetComponent<Rigidbody>().useGravity);
    }

    static T Part<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    [Fact]
    public void J36_RefFollowsBallTossesCardsAndPointsFieldEyeAndDiasFollow()
    {
        GameObject mode = VictoryBall();
        // the ref hovers at the height it spawns at, so it starts level with its target
        GameObject refBot = Kid(null, "Ref", typeof(rwRefBot), typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator), typeof(rwRefBotAnimEvents));
        rwRefBot refPrefab = refBot.GetComponent<rwRefBot>();
        refPrefab.hoverHeight = 10f;
        refPrefab.textDisplay = Kid(refBot, "text", typeof(TextMesh)).GetComponent<TextMesh>();
        refPrefab.backTextDisplay = Kid(refBot, "back", typeof(TextMesh)).GetComponent<TextMesh>();
        refPrefab.speechPrefab = SpeechPrefab();
        refPrefab.cardReleasePoints = new List<Transform> { Kid(refBot, "hand", typeof(Transform)).transform };
        refBot.GetComponent<rwRefBotAnimEvents>().refBot = refPrefab;
        mode.GetComponent<rwGameMode>().refBotPrefab = refBot;
        // each player's dias: the card sprite, the count and its blink
        GameObject dias = Kid(null, "Dias", typeof(rwPlayerDias), typeof(MeshRenderer));
        rwPlayerDias d = dias.GetComponent<rwPlayerDias>();
        d.cardType = Kid(dias, "card", typeof(SpriteRenderer));
        d.cardCount = Kid(dias, "count", typeof(TextMesh)).GetComponent<TextMesh>();
        d.cardBlink = Kid(dias, "blink", typeof(rwEyeBlink)).GetComponent<rwEyeBlink>();
        d.cardPlayedPrefab = SpeechPrefab();
        mode.GetComponent<rwGameMode>().teamManagerPrefab.GetComponent<rwTeam>().playerDiasPrefab = dias;
        PlayerPrefab.AddComponent<rwPlayerUIComponent>();
        rwFeildEye eye = null;
        rwDiasCenter center = null;
        BuildFieldExtras = field =>
        {
            GameObject.Find("GameCamera").tag = "MainCamera";
            rwPersistanceManager.Global().gameObject.AddComponent<rwFeildEyeLookAtBall>();
            eye = Part<rwFeildEye>(field, "eye");
            eye.transform.position = new Vector3(0, 1, 20);
            eye.maxViewDist = 10f;
            eye.eyeSlerpSpeed = 1f;
            eye.eyeMaxLookDist = 2f;
            Camera diasCam = Part<Camera>(field, "DiasCamera");
            diasCam.transform.position = new Vector3(0, 10, -30);
            center = Part<rwDiasCenter>(diasCam.gameObject, "DiasCenter");
            center.halfWidth = 10f;
            center.lookAtLoc = diasCam.transform;
        };
        StartMatch(mode, 2, 0);
        rwBall ball = WaitForBall();
        rwRefBot referee = Object.FindObjectOfType<rwRefBot>();
        Vector3 start = referee.transform.position;
        Engine.StepSeconds(1f);
        Vector3 now = referee.transform.position;
        Assert.False(float.IsNaN(now.y), now.ToString());
        Assert.True(now.z > start.z + 0.5f, start + " -> " + now);

        // the field eye moves toward the nearest ball
        Assert.True(eye.transform.position.z < 20f, eye.transform.position.ToString());

        // a goal: the ref points and says "Score!"
        DeliverIntoGoal(ball, Humans[0].CurrentPlayer, 1);
        Animator refAnim = referee.GetComponent<Animator>();
        Assert.True(refAnim.GetBool("red_score") || refAnim.GetBool("blue_score"));
        Assert.Contains(Object.FindObjectsOfType<rwCardNameDisplay>(), b => b.textMesh.text == "Score!");

        // a card fired to a team goes through the ref's throw and its animation event
        int pickups = Object.FindObjectsOfType<rwSlapCardPickup>().Length;
        Keep.FireSlapCard(0, Mode.Deck.ForceDrawCardInternal("big_ball"));
        Assert.True(refAnim.GetBool("new_rule"));
        referee.GetComponent<rwRefBotAnimEvents>().FireCard();
        Assert.Equal(pickups + 1, Object.FindObjectsOfType<rwSlapCardPickup>().Length);

        // each player has a dias, laid out side by side, showing the cards in hand
        Engine.Step(2);
        rwPlayerDias[] all = center.GetComponentsInChildren<rwPlayerDias>();
        Assert.Equal(2, all.Length);
        Assert.NotEqual(all[0].transform.position.x, all[1].transform.position.x);
        rwPlayerDias redDias = Keep.teams[0].GetDias(Humans[0].PlayerID);
        Assert.Equal("0", redDias.cardCount.text);
        Humans[0].DrawCard(Mode.Deck.ForceDrawCardInternal("pick_up_ball"));
        Engine.Step();
        Assert.Equal("1", redDias.cardCount.text);

        // the card played from the hand by the player's button shows on the dias
        Assert.True(StepUntil(() => Keep.IsPlaying, 10f));
        Rewired.ReInput.ConnectJoystick(Humans[0].PlayerID, "pad0");
        Rewired.Player pad = Rewired.ReInput.players.GetPlayer(Humans[0].PlayerID);
        pad.SetButton("PlayCard", true);
        Engine.Step();
        pad.SetButton("PlayCard", false);
        Engine.Step();
        Assert.Equal("0", redDias.cardCount.text);
        Assert.Contains(Object.FindObjectsOfType<rwCardNameDisplay>(), b => b.textMesh.text == "Hands On" && b.transform.position == redDias.cardType.transform.position);

        // a second player on a team gets the team's second dias material
        rwStaticLoading.GetTeamProfileByName("Reds").diasMaterialNames.Add("red_dias_2");
        rwPlayerPersistance second = Manager<rwPersistantPlayerManager>().AddNewAI();
        Keep.teams[0].AddPlayerPersistance(second);
        Assert.Equal("red_dias_2", Keep.teams[0].GetDiasMaterial(second.PlayerID).name);
    }
}
