/*
 * Runs a co-op wave mode in which one team from the "Reds" profile defends an emperor ball inside
 * a circular hill, and a second team is created from attackingTeamName. Each update with balls
 * present checks whether any emperor ball lies within hillRadius of this object on the horizontal
 * plane. While the king is safe, the win condition shows the wave countdown. While it is not,
 * balls are pulled toward the center, RefBot raises an alarm, and a kingOutTime countdown runs;
 * when it expires, emperor balls explode on contact. Losing every ball declares team index 1 the
 * winner, and each new wave adds a score plus a per-player event.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwKingOfTheHillMode : rwGameMode
{
    /// <summary>
    /// Seconds left before the king explodes on contact. It is reset to kingOutTime on mode start
    /// and on every frame the king is back inside the hill.
    /// </summary>
    private float kingOutTimeCurrent = 0.0f;
    /// <summary>
    /// Cached from currentState on the first update that has balls. The cast yields null if the
    /// state is another type.
    /// </summary>
    private rwKingOfTheHillState gameState = null;
    public GameObject hillRadiusVisualObject = null;
    /// <summary>
    /// Radius at mode start. SetHillRadius divides by it to scale the visual, so it must be
    /// nonzero.
    /// </summary>
    private float startingHillRadius = 0.0f;

    [Tooltip("The radius of the hill (see the red circles)")]
    public float hillRadius = 10.0f;

    public int gizmoCircleSegments = 20;
    public float kingOutTime = 5.0f;

    [Tooltip("The Force to be applied to the ball as accelleration towards the center of the cirlce")]
    public float ballCenterAttractForce = 5.0f;

    [HideInInspector]
    public string attackingTeamName;
    public List<string> refBotWorryLines = new List<string>();

    [Tooltip("The spawn point of ZE EMPORER BALL")]
    public rwSpawnPoint targetBallSpawnpoint = null;
    protected rwBall targetBall = null;


    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        for (int i = 0; i < gizmoCircleSegments; i++)
        {
            Vector3 start = transform.position;
            Vector3 end = transform.position;
            // Each segment spans angle i/segments to (i+1)/segments of a full turn about Y,
            // starting from this object's forward. With 20 segments, segment 0 covers 0 to 18
            // degrees.
            start += (Quaternion.Euler(0, 360.0f * (i / ((float)gizmoCircleSegments)), 0) * transform.forward) * hillRadius;
            end += (Quaternion.Euler(0, 360.0f * ((i+1) / ((float)gizmoCircleSegments)), 0) * transform.forward) * hillRadius;
            // Each segment is redrawn 20 times, raised by j/20 on each pass. The offsets
            // accumulate (0, 0.05, 0.15, ...) to a total of 9.5 units, stacking the circle into a
            // wall.
            for (int j = 0; j < 20; j++)
            {
                start += Vector3.up * (j / 20.0f);
                end += Vector3.up * (j / 20.0f);
                Gizmos.DrawLine(start, end);
            }
        }
        
    }

    protected override string HumanReadableModeName
    {
        get
        {
            return "King of the Hill";
        }

    }

    public override void CheckGameEndAch()
    {
        // Unlocks when the first available player has at least one WIN event this game.
        if (rwPersistanceManager.PlayerManager.GetFirstAvailablePlayer().GetEventGameTotal(rwEventType.WIN) > 0)
        {
            rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_KING_OF_THE_BOTS);
        }
    }

    protected override void ModeStart()
    {
        // Stored as the scale-one reference for SetHillRadius.
        startingHillRadius = hillRadius;
        base.ModeStart();
        // Replaces all ball spawn points with the single emperor ball spawn point.
        SpawnController.DisableSpawnPoints<rwBallSpawnPoint>();
        SpawnController.AddSpawnPoint(targetBallSpawnpoint);
        kingOutTimeCurrent = kingOutTime;


        // The first configured ball type is limited to a spawn count of one.
        rwBallTypeSpawnInfo ballSpawnerInfo = ScoreKeeper.GetBallSpawnInfo(ballTypes[0]);
        if (ballSpawnerInfo != null)
        {
            ballSpawnerInfo.spawnCount = 1;
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // All hill logic is skipped while no ball exists.
        if (ScoreKeeper.balls.Count > 0)
        {
            if (gameState == null)
            {
                gameState = currentState as rwKingOfTheHillState;
            }

            // Safe means at least one emperor ball is inside the hill, or the score keeper is not
            // playing.
            if (IsKingSafe())
            {
                // Runs only on the frame the king returns: explosions are turned off, RefBot calms
                // down, and the red color pushed below is popped.
                if (RefBot.IsFreaking)
                {
                    SetKingsToExplodeOnContact(false);
                    RefBot.SetFreakingOut(false);
                    OnConditionColorPopped();
                }
                // we have a winner on defense

                float timeLeft = gameState.SecondsRemainingInWave();
                // Shows minutes and seconds rounded up. For example, 75.2 seconds becomes 76 and
                // is shown as 01:16.
                WinCondition.SetDescription(string.Format("{0:00}:{1:00}", Mathf.CeilToInt(timeLeft) / 60, Mathf.CeilToInt(timeLeft) % 60));
                // Returning to the hill restores the full grace period rather than pausing it.
                kingOutTimeCurrent = kingOutTime;

            }
            else
            {
                for (int i = 0; i < ScoreKeeper.balls.Count; i++)
                {
                    // Acceleration mode ignores mass, so every ball gets the same pull of
                    // ballCenterAttractForce toward the hill center.
                    ScoreKeeper.balls[i].AddForce((this.transform.position - ScoreKeeper.balls[i].transform.position).normalized * ballCenterAttractForce, ForceMode.Acceleration);
               }

                // The alarm, the worry line and the red color push happen only on the frame the
                // king leaves. They pair with the pop above.
                if (!RefBot.IsFreaking && gameState != null)
                {
                    RefBot.SetFreakingOut(true);
                    if (refBotWorryLines.Count > 0)
                    {
                        // Picks a random worry line and tints it with team 0's first color.
                        RefBot.SaySomething(refBotWorryLines[Random.Range(0, refBotWorryLines.Count)], ScoreKeeper.teams[0].GetTeamColor(0));

                    }
                    OnConditionColorPushed(Color.red);
                }

                kingOutTimeCurrent -= rwGameTime.DeltaTime;
                // Clamped at zero, so the display stays at "! 0 !" while the countdown keeps going
                // negative.
                int displayTime = Mathf.Max(0, Mathf.CeilToInt(kingOutTimeCurrent));
                WinCondition.SetDescription(string.Format("! {0:0} !", displayTime));

                // After the grace period runs out, explode-on-contact is set again every frame
                // until the king is safe.
                if (kingOutTimeCurrent <= 0.0f)
                {
                    SetKingsToExplodeOnContact(true);
                }
            }
            
        }

    }

    protected override void CreateGameStateUI()
    {
        base.CreateGameStateUI();
    }

    protected override void CreateAllTeams()
    {

        List<rwTeamProfile> allowedTeams = GetAllowedTeams();

        // Creates each allowed team at its list index, skipping IDs that already exist.
        for (int i = 0; i < allowedTeams.Count; i++)
        {
            if (!ScoreKeeper.HasTeamWithID(allowedTeams[i].teamId) )
            {
                CreateTeam(allowedTeams[i].teamId, i);
            }
        }


        // The attacking team must sit at index 1: wave cleanup blows up team 1, and a lost ball
        // declares team 1 the winner.
        if (!ScoreKeeper.HasTeamAtIndex(1))
        {
            CreateTeam(attackingTeamName, 1);
        }
        else
        {
            Debug.LogFormat("{0}: didn't create 2nd team???", name);
        }



        CreateGameStateUI();
    }


    protected override void DebugSpawnTeams()
    {
        Debug.Log("King of the hill's debug spawn");
    }

    protected void SetKingsToExplodeOnContact(bool bCanExplode)
    {
        if (ScoreKeeper.IsPlaying)
        {
            List<rwBall> emporerBalls = ScoreKeeper.BallsOf<rwEmporerBall>();
            if (emporerBalls.Count > 0)
            {
                for (int i = 0; i < emporerBalls.Count; i++)
                {
                    rwEmporerBall eBall = emporerBalls[i] as rwEmporerBall;
                    eBall.SetExplodeOnContact(bCanExplode);
                }
            }
        }

    }

    public override void BallSpawnCallback(rwBall ballObj)
    {
        base.BallSpawnCallback(ballObj);
    }

    public override string GetRoundOverString()
    {
        // Round is zero-based, so the first wave reads "Wave 1".
        return string.Format("Wave {0}", Round + 1);
    }

    public override int GetAllowedTeamCount()
    {
        return 1;
    }

    public override int GetMinimumTeamCount()
    {
        // Two teams are required although profiles supply only one; CreateAllTeams adds the
        // attacking team as the second.
        return 2;
    }

    public override List<rwTeamProfile> GetAllowedTeams()
    {
        List<rwTeamProfile> allTeams = rwStaticLoading.GetAllTeamProfiles();
        // Iterates backwards so RemoveAt does not shift entries still to be visited. Only profiles
        // named exactly "Reds" are kept.
        for (int i = allTeams.Count - 1; i >= 0; i--)
        {
            if (allTeams[i].teamName != "Reds")
            {
                allTeams.RemoveAt(i);
            }
        }
        return allTeams;
    }

    public override string GetModeType()
    {
        return "Co-op";
    }

    public virtual int GetModeDifficulty()
    {
        return 3;
    }


    public virtual bool IsKingSafe()
    {
        // Safety is ORed over all balls, so a single ball inside the hill makes the king safe.
        bool isSafe = false;
        if (ScoreKeeper.IsPlaying)
        {
            List<rwBall> emporerBalls = ScoreKeeper.BallsOf<rwEmporerBall>();
            if (emporerBalls.Count > 0)
            {
                for (int i = 0; i < emporerBalls.Count; i++)
                {
                    Vector3 vecFromCenter = emporerBalls[i].transform.position - transform.position;
                    // Height is ignored. For example, a ball offset (6, 9, 8) from the center has
                    // a distance of 10 and is safe at the default radius of 10.
                    vecFromCenter.y = 0.0f;
                    isSafe = isSafe || vecFromCenter.magnitude <= hillRadius;
                }
            }
        }
        else
        {
            isSafe = true;
        }

        return isSafe;
    }

    public virtual void SetHillRadius(float radius)
    {
        hillRadius = radius;
        Vector3 newScale = hillRadiusVisualObject.transform.localScale;
        // Only X and Z are scaled, by the ratio to the starting radius. Going from 10 to 5 gives a
        // scale of 0.5 while Y is kept.
        newScale.x = hillRadius / startingHillRadius;
        newScale.z = hillRadius / startingHillRadius;
        hillRadiusVisualObject.transform.localScale = newScale;
    }

    public override void EndRound()
    {
        base.EndRound();

    }

    protected override void IncrementRound()
    {
        base.IncrementRound();
        // Each new wave credits team index 0 with one KOTH_WAVE point and records a beaten wave
        // for every in-game player.
        OnScore(null, 1, rwScoreType.KOTH_WAVE, GetTeamByIndex(0));
        List<rwPlayerPersistance> currentPlayers = rwPersistantPlayerManager.Instance.GetCurrentPlayers();
        for (int i = 0; i < currentPlayers.Count; i++)
        {
            if (currentPlayers[i].IsInGame)
            {
                currentPlayers[i].IncrementEvent(rwEventType.KOTH_WAVE_BEATEN);
            }
        }
    }
    public override void DoEndRoundCleanUp()
    {
        // The flag keeps the cleanup from running twice.
        if (!bHasCompletedEndRoundCleanup)
        {
            ScoreKeeper.ClearAllBalls();
            rwStaticLoading.GetPool(rwPoolType.ITEMS).ClearPool();
            rwStaticLoading.GetPool(rwPoolType.VFX).ClearPool();
            ResetAllRules();
            for (int i = 0; i < rwPersistantPlayerManager.Instance.persitantPlayerList.Count; i++)
            {
                if (rwPersistantPlayerManager.Instance.persitantPlayerList[i].HasCurrentPlayer)
                {
                    rwPersistantPlayerManager.Instance.persitantPlayerList[i].CurrentPlayer.Drop(Vector3.forward * 10.0f, false);
                }
            }



            // The attacking team at index 1 is destroyed at the end of each wave.
            ScoreKeeper.BlowUpTeam(1);
            bHasCompletedEndRoundCleanup = true;
        }
    }
    public override int AssignDropInPlayerToTeam(int playerId)
    {
        // Every drop-in player joins team index 0, whatever their ID.
        rwTeam attacker = ScoreKeeper.GetTeamByIndex(0);
        attacker.AddPlayerPersistance(rwPersistantPlayerManager.Instance.GetPersistanceFromId(playerId));
        

        return attacker.TeamId;
    }

    public override bool ShouldDisplayDraw()
    {
        return false;
    }

    public override void BallDestroyedCallback(rwBall destroyedBall)
    {
        base.BallDestroyedCallback(destroyedBall);
        // Losing the last ball while playing ends the game: team 1 is ranked first, team 0 last,
        // and team 1 is declared the sole winner. The IsGameOver check stops this from repeating.
        if (ScoreKeeper.balls.Count == 0 && ScoreKeeper.IsPlaying && !WinCondition.IsGameOver())
        {
            WinCondition.ClearStandings();
            WinCondition.AddStanding(0, ScoreKeeper.GetTeamByIndex(1));
            WinCondition.AddStandingLast(ScoreKeeper.GetTeamByIndex(0));
            WinCondition.DeclareGameOverSingle(ScoreKeeper.GetTeamByIndex(1));
        }

    }



    public override void LogKill(rwBase originator, rwCharacter killed)
    {
        // Killer and victim are each resolved through a contained rwPlayer first, then through a
        // contained rwPlayerPersistance. If either stays null, nothing is counted.
        rwPlayerPersistance originatorPlayer = null;
        rwPlayerPersistance killedPlayer = null;
        if (originator.HasContainedType<rwPlayer>())
        {
            originatorPlayer = originator.GetContainedObject<rwPlayer>().GetPersistantPlayer();
        }
        else if (originator.HasContainedType<rwPlayerPersistance>())
        {
            originatorPlayer = originator.GetContainedObject<rwPlayerPersistance>();
        }

        if (killed.HasContainedType<rwPlayer>())
        {
            killedPlayer = killed.GetContainedObject<rwPlayer>().GetPersistantPlayer();
        }
        else if (killed.HasContainedType<rwPlayerPersistance>())
        {
            killedPlayer = killed.GetContainedObject<rwPlayerPersistance>();
        }


        if (originatorPlayer != null && killedPlayer != null)
        {
            // Only a human killing an AI-controlled player counts toward these achievements.
            if (killedPlayer.IsAIControlled && !originatorPlayer.IsAIControlled)
            {
                float timeSinceLastZomboKill = originatorPlayer.SecondsSinceEvent(rwEventType.ZOMBOT_KILLED);
                // A result of exactly zero is excluded. A kill within one second of the previous
                // one unlocks the double kill achievement.
                if (timeSinceLastZomboKill != 0.0f && timeSinceLastZomboKill <= 1.0f)
                {
                    rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_DOUBLE_KILL);
                }
                originatorPlayer.IncrementEvent(rwEventType.ZOMBOT_KILLED);
                // Checked after the increment, so the game total must exceed the achievement's
                // target count.
                if (originatorPlayer.GetEventGameTotal(rwEventType.ZOMBOT_KILLED) > rwPersistanceManager.Achievements.GetCountFor(pcAchievements.ACH_MURDERBOT))
                {
                    rwPersistanceManager.Achievements.Unlock(pcAchievements.ACH_MURDERBOT);
                }
            }
        }
    }
}
