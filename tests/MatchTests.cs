/*
 * Plays whole matches of several modes on top of MatchWorld. Each test builds a mode prefab with
 * BuildMode and adds that mode's own states, items or field objects. It then calls StartMatch,
 * drives play by stepping frames and delivering collisions, triggers or damage directly, and
 * asserts on scores, team places, player event totals and active rules. ItemPrefabs and
 * BuildFieldExtras must be filled before StartMatch, because StartMatch hands the item list to the
 * loading manager and the field scene builder runs the extras when the scene loads. Humans join in
 * order on alternating teams, so Humans[0] plays for team 0 and Humans[1] for team 1.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Derives from MatchWorld, so the constructor builds fresh model, player and ball prefabs. xUnit
/// creates a new instance for each Fact, so the Humans, Bots and ItemPrefabs lists start empty in
/// every test.
/// </summary>
public class MatchTests : MatchWorld
{
    /// <summary>
    /// Builds the victoryball mode with a two-state chain (play, then game over), the given win
    /// rule and a score goal that defaults to 2. The round-over and draw states are attached beside
    /// the chain rather than linked into it, and the game-over timeout is set to one second.
    /// </summary>
    GameObject Victoryball(string winRule = "rwWC_FirstToN", int goal = 2)
    {
        GameObject prefab = BuildMode<rwVictoryBallGameMode>("Victoryball", winRule, new string[0], typeof(rwVictoryBallState), typeof(rwVictoryBallGameOverState));
        rwGameMode mode = prefab.GetComponent<rwGameMode>();
        mode.scoreGoal = goal;
        mode.roundOverState = AddState<rwGameRoundOver>(prefab);
        mode.drawState = AddState<rwSuddenDeathVictoryball>(prefab);
        prefab.GetComponentInChildren<rwVictoryBallGameOverState>().gameOverTimeout = 1f;
        return prefab;
    }

    [Fact]
    public void J19_MatchStartSpawnsPlayersAndBalls()
    {
        // a field without corner tech and without a corner manager
        BuildFieldExtras = field => Field.bUseCornerTech = false;
        // Two humans and one bot: the bot gets team (2 + 0) % 2 = 0, so it joins Reds together
        // with Humans[0].
        StartMatch(Victoryball(), 2, 1);
        Assert.IsType<rwVictoryBallGameMode>(Mode);
        Assert.NotNull(Mode.Deck);
        Assert.NotNull(Mode.WinCondition);
        Assert.Equal(new[] { "Reds", "Blues" }, Keep.teams.Select(t => t.TeamName));
        Assert.True(rwGlobal.RuleMaster.IsRuleActive("rwStartRoundRule") && rwGlobal.RuleMaster.IsRuleActive("rwWC_FirstToN"));
        Assert.NotNull(WaitForBall());
        Assert.True(Keep.IsPlaying);
        Settle();
        // BuildField puts team 0's spawn points at x = -10 and team 1's at x = +10, so once
        // spawning has settled the first human stands left of centre and the second right.
        Assert.True(Humans[0].CurrentPlayer.transform.position.x < 0 && Humans[1].CurrentPlayer.transform.position.x > 0);
        Assert.Contains(Bots[0].CurrentPlayer, Keep.teams[0].roster);
        // Removing the bot's persistence from team 0 by player ID must also take its current
        // player out of that team's roster.
        Keep.teams[0].RemovePlayerPersitance(Bots[0].PlayerID);
        Assert.DoesNotContain(Bots[0].CurrentPlayer, Keep.teams[0].roster);
    }

    [Fact]
    public void J24_OwnGoalCountsOneTraitorScore()
    {
        StartMatch(Victoryball(), 2, 0);
        // Humans[0] is on team 0 and the ball enters goal index 0, its own team's goal. The point
        // goes to team 1 and is logged against the scorer as one TRAITOR_SCORE event.
        DeliverIntoGoal(WaitForBall(), Humans[0].CurrentPlayer, 0);
        Assert.Equal(1, Keep.teams[1].Score);
        Assert.Equal(1, Humans[0].GetEventGameTotal(rwEventType.TRAITOR_SCORE));
    }

    [Fact]
    public void J24_VictoryballFirstToTwoWins()
    {
        StartMatch(Victoryball(), 2, 0);
        rwPlayer red = Humans[0].CurrentPlayer;
        // The red player touches the ball last and it enters team 1's zone, which scores for team
        // 0.
        DeliverIntoGoal(WaitForBall(), red, 1);
        Assert.Equal(1, Keep.teams[0].Score);
        DeliverIntoGoal(WaitForBall(10), red, 1);
        Assert.Equal(2, Keep.teams[0].Score);
        // With the score goal at 2, the second point should end the match within 8 seconds,
        // leaving team 0 in place 0.
        Assert.True(StepUntil(() => Mode.WinCondition.IsGameOver(), 8));
        Assert.Equal(0, Keep.teams[0].GetTeamPlace());
    }

    [Fact]
    public void J24_TiedAtTimeUpGoesToSuddenDeath()
    {
        GameObject prefab = Victoryball("rwWC_TimeLimit");
        // A three-second limit with no goals leaves the teams tied at 0 each, which should lead to
        // sudden death instead of a finished match.
        prefab.GetComponent<rwGameMode>().maxGameTime = 3;
        StartMatch(prefab, 2, 0);
        // golf's goal and ball looks go with it when another win rule takes over
        rwGlobal.RuleMaster.SetActivateTemplate("rwWC_GolfRules", 0f);
        // Golf rules are activated and then the time limit again, both with zero delay. The two
        // board checks confirm that golf's ball_appearance and goal_profile values are gone once
        // the time limit takes over.
        rwGlobal.RuleMaster.SetActivateTemplate("rwWC_TimeLimit", 0f);
        Assert.NotEqual("ball_golf", rwPersistanceManager.Global().board.GetValue("ball_appearance", string.Empty));
        Assert.NotEqual("Golf", rwPersistanceManager.Global().board.GetValue("goal_profile", string.Empty));
        rwBall ball = WaitForBall();
        Assert.True(StepUntil(() => Mode.IsInSuddenDeath, 10));
        Assert.True(rwGlobal.RuleMaster.IsRuleActive("rwWC_SuddenDeath"));
        Assert.False(Mode.WinCondition.IsGameOver());
        // In sudden death the blue human (team 1) scores into goal 0, so the next goal decides the
        // match and team 1 takes place 0.
        DeliverIntoGoal(WaitForBall(10), Humans[1].CurrentPlayer, 0);
        Assert.True(StepUntil(() => Mode.WinCondition.IsGameOver(), 8));
        Assert.Equal(0, Keep.teams[1].GetTeamPlace());
    }

    [Fact]
    public void J24_RoundWithNoGoalResumes()
    {
        StartMatch(Victoryball(), 2, 0);
        rwBall first = WaitForBall();
        Mode.AdjustSetting(rwGlobalSettings.ball_weight_mod, 5f);
        // Destroying the ball without a goal should make the mode spawn a replacement and keep
        // playing. The wait compares against the destroyed instance so that the old ball cannot
        // satisfy it.
        first.DestroySelf();
        Assert.True(StepUntil(() => Keep.balls.Count > 0 && Keep.balls[0] != first && Keep.IsPlaying, 10));
        // the next ball takes the freed marker and still the doubled ball weight
        Assert.Equal(2f, Keep.balls[0].PhysicsController.GetMass(), 3);
    }

    [Fact]
    public void J35_EndOfMatchPlacesPlayersSavesAndReturnsToModeSelect()
    {
        // With a goal of 1, one goal ends the match. The test then follows the whole end path: the
        // end-of-match camera, the WIN event for the scorer, and the switch to the mapselect
        // scene.
        StartMatch(Victoryball(goal: 1), 2, 0);
        DeliverIntoGoal(WaitForBall(), Humans[0].CurrentPlayer, 1);
        // Whatever is logged during the end sequence is checked afterwards for the word Exception.
        // A logged exception therefore fails the test even when every step condition is met.
        string log = Logged(() =>
        {
            Assert.True(StepUntil(() => rwCamera.ActiveInstance is rwEndOfMatchCamera, 8));
            Assert.Equal(1, Humans[0].GetEventGameTotal(rwEventType.WIN));
            Assert.True(StepUntil(() => SceneManager.GetActiveScene().name == "mapselect", 15));
        });
        // Back in the menu scene, the first human is no longer marked as in the game.
        Assert.False(Humans[0].IsInGame);
        Assert.DoesNotContain("Exception", log);
    }

    // the dodgeball items: the laser fence between two nodes and the magnet each player gets
    void DodgeballItems()
    {
        // Builds the laser fence with its two nodes, each node carrying a collider and a
        // rigidbody.
        GameObject fence = Kid(null, "LaserFence", typeof(rwLaserFence), typeof(LineRenderer));
        rwLaserFence f = fence.GetComponent<rwLaserFence>();
        f.laserRenderer = fence.GetComponent<LineRenderer>();
        f.laserRenderer.positionCount = 3;
        f.nodeA = Kid(fence, "A", typeof(rwLaserNode), typeof(BoxCollider), typeof(Rigidbody)).GetComponent<rwLaserNode>();
        f.nodeB = Kid(fence, "B", typeof(rwLaserNode), typeof(BoxCollider), typeof(Rigidbody)).GetComponent<rwLaserNode>();
        GameObject magnet = Kid(null, "Magnet", typeof(rwMagnetArm), typeof(Rigidbody), typeof(BoxCollider));
        rwMagnetArm m = magnet.GetComponent<rwMagnetArm>();
        m.magnetPullLocation = Kid(magnet, "pull").transform;
        m.activationParticles = Kid(magnet, "particles");
        // One BoxCollider serves both as the magnet's pickup collider and as its magnet collider.
        m.playerPickupCollider = m.magnetColldier = magnet.GetComponent<BoxCollider>();
        // Both items are added to ItemPrefabs, which StartMatch gives to the loading manager, so
        // this method must run before StartMatch.
        ItemPrefabs.Add(fence);
        ItemPrefabs.Add(magnet);
    }

    [Fact]
    public void J25_DodgeballKillsScoreForTheOtherTeam()
    {
        DodgeballItems();
        GameObject prefab = BuildMode<rwDodgeballGameMode>("Dodgeball", "rwWC_FirstToN", new string[0], typeof(rwDodgeBallGameState), typeof(rwVictoryBallGameOverState));
        rwDodgeballGameMode mode = prefab.GetComponent<rwDodgeballGameMode>();
        // A score goal of 1 means a single kill should end the match.
        mode.scoreGoal = 1;
        // With a stack count of 2, two fences are expected between NodeA (at the prefab origin)
        // and NodeB (moved 10 along z). The two magnets match the two humans.
        mode.fenceStackCount = 2;
        mode.NodeALocation = Kid(prefab, "NodeA");
        mode.NodeBLocation = Kid(prefab, "NodeB");
        mode.NodeBLocation.transform.position = new Vector3(0, 0, 10);
        mode.ballOverrideSpawnPoints.Add(Kid(prefab, "DodgeballSpawn", typeof(rwBallSpawnPoint)).GetComponent<rwSpawnPoint>());
        StartMatch(prefab, 2, 0);
        Assert.Equal(2, Object.FindObjectsOfType<rwLaserFence>().Length);
        Assert.Equal(2, Object.FindObjectsOfType<rwMagnetArm>().Length);
        Assert.NotNull(WaitForBall());
        Settle();
        // 1000 damage is far above the 100 health BuildPlayer gives every player, so Humans[1]
        // dies with Humans[0] as the attacker. The kill scores for the killer's team 0, not for
        // the victim's team, and counts as one DODGEBALL_KILL for the killer.
        Humans[1].CurrentPlayer.TakeDamage(1000, Humans[0].CurrentPlayer);
        Assert.True(StepUntil(() => Mode.WinCondition.IsGameOver(), 5));
        Assert.Equal(1, Keep.teams[0].Score);
        Assert.Equal(0, Keep.teams[1].Score);
        Assert.Equal(1, Humans[0].GetEventGameTotal(rwEventType.DODGEBALL_KILL));
    }

    [Fact]
    public void J26_GladiatorsKillEndsTheRoundAndWins()
    {
        DodgeballItems();
        GameObject prefab = BuildMode<rwGladiatorsMode>("Gladiators", "rwWC_FirstToN", new string[0], typeof(rwGladiatorState), typeof(rwVictoryBallGameOverState));
        rwGameMode mode = prefab.GetComponent<rwGameMode>();
        mode.scoreGoal = 2;
        // Gladiators gets a round-over state beside the chain, and its score goal of 2 needs two
        // kills.
        mode.roundOverState = AddState<rwGladiatorRoundOver>(prefab);
        StartMatch(prefab, 2, 0);
        Settle();
        Humans[1].CurrentPlayer.TakeDamage(1000, Humans[0].CurrentPlayer);
        // Half a second after the first kill, the score is 1 and the victim has no current player.
        // The round-over state should bring that player back within 8 seconds, and the second kill
        // then reaches the goal.
        Engine.StepSeconds(0.5f);
        Assert.Equal(1, Keep.teams[0].Score);
        Assert.False(Humans[1].HasCurrentPlayer);
        Assert.True(StepUntil(() => Humans[1].HasCurrentPlayer, 8));
        Settle();
        Humans[1].CurrentPlayer.TakeDamage(1000, Humans[0].CurrentPlayer);
        Assert.True(StepUntil(() => Mode.WinCondition.IsGameOver(), 3));
        Assert.Equal(0, Keep.teams[0].GetTeamPlace());
    }

    [Fact]
    public void J29_TouchedCollectibleExplodesAndGoes()
    {
        // The explosion prefab is registered in the item list under the name tideexplosion before
        // StartMatch passes the list on.
        ItemPrefabs.Add(Kid(null, "tideexplosion", typeof(rwExplosion)));
        // The collectible is created in the field scene builder, so it exists as soon as the field
        // loads. Its collider and rigidbody are what the collisions below are delivered to.
        BuildFieldExtras = field =>
        {
            GameObject c = new GameObject("Collectible");
            c.AddComponent<BoxCollider>();
            c.AddComponent<Rigidbody>();
            c.AddComponent<rwCollectible>();
        };
        // One human on team 0 and one AI on team (1 + 0) % 2 = 1.
        StartMatch(BuildMode<rwCollectablesGameMode>("Collectables", "rwWC_TimeLimit", new string[0], typeof(rwVictoryBallState), typeof(rwVictoryBallGameOverState)), 1, 1);
        rwCollectible collectible = Object.FindObjectOfType<rwCollectible>();
        // a wall, which has no game script, is only touched
        Collider wall = new GameObject("wall").AddComponent<BoxCollider>();
        Assert.DoesNotContain("Exception", Logged(() => Physics.DeliverCollision(collectible.GetComponent<Collider>(), wall, collectible.transform.position, Vector3.up)));
        // Touching a player is the case that should trigger the collectible: two frames later it
        // is gone and an rwExplosion exists.
        Physics.DeliverCollision(collectible.GetComponent<Collider>(), Humans[0].CurrentPlayer.GetComponent<Collider>(), collectible.transform.position, Vector3.up);
        Engine.Step(2);
        Assert.Null(Object.FindObjectOfType<rwCollectible>());
        Assert.NotNull(Object.FindObjectOfType<rwExplosion>());
    }

    [Fact]
    public void J28_TrophyHolderScoresToTheGoal()
    {
        GameObject prefab = BuildMode<rwTrophyTroubles>("Trophy Troubles", "rwWC_TrophyTroublesWinCondition", new string[0], typeof(rwTrophyTroublesGameState), typeof(rwVictoryBallGameOverState));
        rwTrophyTroubles mode = prefab.GetComponent<rwTrophyTroubles>();
        mode.scoreGoal = 2;
        // ballTypes is cleared for this mode, and its team prefab is replaced by one carrying
        // rwTrophyTroublesTeam. The replacement borrows the score UI prefab from the team
        // BuildMode made, before that team is overwritten.
        mode.ballTypes.Clear();
        GameObject team = Kid(null, "TrophyTeam", typeof(rwTrophyTroublesTeam));
        team.GetComponent<rwTeam>().scoreUIPrefab = mode.teamManagerPrefab.GetComponent<rwTeam>().scoreUIPrefab;
        mode.teamManagerPrefab = team;
        GameObject trophy = Kid(null, "Trophy", typeof(rwTrophy), typeof(Rigidbody), typeof(BoxCollider), typeof(Animator));
        rwTrophy t = trophy.GetComponent<rwTrophy>();
        t.trophyCollider = trophy.GetComponent<BoxCollider>();
        t.trophyRB = trophy.GetComponent<Rigidbody>();
        t.trophyAnimator = trophy.GetComponent<Animator>();
        // The trophy attaches at Head, the attach point BuildModel puts on every model. The Head
        // item registered below uses the same attachment name.
        t.attachementName = "Head";
        // With destroyOnUnattach off, the trophy stays in the scene after UnattachFromObject,
        // which the follow check below relies on.
        t.destroyOnUnattach = false;
        t.trophyPickupTrigger = "pickup";
        t.trophyHitTrigger = "hit";
        t.characterReticlePrefab = Kid(null, "Reticle", typeof(rwCharacterReticle));
        mode.trophyPrefab = trophy;
        ItemPrefabs.Add(Kid(null, "Head", typeof(rwAttachmentBase)));
        ItemPrefabs[0].GetComponent<rwAttachmentBase>().attachementName = "Head";
        StartMatch(prefab, 2, 0);
        Assert.True(StepUntil(() => Object.FindObjectOfType<rwTrophy>() != null, 5));
        rwTrophy dropped = Object.FindObjectOfType<rwTrophy>();
        Settle();
        // A collision between the dropped trophy and Humans[1] should make that player hold it.
        // Holding it then scores for team 1 until the goal of 2 is reached within 4 seconds.
        Physics.DeliverCollision(dropped.GetComponent<Collider>(), Humans[1].CurrentPlayer.GetComponent<Collider>(), dropped.transform.position, Vector3.up);
        Engine.Step();
        Assert.True(dropped.IsPossessed());
        Assert.True(StepUntil(() => Mode.WinCondition.IsGameOver(), 4));
        Assert.Equal(2, Keep.teams[1].Score);
        Assert.Equal(0, Keep.teams[1].GetTeamPlace());
        // let go of, the trophy no longer follows its holder
        rwPlayer holder = Humans[1].CurrentPlayer;
        dropped.UnattachFromObject();
        // The holder moves 5 along x after letting go. A trophy still more than 2 away on x shows
        // it no longer tracks the holder, and its position is printed if the check fails.
        holder.transform.position += Vector3.right * 5;
        Engine.Step(2);
        Assert.True(Mathf.Abs(holder.transform.position.x - dropped.transform.position.x) > 2f, dropped.transform.position.ToString());
        // stripped of its attachments, a player can be given the same one again
        rwPlayer other = Humans[0].CurrentPlayer;
        other.AddAttachment("Head");
        other.RemoveAllAttachments();
        // Adding Head again after RemoveAllAttachments must succeed, so removal has to leave the
        // point free.
        other.AddAttachment("Head");
        Assert.True(other.HasAttachement("Head"));
        // a drop lets go of every attachment that falls off, two on one point too
        dropped.doesAttachmentFallOff = true;
        dropped.AttachToObject(other);
        // Both the trophy and the first object on the Head point are set to fall off, so the drop
        // must empty the list even though two objects share that point.
        other.GetAttachPoint("Head").attachedObjects[0].doesAttachmentFallOff = true;
        other.Drop(Vector3.zero);
        Assert.Empty(other.GetAttachPoint("Head").attachedObjects);
    }

    [Fact]
    public void J27_KingOfTheHillDefendersWinWhenWavesRunOut()
    {
        GameObject prefab = BuildMode<rwKingOfTheHillMode>("King of the Hill", "rwWC_KingOfTheHill", new string[0], typeof(rwKingOfTheHillState), typeof(rwVictoryBallGameOverState));
        rwKingOfTheHillMode mode = prefab.GetComponent<rwKingOfTheHillMode>();
        // The attackers form a team named Bots, so with one human the teams are Reds and Bots, as
        // asserted after the start.
        mode.attackingTeamName = "Bots";
        mode.roundOverState = AddState<rwGameRoundOver>(prefab);
        mode.ballTypes[0] = BuildBall("Emperor", typeof(rwEmporerBall));
        mode.targetBallSpawnpoint = Kid(prefab, "HillBallSpawn", typeof(rwBallSpawnPoint)).GetComponent<rwSpawnPoint>();
        GameObject waves = Kid(prefab, "Waves", typeof(rwWaveController));
        prefab.GetComponentInChildren<rwKingOfTheHillState>().waveController = waves.GetComponent<rwWaveController>();
        // Two waves are created, each limited to 1 second. The first is then raised to 10 seconds
        // and alone gets the attack spawn, while the second has no spawns.
        for (int i = 0; i < 2; i++)
            Kid(waves, "Wave" + i, typeof(rwWave)).GetComponent<rwWave>().maxWaveTimeSeconds = 1;
        GameObject attack = Kid(waves.transform.GetChild(0).gameObject, "Attack", typeof(rwPlayerSpawnPoint), typeof(rwWaveAISpawn));
        // The attack spawn is for team 1 and uses the AI prefab, with respawning on death turned
        // off.
        attack.GetComponent<rwPlayerSpawnPoint>().teamIndex = 1;
        attack.GetComponent<rwWaveAISpawn>().spawnAI = AIPlayerPrefab;
        attack.GetComponent<rwWaveAISpawn>().shouldRespawnOnDeath = false;
        waves.transform.GetChild(0).GetComponent<rwWave>().maxWaveTimeSeconds = 10;
        ItemPrefabs.Add(Kid(null, "crown", typeof(rwAttachmentBase)));
        // The crown item uses the Center attachment name.
        ItemPrefabs[0].GetComponent<rwAttachmentBase>().attachementName = "Center";
        rwEmporerBall emperor = mode.ballTypes[0].GetComponent<rwEmporerBall>();
        emperor.hails.Add("Hail");
        // The emperor's decree reuses the speech prefab of the ref bot that BuildMode created.
        emperor.decreePrefab = prefab.GetComponent<rwGameMode>().refBotPrefab.GetComponent<rwRefBot>().speechPrefab;
        StartMatch(prefab, 1, 0);
        Assert.Equal("Reds", Keep.teams[0].TeamName);
        Assert.Equal("Bots", Keep.teams[1].TeamName);
        Assert.True(StepUntil(() => Keep.teams[1].roster.Count > 0, 4));
        // an attacker that should not respawn stays down for the rest of its wave
        Settle();
        // The only attacker is killed. Because it does not respawn, the attacking roster should
        // stay empty for the next 4 seconds, well inside the first wave's 10.
        Keep.teams[1].roster[0].TakeDamage(1000, Humans[0].CurrentPlayer);
        Engine.Step();
        Assert.False(StepUntil(() => Keep.teams[1].roster.Count > 0, 4));
        // Once the waves run out, the defending Reds win. That gives team 0 place 0 and one WIN
        // event for the human, within a 20-second budget.
        Assert.True(StepUntil(() => Mode.WinCondition.IsGameOver(), 20));
        Assert.Equal(0, Keep.teams[0].GetTeamPlace());
        Assert.Equal(1, Humans[0].GetEventGameTotal(rwEventType.WIN));
    }
}
