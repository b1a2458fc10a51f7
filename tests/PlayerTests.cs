using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : MatchWorld
{
    void StartVictoryball(int humans, int bots)
    {
        GameObject mode = BuildMode<rwVictoryBallGameMode>("Victoryball", "rwWC_FirstToN",
            new[] { "rwBallTouchPlayerRule" }, typeof(rwVictoryBallState), typeof(rwVictoryBallGameOverState));
        StartMatch(mode, humans, bots);
        for (int i = 0; i < humans; i++) Rewired.ReInput.ConnectJoystick(i, "pad" + i);
    }

    // the field's floor holding a body up, as the engine's contact would (the stand-in has no solver)
    class Floor : MonoBehaviour
    {
        void Update()
        {
            Rigidbody rb = GetComponent<Rigidbody>();
            float half = GetComponent<Collider>().bounds.extents.y;
            if (rb != null && transform.position.y < half)
            {
                transform.position = new Vector3(transform.position.x, half, transform.position.z);
                if (rb.velocity.y < 0) rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
            }
        }
    }

    // the spawned player once its drop bot has let go and it takes input
    rwPlayer Ready(rwPlayerPersistance who)
    {
        StepUntil(() => who.HasCurrentPlayer, 8f);
        if (who.CurrentPlayer.GetComponent<Floor>() == null) who.CurrentPlayer.gameObject.AddComponent<Floor>();
        StepUntil(() => who.GetInputRestrictions() == rwInputRestrictions.NONE && who.CurrentPlayer.IsTouchingGround() && Keep.IsPlaying
            && Object.FindObjectsOfType<rwSpawnDropBot>().All(b => b.IsFree()), 8f);
        return who.CurrentPlayer;
    }

    // what an item prefab holds: body, collider, animator child and the item script
    static T Item<T>(Vector3 at) where T : rwPickup
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.transform.position = at;
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<BoxCollider>();
        go.AddComponent<MeshRenderer>();
        new GameObject("anim", typeof(Animator)).transform.SetParent(go.transform, false);
        T item = go.AddComponent<T>();
        go.SetActive(true);
        return item;
    }

    static void Press(Rewired.Player pad, string button, int frames = 1)
    {
        pad.SetButton(button, true);
        Engine.Step(frames);
        pad.SetButton(button, false);
        Engine.Step();
    }

    [Fact]
    public void J20_InputThroughBindingMovesJumpsDashesKicksAndHandlesItems()
    {
        StartVictoryball(1, 0);
        rwPlayer p = Ready(Humans[0]);
        Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
        Rigidbody body = p.PlayerRigidbody;

        // move: the stick runs the binding rule, the player reaches its top speed along it
        Vector3 start = p.transform.position;
        pad.SetAxis("Move_X", 1f);
        Engine.Step(20);
        Assert.True(p.transform.position.x > start.x + 1f && body.velocity.x > 5f, body.velocity.ToString());

        // dash: the model's second action pushes past top speed while it lasts
        Press(pad, "Dash");
        Assert.True(p.IsDashing());
        Engine.Step(3);
        Assert.True(body.velocity.x > p.MaxSpeed * 1.1f, body.velocity.ToString());
        pad.SetAxis("Move_X", 0f);
        Engine.Step(60);

        // jump: the model's first action lifts the player
        Press(pad, "Jump");
        Assert.True(body.velocity.y > 0f, body.velocity.ToString());
        Assert.Equal(1L, Humans[0].GetEventGameTotal(rwEventType.JUMP));
        Engine.Step(120);

        // kick: touching the ball while running sends it on and credits the touch
        rwBall ball = WaitForBall();
        ball.transform.position = p.transform.position + Vector3.right;
        pad.SetAxis("Move_X", 1f);
        Engine.Step(5);
        Physics.DeliverCollision(p.GetComponent<Collider>(), ball.GetComponent<Collider>(), p.transform.position + Vector3.right * 0.5f, Vector3.left);
        Engine.Step();
        pad.SetAxis("Move_X", 0f);
        Assert.True(ball.GetComponent<Rigidbody>().velocity.x > 0f, ball.GetComponent<Rigidbody>().velocity.ToString());
        Assert.Same(Humans[0], ball.GetLastTouchedPlayer());
        Assert.Equal(1L, Humans[0].GetEventGameTotal(rwEventType.KICK_BALL));

        // pick up by touch, use while held (the jetpack burns fuel pushing the player), stop, throw
        rwJetpack jet = Item<rwJetpack>(p.transform.position + Vector3.forward);
        jet.jetParticles = jet.gameObject.AddComponent<ParticleSystem>();
        jet.boostForce = 30f;
        jet.jetpackForceMode = ForceMode.Acceleration;
        Engine.Step();
        Physics.DeliverCollision(p.GetComponent<Collider>(), jet.GetComponent<Collider>(), jet.transform.position, Vector3.back);
        Engine.Step();
        Assert.True(jet.IsHeld);
        Assert.Same(jet.transform, p.GetItem());
        pad.SetButton("Use", true);
        Engine.Step(10);
        Assert.True(body.velocity.magnitude > 1f, body.velocity.ToString());
        pad.SetButton("Use", false);
        Engine.Step();
        Press(pad, "Throw");
        Assert.False(jet.IsHeld);
        Assert.Null(p.GetItem());
        Assert.True(jet.GetComponent<Rigidbody>().velocity.magnitude > 5f, jet.GetComponent<Rigidbody>().velocity.ToString());
    }

    [Fact]
    public void J32_SpikeBallDamageStunsAndKillsThenTheModeRespawns()
    {
        StartVictoryball(1, 1);
        rwPlayer p = Ready(Humans[0]);
        rwPlayer bot = Ready(Bots[0]);
        Assert.True(StepUntil(() => p.GetComponent<rwSpawnBlink>() == null, 5f));

        // a spike ball last touched by the bot hits the player: damage by its speed, a stun
        GameObject go = new GameObject("spike");
        go.SetActive(false);
        go.transform.position = p.transform.position + Vector3.right * 2;
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<SphereCollider>();
        rwMetalSpikeBall spike = go.AddComponent<rwMetalSpikeBall>();
        spike.ballRenderer = go.AddComponent<MeshRenderer>();
        spike.ballRenderer.material = new Material(Shader.Find("Standard"));
        spike.damageToDeal = 60f;
        spike.ballCollisionVFXPrefab = Kid(null, "hit_vfx");
        go.SetActive(true);
        Engine.Step();
        Physics.DeliverCollision(spike.GetComponent<Collider>(), bot.GetComponent<Collider>(), go.transform.position, Vector3.right);
        go.GetComponent<Rigidbody>().velocity = Vector3.left;
        Physics.DeliverCollision(spike.GetComponent<Collider>(), p.GetComponent<Collider>(), go.transform.position, Vector3.right);
        Assert.Equal(40f, p.characterHealth, 2);
        Assert.True(p.IsStunned());
        Assert.Equal(60L, Bots[0].GetEventGameTotal(rwEventType.DAMAGE_DEALT));

        // a second hit kills: the avatar goes, and the mode spawns a new one after the post-death time and the 3 s respawn delay
        Mode.AdjustSetting(rwGlobalSettings.spawn_delay, 30f);
        Engine.Step(60);
        go.GetComponent<Rigidbody>().velocity = Vector3.left;
        Physics.DeliverCollision(spike.GetComponent<Collider>(), p.GetComponent<Collider>(), go.transform.position, Vector3.right);
        Assert.Equal(1L, Humans[0].GetEventGameTotal(rwEventType.DEATH));
        Assert.True(StepUntil(() => p == null, 5f));
        Assert.True(StepUntil(() => Humans[0].HasCurrentPlayer && Humans[0].CurrentPlayer != p, 5f));
    }

    [Fact]
    public void J23_CardPickedUpIntoTheHandPlaysItsRuleForItsDurationThenReverts()
    {
        StartVictoryball(1, 0);
        rwPlayer p = Ready(Humans[0]);
        rwRuleMaster rules = rwPersistanceManager.Global().ruleMaster;

        // the score keeper fires a card pickup; touching it draws the card into the hand
        GameObject pickup = Keep.CreateCard(Mode.Deck.ForceDrawCardInternal("pick_up_ball"), p.transform.position + Vector3.forward);
        Engine.Step();
        Physics.DeliverCollision(p.GetComponent<Collider>(), pickup.GetComponent<Collider>(), pickup.transform.position, Vector3.back);
        Engine.Step();
        Assert.True(pickup == null);
        Assert.Equal(1, Humans[0].cardHand.GetCardCount());

        // the pad's PlayCard does nothing while the score keeper takes no cards
        Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
        Keep.SetIsPlaying(false);
        Press(pad, "PlayCard");
        Assert.Equal(1, Humans[0].cardHand.GetCardCount());
        Keep.SetIsPlaying(true);

        // played from the hand: the player calls it out, and the rule takes over its pair for the
        // card's 15 s, then the default returns
        Press(pad, "PlayCard");
        Assert.Equal(0, Humans[0].cardHand.GetCardCount());
        Assert.Contains(Object.FindObjectsOfType<rwCardNameDisplay>(), b => b.textMesh.text == "Hands On!");
        Assert.True(rules.IsRuleActive("rwPlayerPickupBallRule"));
        Assert.False(rules.IsRuleActive("rwPlayerKickBallRule"));
        Engine.StepSeconds(16f);
        Assert.False(rules.IsRuleActive("rwPlayerPickupBallRule"));
        Assert.True(rules.IsRuleActive("rwPlayerKickBallRule"));
        Assert.Null(Keep.playingCard);

        // the who-receives rules after the player's team scores, then after an own goal: the
        // non-scoring rule deals to the team without the points, the scoring rule to the team with them
        int CardsDealt(string rule, rwTeam credited)
        {
            rules.SetActivateTemplate(rule, 0f);
            int before = Mode.Deck.GetComponentsInChildren<rwSlapCard>().Length;
            Mode.OnScore(Humans[0], 1, rwScoreType.BALL_SCORE, credited);
            Keep.SpawnCards(0);
            Engine.Step();
            return Mode.Deck.GetComponentsInChildren<rwSlapCard>().Length - before;
        }
        Assert.Equal(0, CardsDealt("rwNonScoringTeamReceivesCards", Keep.teams[0]));
        Assert.Equal(1, CardsDealt("rwNonScoringTeamReceivesCards", Keep.teams[1]));
        Assert.Equal(1, CardsDealt("rwScoringTeamReceivesCards", Keep.teams[0]));
        Assert.Equal(0, CardsDealt("rwScoringTeamReceivesCards", Keep.teams[1]));
        // a multiplier alter goes to the multiplier helper, which switches on its rule
        rwAlterEvent mult = new GameObject("mult", typeof(rwAlterEvent)).GetComponent<rwAlterEvent>();
        mult.SetValues(SimpleJSON.JSON.Parse("{\"alters\":[{\"alter\":\"mult\",\"type\":\"float\",\"alter_name\":\"rwPlayerPickupBallRule\",\"target\":\"all\",\"values\":[\"2\"],\"duration\":\"15\"}]}"));
        mult.ApplyAlter(p);
        Assert.True(rules.IsRuleActive("rwPlayerPickupBallRule"));
    }
}
