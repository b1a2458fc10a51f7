using System.Linq;
using UnityEngine;
using Xunit;

public class ItemBallTests : MatchWorld
{
    // A Victoryball match whose mode spawns `ballTypes[0]` at round start (the shared ball when none)
    // and carries the rules these jobs need on top of the player rules.
    void Start(int humans, int bots, params GameObject[] ballTypes)
    {
        GameObject prefab = BuildMode<rwVictoryBallGameMode>("Victoryball", "rwWC_FirstToN",
            new[] { "rwBallTouchPlayerRule", "rwPlayerVBullet" }, typeof(rwVictoryBallState), typeof(rwVictoryBallGameOverState));
        rwGameMode mode = prefab.GetComponent<rwGameMode>();
        mode.scoreGoal = 10;
        if (ballTypes.Length > 0) mode.ballTypes = ballTypes.ToList();
        GameObject blast = Kid(null, "explosion", typeof(rwExplosion));
        blast.GetComponent<rwExplosion>().damage = 20f;
        ItemPrefabs.Add(blast);
        StartMatch(prefab, humans, bots);
        Rewired.ReInput.ConnectJoystick(0, "pad");
        Settle();
    }

    // the player standing on the field at `x`, its height held there (the stand-in has no solver)
    static rwPlayer Stand(rwPlayerPersistance who, float x)
    {
        rwPlayer p = who.CurrentPlayer;
        p.transform.position = new Vector3(x, p.GetComponent<Collider>().bounds.extents.y, 0);
        p.PlayerRigidbody.velocity = Vector3.zero;
        p.PlayerRigidbody.constraints = RigidbodyConstraints.FreezePositionY;
        Engine.Step(2);
        return p;
    }

    // an item prefab in rwStaticLoading's list: body, pickup collider, the collider it hits with while
    // held, an animator child and the item script
    T ItemPrefab<T>() where T : rwPickup
    {
        GameObject item = Kid(null, typeof(T).Name, typeof(T), typeof(Rigidbody), typeof(BoxCollider), typeof(SphereCollider), typeof(MeshRenderer));
        Kid(item, "anim", typeof(Animator));
        ItemPrefabs.Add(item);
        return item.GetComponent<T>();
    }

    // spawned by name, as the program spawns items, and put in the player's hand
    static T Give<T>(rwPlayer p) where T : rwPickup
    {
        GameObject item = rwStaticLoading.SpawnItem(typeof(T).Name, p.transform.position + Vector3.forward);
        Engine.Step();
        p.Pickup(item);
        Engine.Step();
        Assert.Same(item.transform, p.GetItem());
        return item.GetComponent<T>();
    }

    static void Aim(rwPlayer p, Vector3 dir)
    {
        Rewired.Player pad = Rewired.ReInput.players.GetPlayer(p.playerId);
        pad.SetAxis("Aim_X", dir.x);
        pad.SetAxis("Aim_Y", dir.z);
        Engine.Step(2);
        pad.SetAxis("Aim_X", 0);
        pad.SetAxis("Aim_Y", 0);
    }

    static void Touch(Component a, Component b, Vector3 normal)
    {
        Assert.True(Physics.DeliverCollision(a.GetComponents<Collider>().First(c => c.enabled), b.GetComponents<Collider>().First(c => c.enabled), a.transform.position, normal));
    }

    static GameObject BombPrefab()
    {
        GameObject bomb = BuildBall("Bomb", typeof(rwBombBall));
        rwBombBall b = bomb.GetComponent<rwBombBall>();
        b.bombLifeTimeMax = 4f;
        b.explosionName = "explosion";
        b.bombFlashPrefab = Kid(bomb, "flash");
        return bomb;
    }

    [Fact]
    public void J21_BlunderbussCatchesAndFiresTheBombWhichBlowsUpOnTheTarget_BoomStickBulletStuns()
    {
        rwBlunderbuss gun = ItemPrefab<rwBlunderbuss>();
        gun.gameObject.AddComponent<rwLimitedLifepsan>();
        gun.blunderbussBallHoldLocation = Kid(gun.gameObject, "hold").transform;
        GameObject assist = Kid(gun.gameObject, "assist", typeof(SphereCollider), typeof(rwBlunderbusPickupAssist));
        gun.ballPickupCollider = assist.GetComponent<Collider>();
        gun.forwardPushForce = 10f;
        rwBoomStick stick = ItemPrefab<rwBoomStick>();
        stick.shotsPerSecond = 2f;
        stick.projectilePrefab = Kid(null, "Bullet", typeof(rwBullet), typeof(Rigidbody), typeof(SphereCollider));
        stick.projectilePrefab.GetComponent<rwBullet>().bulletSpeed = 30f;
        stick.projectilePrefab.GetComponent<rwBullet>().stunTime = 1f;
        stick.projectilePrefab.GetComponent<rwBullet>().bulletHitVFXPrefab = Kid(null, "BulletHit");
        Start(2, 0, BombPrefab());
        rwPlayer p = Stand(Humans[0], -4), target = Stand(Humans[1], 4);

        // the bomb ball entering the blunderbuss's catch collider is held, armed and credited
        gun = Give<rwBlunderbuss>(p);
        rwBombBall bomb = (rwBombBall)WaitForBall();
        bomb.transform.position = gun.blunderbussBallHoldLocation.position;
        Touch(gun.ballPickupCollider, bomb, Vector3.back);
        Assert.Same(gun.blunderbussBallHoldLocation, bomb.transform.parent);
        Assert.True(bomb.IsCountingDown);
        Assert.Same(Humans[0], bomb.GetLastTouchedPlayer());

        // fired along the aim; on the target it explodes, damaging it to the shooter's credit
        Aim(p, Vector3.right);
        Engine.StepSeconds(0.2f);
        p.UseItem();
        Engine.Step();
        Assert.Null(bomb.transform.parent);
        Assert.True(bomb.GetComponent<Rigidbody>().velocity.x > 5f, bomb.GetComponent<Rigidbody>().velocity.ToString());
        bomb.transform.position = target.transform.position + Vector3.left;
        Touch(bomb, target, Vector3.left);
        Engine.Step(2);
        Assert.True(bomb == null);
        Assert.NotNull(Object.FindObjectOfType<rwExplosion>());
        Assert.True(Humans[1].GetEventGameTotal(rwEventType.DAMAGE_TAKEN) > 0);
        Assert.True(Humans[0].GetEventGameTotal(rwEventType.DAMAGE_DEALT) > 0);

        // the boom stick shoots a bullet along its facing; a bullet on a player stuns it
        Engine.StepSeconds(2f);
        p.ThrowItem();
        stick = Give<rwBoomStick>(p);
        Aim(p, Vector3.right);
        p.UseItem();
        p.UseItem();
        Engine.Step();
        rwBullet bullet = Object.FindObjectsOfType<rwBullet>().Single();
        Assert.True(Vector3.Dot(bullet.GetComponent<Rigidbody>().velocity, stick.transform.forward) > 25f);
        Assert.Equal(1L, Humans[0].GetEventGameTotal(rwEventType.SHOT_BULLET));
        Touch(target, bullet, Vector3.right);
        Assert.True(target.IsStunned());
        Engine.Step();
        Assert.True(bullet == null);
        Assert.Equal(1L, Humans[1].GetEventGameTotal(rwEventType.IVE_BEEN_SHOT));
        Assert.Equal(1L, Humans[0].GetEventGameTotal(rwEventType.SHOT_OTHER_PLAYER));
    }

    [Fact]
    public void J21_SluggerSwingHurtsMaceSwingsCowcatcherStunsMagnetPullsDenialFieldRepels()
    {
        rwSlugger bat = ItemPrefab<rwSlugger>();
        bat.maxBatDamage = 6f;
        bat.autoSwingSpeed = 10f;
        bat.autoSwingMaxTime = 0.5f;
        ItemPrefab<rwMace>().autoSwingSpeed = 10f;
        rwMagnetArm magnet = ItemPrefab<rwMagnetArm>();
        magnet.magnetPullLocation = Kid(magnet.gameObject, "pull").transform;
        magnet.activationParticles = Kid(magnet.gameObject, "particles");
        magnet.magnetPullMaxDistance = 3f;
        ItemPrefab<rwCowcatcher>().pushForceScalar = 10f;
        ItemPrefab<rwJetpack>();
        Start(2, 0);
        rwPlayer p = Stand(Humans[0], -1), enemy = Stand(Humans[1], 1);
        Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);

        // the slugger's auto-swing turns the holder's aim; swinging, it hurts an enemy it meets
        rwBall struck = WaitForBall();
        bat = Give<rwSlugger>(p);
        Aim(p, Vector3.right);
        p.UseItem();
        Engine.Step(3);
        Assert.True(Vector3.Angle(Vector3.right, p.aimDir) > 20f, p.aimDir.ToString());
        Assert.True(bat.IsSwinging());
        float health = enemy.characterHealth;
        Touch(enemy, bat, Vector3.right);
        Assert.Equal(health - 6f, enemy.characterHealth, 2);
        Assert.Equal(1L, Humans[1].GetEventGameTotal(rwEventType.HIT_BY_BAT));
        Assert.Equal(1L, Humans[0].GetEventGameTotal(rwEventType.HIT_OTHER_WITH_BAT));
        // a ball the held bat strikes (through the ball-pickup rule) counts its holder's touch once
        int touches = struck.GetNumPlayersTouched;
        bat.OnPickupCollisionEnter(struck, new Collision { contacts = new[] { new ContactPoint { point = bat.transform.position } } });
        Assert.Equal(touches + 1, struck.GetNumPlayersTouched);

        // the mace swings the same way
        Engine.StepSeconds(1f);
        p.ThrowItem();
        Give<rwMace>(p);
        Aim(p, Vector3.right);
        p.UseItem();
        Engine.Step(3);
        Assert.True(Vector3.Angle(Vector3.right, p.aimDir) > 20f, p.aimDir.ToString());

        // the magnet pulls a ball in reach toward it and credits the holder
        p.ThrowItem();
        magnet = Give<rwMagnetArm>(p);
        rwBall ball = WaitForBall();
        ball.GetComponent<Rigidbody>().useGravity = false;
        ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
        ball.transform.position = magnet.magnetPullLocation.position + Vector3.forward * 2f;
        pad.SetButton("Use", true);
        Engine.Step(10);
        pad.SetButton("Use", false);
        Assert.True(magnet.activationParticles.activeSelf);
        Assert.True(ball.GetComponent<Rigidbody>().velocity.z < -0.1f, ball.GetComponent<Rigidbody>().velocity.ToString());
        Assert.Same(Humans[0], ball.GetLastTouchedPlayer());

        // the cowcatcher, carried at speed into an enemy, shoves and stuns it
        p.ThrowItem();
        rwCowcatcher catcher = Give<rwCowcatcher>(p);
        Engine.StepSeconds(2f);
        Stand(Humans[1], 3);
        pad.SetAxis("Move_X", 1f);
        Engine.Step(10);
        pad.SetAxis("Move_X", 0f);
        Touch(enemy, catcher, Vector3.right);
        Assert.True(enemy.IsStunned());
        Engine.Step();
        Assert.True(enemy.PlayerRigidbody.velocity.x > 1f, enemy.PlayerRigidbody.velocity.ToString());

        // the item denial field pushes what enters it straight out, with a ripple on its shield
        GameObject field = new GameObject("DenialField");
        field.SetActive(false);
        field.transform.position = ball.transform.position + Vector3.left;
        rwItemDenialField denial = field.AddComponent<rwItemDenialField>();
        GameObject shield = new GameObject("shield", typeof(MeshRenderer), typeof(MeshFilter));
        shield.transform.SetParent(field.transform, false);
        shield.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        denial.denialForcefield = shield.AddComponent<Forcefield>();
        denial.denialForcefield.shield = shield;
        field.SetActive(true);
        Engine.StepSeconds(0.5f);
        ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Assert.True(Physics.DeliverTrigger(field.GetComponent<Collider>(), ball.GetComponent<Collider>()));
        Vector3 away = ball.transform.position - field.transform.position;
        away.y = 0f;
        Engine.Step();
        Assert.Equal(denial.bounceForce, Vector3.Dot(ball.GetComponent<Rigidbody>().velocity, away.normalized), 1);
        Assert.True(shield.GetComponent<MeshRenderer>().material.GetVector("_Pos_0").w > 0f);

        // the jetpack, let go before its fuel runs out, fills up again
        p.ThrowItem();
        rwJetpack jet = Give<rwJetpack>(p);
        jet.jetParticles = jet.gameObject.AddComponent<ParticleSystem>();
        Animator jetAnim = jet.GetComponentInChildren<Animator>();
        pad.SetButton("Use", true);
        Engine.StepSeconds(0.6f);
        pad.SetButton("Use", false);
        Engine.StepSeconds(2f);
        pad.SetButton("Use", true);
        Engine.StepSeconds(0.6f);
        jetAnim.SetBool("active", false);
        Engine.Step(2);
        pad.SetButton("Use", false);
        Assert.True(jetAnim.GetBool("active"));

        // a bat nobody has held is only touched by a player, where no rule picks it up
        rwSlugger loose = rwStaticLoading.SpawnItem("rwSlugger", enemy.transform.position + Vector3.back).GetComponent<rwSlugger>();
        Engine.Step();
        ruleBase pickupRule = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwPickup>();
        pickupRule.isActive = false;
        Assert.DoesNotContain("Exception", Logged(() => Touch(enemy, loose, Vector3.forward)));
    }

    // a ball class that hails: its speech display prefab and one phrase
    static GameObject HailingBall(string name, System.Type ballClass)
    {
        GameObject ball = BuildBall(name, ballClass);
        GameObject speech = SpeechPrefab();
        rwNegaBall nega = ball.GetComponent<rwNegaBall>();
        rwEmporerBall emperor = ball.GetComponent<rwEmporerBall>();
        if (nega) { nega.hailPrefab = speech; nega.hails.Add("hail"); nega.hailMin = nega.hailMax = 5f; }
        if (emperor) { emperor.decreePrefab = speech; emperor.hails.Add("hail"); emperor.hailMin = emperor.hailMax = 5f; }
        return ball;
    }

    static T Spawned<T>(GameObject prefab) where T : rwBall
    {
        Keep.SpawnBall(prefab);
        Assert.True(StepUntil(() => Keep.balls.OfType<T>().Any(), 8f));
        Engine.Step();
        return Keep.balls.OfType<T>().First();
    }

    [Fact]
    public void J22_NegaScoresOnTheGoalsTeamEmperorExplodesOnContactBombCountsDownAndExplodes()
    {
        GameObject emperorPrefab = HailingBall("Emperor", typeof(rwEmporerBall)), negaPrefab = HailingBall("Nega", typeof(rwNegaBall)), bombPrefab = BombPrefab();
        Start(2, 0);
        rwPlayer p = Stand(Humans[0], -2);

        // after a blue goal, the nega ball a red sends into the blues' goal takes their point away
        DeliverIntoGoal(WaitForBall(), Humans[1].CurrentPlayer, 0);
        Assert.Equal(1, Keep.teams[1].Score);
        rwNegaBall nega = Spawned<rwNegaBall>(negaPrefab);
        DeliverIntoGoal(nega, p, 1);
        Assert.True(nega == null);
        Assert.Equal(0, Keep.teams[0].Score);
        Assert.Equal(0, Keep.teams[1].Score);

        // the emperor ball, once told to, explodes on touching the field
        rwEmporerBall emperor = Spawned<rwEmporerBall>(emperorPrefab);
        Assert.Equal(2, emperor.scoreValue);
        emperor.SetExplodeOnContact(true);
        Assert.True(Physics.DeliverCollision(emperor.GetComponent<Collider>(), Object.FindObjectOfType<rwSurface>().GetComponent<Collider>(), emperor.transform.position, Vector3.up));
        Engine.Step();
        Assert.True(emperor == null);
        Assert.Single(Object.FindObjectsOfType<rwExplosion>());

        // the bomb ball armed by a touch counts down, pulses, then explodes credited to the toucher
        rwBombBall bomb = Spawned<rwBombBall>(bombPrefab);
        Settle();
        p = Stand(Humans[0], -2);
        bomb.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
        bomb.transform.position = p.transform.position + Vector3.right;
        Vector3 size = bomb.transform.localScale;
        Touch(bomb, p, Vector3.right);
        Assert.True(bomb.IsCountingDown);
        Engine.StepSeconds(1.8f);
        Assert.True(bomb.transform.localScale.x > size.x * 1.1f, bomb.transform.localScale.ToString());
        Assert.True(StepUntil(() => bomb == null, 3f));
        Engine.Step();
        Assert.Equal(2, Object.FindObjectsOfType<rwExplosion>().Length);
        Assert.True(Humans[0].GetEventGameTotal(rwEventType.DAMAGE_TAKEN) > 0);
    }

    [Fact]
    public void J22_BehaviourRulesGrowTheTouchedBallThenPullItToAndPushItFromPlayers()
    {
        Start(1, 0);
        rwPlayer p = Stand(Humans[0], -2);
        rwRuleMaster rules = rwPersistanceManager.Global().ruleMaster;
        rwBall ball = WaitForBall();
        Rigidbody body = ball.GetComponent<Rigidbody>();
        body.constraints = RigidbodyConstraints.FreezePositionY;
        System.Action still = () => { ball.transform.position = p.transform.position + Vector3.right * 2; body.velocity = Vector3.zero; };
        still();
        Vector3 size = ball.transform.localScale;

        // grow-kick: a touch again within the shrink time grows the ball by half; left alone it shrinks back
        rules.SetActivateTemplate("rwBallGrowKick", 0f);
        Engine.Step();
        Touch(ball, p, Vector3.right);
        Engine.StepSeconds(0.5f);
        Touch(ball, p, Vector3.right);
        Engine.Step(2);
        Assert.Equal(size.x * 1.5f, ball.transform.localScale.x, 2);
        Engine.StepSeconds(5f);
        Assert.Equal(size.x, ball.transform.localScale.x, 2);

        // follow: the ball is drawn toward the player near it
        rules.SetActivateTemplate("rwBallFollowBehavior", 0f);
        still();
        Engine.Step(3);
        Assert.True(body.velocity.x < -0.1f, body.velocity.ToString());

        // run away: the ball flees the player, who is made its last toucher
        rules.SetActivateTemplate("BallRunAwayBehavior", 0f);
        Assert.False(rules.IsRuleActive("rwBallFollowBehavior"));
        still();
        Engine.Step(3);
        Assert.True(body.velocity.x > 0.1f, body.velocity.ToString());
        Assert.Same(Humans[0], ball.GetLastTouchedPlayer());
    }

    [Fact]
    public void J20_BotRunsByItselfAndADashingPlayerHurtsAndKnocksAnotherDown()
    {
        Start(2, 1);
        rwPlayer bot = Stand(Bots[0], 4), p = Stand(Humans[0], -4), other = Stand(Humans[1], 0);

        // the bot, given no input, runs to line up on the ball
        rwBall ball = WaitForBall();
        ball.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
        ball.transform.position = new Vector3(8, 1, 6);
        Vector3 start = bot.transform.position;
        Engine.Step(30);
        Assert.True(Vector3.Distance(bot.transform.position, start) > 1f, bot.transform.position.ToString());

        // a player dashing into another damages it, stuns it and knocks it back
        other.characterDamageThreshold = p.GetDashDamage();
        float health = other.characterHealth;
        Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
        pad.SetAxis("Move_X", 1f);
        Engine.Step(10);
        pad.SetButton("Dash", true);
        Engine.Step();
        pad.SetButton("Dash", false);
        Engine.Step(2);
        pad.SetAxis("Move_X", 0f);
        Touch(other, p, Vector3.right);
        Assert.Equal(health - p.GetDashDamage(), other.characterHealth, 2);
        Assert.True(other.IsStunned());
        Engine.Step();
        Assert.True(other.PlayerRigidbody.velocity.x > 1f, other.PlayerRigidbody.velocity.ToString());
        Assert.Equal(1L, Humans[0].GetEventGameTotal(rwEventType.HIT_OTHER_WITH_DASH));
    }
}
