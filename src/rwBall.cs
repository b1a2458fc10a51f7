/*
 * Runs a physics ball in the game. Its size, colour, score value, mass, appearance and awareness
 * distance are blackboard entries whose callbacks apply each change to the transform, renderer,
 * rigidbody, fields or sub-objects; these are registered in GetReferences and removed in
 * PreDestroy. Unity collision and trigger messages are forwarded to rule templates fetched from
 * rwGlobal.RuleMaster for each kind of object hit, such as players, pickups and surfaces. Player
 * touches are recorded in order for last-touch and assist queries. Per-frame timers track time
 * since touch, size change and rest, showing a location indicator once the ball sits still too
 * long.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class rwBallType {
    public string name;
    public Collider collider;
    public GameObject subObject;

    public rwBallType() {
        name = string.Empty;
        collider = null;
        subObject = null;
    }
}

/// <summary>
/// Snapshot of one player touch; the constructor reads the player's id, team and grounded state,
/// and contactLocation starts at zero.
/// </summary>
public struct rwBallContactInfo {
    public int playerId;
    public int teamId;


    public Vector3 contactLocation;
    public bool wasPlayerTouchingGround;

    public rwBallContactInfo(rwPlayer activePlayer) {
        playerId = activePlayer.GetPersistantPlayer().PlayerID;
        teamId = activePlayer.GetPersistantPlayer().CurrentTeamID;
        wasPlayerTouchingGround = activePlayer.IsTouchingGround();
        contactLocation = Vector3.zero;
    }
}

public class rwBall : rwCharacter {




    /// <summary>
    /// Holder last reported through OnBallHeld; OnBallReleased leaves it unchanged, so it keeps the
    /// previous holder.
    /// </summary>
    private rwPlayerPersistance lastHeld;
    protected Rigidbody ballRigidbody;
    /// <summary>
    /// Every touch in order, duplicates included; the last entry is the most recent toucher and the
    /// one before it serves as the assisting player.
    /// </summary>
    public List<rwPlayerPersistance> playerTouchList = new List<rwPlayerPersistance>();
    /// <summary>
    /// Contact snapshots kept in a ring buffer created with capacity 20.
    /// </summary>
    public pcRingBuffer<rwBallContactInfo> contactHistory = new pcRingBuffer<rwBallContactInfo>(20);

    public List<rwScoreZone> scoreZoneTouchList = new List<rwScoreZone>();
    /// <summary>
    /// Taken from the score keeper in GetReferences when a game mode with a score keeper exists;
    /// otherwise it keeps its default of 0.
    /// </summary>
    private int ballID;




    public float ballAwarenessDistance = 10.0f;
    /// <summary>
    /// Mirrored from the "ball_score_value" board entry through ScoreValueChanged.
    /// </summary>
    public int scoreValue = 1;


    /// <summary>
    /// Appearances the ball can switch between; when no default appearance name is set, the first
    /// entry's name is used.
    /// </summary>
    public List<rwBallType> ballTypesContained = new List<rwBallType>();
    public string ballAppearance = "ball_normal";
    public rwLineHeight lineHeight;
    public TrailRenderer ballTrail;
    public MeshRenderer ballRenderer;

    [Tooltip("The most amount of time we'll wait when the ball is 'at rest' before using UI to point at it")]
    public float maxAllowedRest = 3.0f; //Threshold for showing the pointer UI
    [Tooltip( "Velocity Magnitude under which we're considered 'at rest'" )]
    public float restVelocityCeiling = 0.1f;

    public GameObject ballCollisionVFXPrefab;

    /// <summary>
    /// Last size applied by ChangeSize; ObjectHeight reports its y.
    /// </summary>
    protected Vector3 scaleCurrent;
    protected float sinceLastTouch = 0.0f;
    protected float sinceLastSizeChange = 0.0f;
    protected float sinceLastGroundTouch = 0.0f;


    protected float currentRest = 0.0f;



    /// <summary>
    /// Board callback for "ball_size"; the boxed value must be a Vector3, and the spawn effect
    /// plays whenever one is set.
    /// </summary>
    protected void SizeChanged(System.Object size) {
        ChangeSize(( Vector3 )size, true);
    }

    protected void MassChanged(System.Object mass) {
        PhysicsController.SetMass((float)mass);
    }

    /// <summary>
    /// Board callback for "ball_appearance". The first loop turns on the collider and sub-object of
    /// each entry with that name; the second turns off the rest, except where they share the chosen
    /// collider or object. Example: if "a" and "b" share one collider, selecting "b" keeps it
    /// enabled and only hides "a"'s own sub-object. An unknown name changes nothing and leaves
    /// ballAppearance as it was.
    /// </summary>
    protected void AppearanceChanged(System.Object appearanceName) {
        string name = (string)appearanceName;
        bool found = false;
        rwBallType foundType = null;
        for (int ii = 0; ii < ballTypesContained.Count; ii++) {
            if (ballTypesContained[ii].name == name ) {
                found = true;
                foundType = ballTypesContained[ii];
                ballTypesContained[ii].collider.enabled = true;
                ballTypesContained[ii].subObject.SetActive(true);
            }
        }

        if (found) {
            for (int ii = 0; ii < ballTypesContained.Count; ii++) {
                if (ballTypesContained[ii].name != name ) {
                    if (foundType.collider != ballTypesContained[ii].collider ) {
                        ballTypesContained[ii].collider.enabled = false;
                    }
                    if (foundType.subObject != ballTypesContained[ii].subObject) {
                        ballTypesContained[ii].subObject.SetActive(false);
                    }
                }
            }

            ballAppearance = name;

            if (spawnEffect) {
                SpawnEffectOnObject(spawnEffect, true);
            }
        }
    }


    /// <summary>
    /// Board callback for "ball_color"; visits at most the first two materials of ballRenderer.
    /// </summary>
    protected void BallColorChanged(System.Object color) {
        for (int ii = 0; ii < 2 && ii < ballRenderer.materials.Length; ii++) {
            var mat = ballRenderer.materials[ii];
            mat.color = ( Color )color;
            ballRenderer.materials[ii] = mat;
        }
    }





    /// <summary>
    /// Called each frame while the ball is slow; once rest exceeds maxAllowedRest the location
    /// indicator is shown. Example: with maxAllowedRest 3 at 60 frames per second, it appears after
    /// about 181 still frames.
    /// </summary>
    protected void AddFrameRestTime() {
        currentRest += DeltaTime;
        if (currentRest > maxAllowedRest && hasLocIndicator && !ballLocationIndicator.IsVisible) {
            ballLocationIndicator.SetIndicatorVisibility(true);
        }
    }

    /// <summary>
    /// Hides the indicator only while it is on screen, so an indicator pointing at an off-screen
    /// ball stays up even when the ball moves.
    /// </summary>
    protected void ResetRestTime() {
        currentRest = 0.0f;
        if (hasLocIndicator && ballLocationIndicator.IsVisible && !ballLocationIndicator.IsOffscreen) {
            ballLocationIndicator.SetIndicatorVisibility(false);
        }
    }

    public float SinceLastTouch { get { return sinceLastTouch; } }
    public float SinceLastSizeChange { get { return sinceLastSizeChange; } }

    /// <summary>
    /// Without a renderer it logs a warning and reports a height of 0.
    /// </summary>
    public override float ObjectHeight() {
        if (ballRenderer) {
            return scaleCurrent.y;
        }
        else {
            Debug.LogWarningFormat("Ball {0} has no renderer", name);
            return 0;
        }
    }

    // all the references and such for general things we do on starting go into this method
    protected override bool GetReferences(bool bForce = false) {
        // Everything below runs only when base.GetReferences succeeds, and the return value
        // mirrors that. The "Center" attach point is added before GetAllAttachPoints so the new
        // point is collected.
        bool retVal = false;
        if (base.GetReferences(bForce)) {
            translator = gameObject.AddComponent<rwWorldToCanvasTranslator>();
            retVal = true;

            var attachPoint = gameObject.AddComponent<rwAttachPoint>();
            if (attachPoint) {
                attachPoint.attachPointName = "Center";
                GetAllAttachPoints();
            }

            // add self to containedTypes
            AddContainedObject<rwBall>(this);

            if (ballAppearance == string.Empty) {
                Debug.LogWarning("Ball falling back to first appearance - had no default specified appearance");
                ballAppearance = ballTypesContained[0].name;
            }

            ballRigidbody = GetComponent<Rigidbody>();

            //Scale
            board.InitValue<Vector3>( "ball_size", transform.localScale, SizeChanged);


            // Like "ball_size", each key starts from the current renderer colour, score value,
            // rigidbody mass, appearance or awareness distance and is paired with the callback
            // that applies later changes; PreDestroy removes the same six keys.
            board.InitValue<Color>("ball_color", ballRenderer.material.color, BallColorChanged);
            board.InitValue<int>("ball_score_value", scoreValue, ScoreValueChanged);

            board.InitValue<float>("ball_mass", ballRigidbody.mass, MassChanged);

            board.InitValue<string>("ball_appearance", ballAppearance, AppearanceChanged);
            board.InitValue<float>("ball_awareness_distance", ballAwarenessDistance, AwarenessChanged);

            if (rwGameMode.Instance && rwGameMode.Instance.ScoreKeeper) {
                ballID = rwGameMode.Instance.ScoreKeeper.GetFreeBallID();
            }


            // Falls back to the reticle's height indicator only when none was assigned.
            if (!lineHeight && characterReticle) {
                lineHeight = characterReticle.heightIndicator;
            }
        }

        return retVal;
    }

    /// <summary>
    /// References are gathered before the behaviour component is added, and both happen before
    /// base.OnStart.
    /// </summary>
    protected override void OnStart() {
        GetReferences(false);

        SetupBehaviorComponent();

        base.OnStart();


    }

    /// <summary>
    /// Adds a rwBallBehaviorBase aimed at this ball; subclasses can override it to attach a
    /// different behaviour.
    /// </summary>
    protected virtual void SetupBehaviorComponent() {
        rwBallBehaviorBase behavior = this.gameObject.AddComponent<rwBallBehaviorBase>();
        behavior.AssignTarget(this);
    }


    public int BallID {
        get {
            return ballID;
        }
    }

    /// <summary>
    /// Tells the score keeper and game mode that the ball is leaving, then unregisters each board
    /// callback so later board changes no longer reach this object.
    /// </summary>
    protected override void PreDestroy() {
        rwGameMode.Instance.ScoreKeeper.DecBallCount(this);
        rwGameMode.Instance.BallDestroyedCallback(this);
        if (board) {
            board.RemCallback<Vector3>("ball_size", transform.localScale, SizeChanged);
            board.RemCallback<Color>("ball_color", ballRenderer.material.color, BallColorChanged);
            board.RemCallback<int>("ball_score_value", scoreValue, ScoreValueChanged);
            board.RemCallback<float>("ball_mass", ballRigidbody.mass, MassChanged);
            board.RemCallback<string>("ball_appearance", ballAppearance, AppearanceChanged);
            board.RemCallback<float>("ball_awareness_distance", ballAwarenessDistance, AwarenessChanged);
        }

        base.PreDestroy();
    }

    /// <summary>
    /// Keeps the indicator as rwBallLoc; hasLocIndicator caches whether one exists, and a null
    /// indicator leaves it false so the rest-time methods skip the indicator.
    /// </summary>
    public override void SetUIPositionIndicator( rwPositionUILoc posIndicator ) {
        base.SetUIPositionIndicator(posIndicator);
        ballLocationIndicator = ( rwBallLoc )posIndicator;
        hasLocIndicator = ballLocationIndicator != null;
    }



    public void ScoreValueChanged(System.Object value) {
        scoreValue = (int)value;
    }

    public void AwarenessChanged(System.Object value) {
        ballAwarenessDistance = ( float )value;
    }

    // Update is called once per frame
    private void Update() {
        DoUpdate();
    }

    /// <summary>
    /// A ball more than 500 units from the world origin is sent back to its spawn point. The timers
    /// then advance by DeltaTime, and the rest timer grows or resets depending on whether speed is
    /// below restVelocityCeiling.
    /// </summary>
    protected void DoUpdate() {
        if (transform.position.magnitude > 500) {
            ResetToSpawnLocation();
        }

        sinceLastGroundTouch += DeltaTime;
        sinceLastTouch += DeltaTime;
        sinceLastSizeChange += DeltaTime;

        if (PhysicsController.Velocity.magnitude < restVelocityCeiling) {
            AddFrameRestTime();
        }
        else {
            ResetRestTime();
        }
    }

    /// <summary>
    /// Subclass hook run on surface impact before the surface rule; empty here.
    /// </summary>
    protected virtual void BallSurfaceImpact() {
    }

    protected virtual void BallSurfaceStay() {

    }

    /// <summary>
    /// Objects without rwBase are ignored. Otherwise the collision goes to each rule template
    /// matching a type the other object contains, in the order player, pickup, base, surface, so
    /// one object can reach several rules. A missing template is skipped, while sounds and effects
    /// still play.
    /// </summary>
    protected virtual void OnCollision(Collision other) {
        rwBase otherBase = other.gameObject.GetComponent<rwBase>();

        if (otherBase == null) {
            return;
        }

        // pickups generate loud collision noises
        if (otherBase.HasContainedType<rwPlayer>() ) {
            PlayImpactSound();
            SpawnHitVFX(transform.position, transform.rotation);

            rwRuleTemplate<rwBall, rwPlayer> playerRule = rwGlobal.RuleMaster.GetRuleTemplate<rwBall, rwPlayer>();
            if (playerRule != null) {
                playerRule.InteractCollisionEnter( this, otherBase.GetContainedObject<rwPlayer>(), other );
            }

            OnCollidedReticleVFX();
        }

        // Pickup hits always play the impact sound but spawn the hit effect only when the pickup
        // is held.
        if ( otherBase.HasContainedType<rwPickup>() ) {
            PlayImpactSound();
            rwRuleTemplate<rwBall, rwPickup> pickupRule = rwGlobal.RuleMaster.GetRuleTemplate<rwBall, rwPickup>();
            if(otherBase.GetContainedObject<rwPickup>().IsHeld ) {
                SpawnHitVFX( transform.position, transform.rotation );
            }
            if (pickupRule != null) {
                pickupRule.InteractCollisionEnter(this, otherBase.GetContainedObject<rwPickup>(), other);
            }
        }

        if ( otherBase.HasContainedType<rwBase>() ) {
            rwRuleTemplate<rwBall, rwBase> rule = rwGlobal.RuleMaster.GetRuleTemplate<rwBall, rwBase>();
            if (rule != null ) {
                rule.InteractCollisionEnter(this, otherBase.GetContainedObject<rwBase>(), other);
            }
        }

        if ( otherBase.HasContainedType<rwSurface>() ) {
            BallSurfaceImpact();
            rwRuleTemplate<rwBall, rwSurface> groundRule = rwGlobal.RuleMaster.GetRuleTemplate<rwBall, rwSurface>();
            if (groundRule != null) {
                groundRule.InteractCollisionEnter(this, otherBase.GetContainedObject<rwSurface>(), other);
            }
        }
    }

    /// <summary>
    /// Same dispatch as OnCollision for trigger entry, covering players, pickups and base objects
    /// but not surfaces, and with no sounds or effects.
    /// </summary>
    protected virtual void OnTrigger( Collider other ) {
        rwBase otherBase = other.gameObject.GetComponent<rwBase>();

        if (otherBase == null) {
            return ;
        }

        if ( otherBase.HasContainedType<rwPlayer>() ) {
            rwRuleTemplate<rwBall, rwPlayer> playerRule = rwGlobal.RuleMaster.GetRuleTemplate<rwBall, rwPlayer>();
            if ( playerRule != null ) {
                playerRule.InteractTriggerEnter(this, otherBase.GetContainedObject<rwPlayer>(), other);
            }
        }

        if ( otherBase.HasContainedType<rwPickup>() ) {
            rwRuleTemplate<rwBall, rwPickup> pickupRule = rwGlobal.RuleMaster.GetRuleTemplate<rwBall, rwPickup>();
            if ( pickupRule != null ) {
                pickupRule.InteractTriggerEnter( this, otherBase.GetContainedObject<rwPickup>(), other );
            }
        }

        if ( otherBase.HasContainedType<rwBase>() ) {
            rwRuleTemplate<rwBall, rwBase> rule = rwGlobal.RuleMaster.GetRuleTemplate<rwBall, rwBase>();
            if ( rule != null ) {
                rule.InteractTriggerEnter( this, otherBase.GetContainedObject<rwBase>(), other );
            }
        }
    }

    /// <summary>
    /// Unity calls this for each physics step of ongoing contact; only surface and pickup contacts
    /// are forwarded, and surface contact calls BallSurfaceStay before its rule.
    /// </summary>
    private void OnCollisionStay( Collision other ) {
        rwBase otherBase = other.gameObject.GetComponent<rwBase>();

        if ( otherBase == null ) {
            return;
        }

        if ( otherBase.HasContainedType<rwSurface>() ) {
            BallSurfaceStay();
            rwRuleTemplate<rwBall, rwSurface> rule = rwGlobal.RuleMaster.GetRuleTemplate<rwBall, rwSurface>();
            if ( rule != null ) {
                rule.InteractCollisionStay( this, otherBase.GetContainedObject<rwSurface>(), other );
            }
        }

        if (otherBase.HasContainedType<rwPickup>() ) {
            rwRuleTemplate<rwBall, rwPickup> pickupRule = rwGlobal.RuleMaster.GetRuleTemplate<rwBall, rwPickup>();
            if (pickupRule != null ) {
                pickupRule.InteractCollisionStay( this, otherBase.GetContainedObject<rwPickup>(), other );
            }
        }
    }
    
    /// <summary>
    /// Takes the effect from the VFX pool and parents it to the ball so it moves with it.
    /// </summary>
    private void SpawnHitVFX(Vector3 location, Quaternion rot) {
        GameObject vfxObj = rwStaticLoading.InstantiateInPool( rwPoolType.VFX, ballCollisionVFXPrefab, location, rot);
        vfxObj.transform.SetParent( transform );        
    }

    private void PlayImpactSound() {
        rwAudioMaster.PlayClip( rwCueName.COLLIDE_BALL_GENERIC, this );
    }

    private void OnCollisionEnter( Collision other ) {
        OnCollision( other );
    }

    private void OnTriggerEnter( Collider other ) {
        OnTrigger( other );
    }

    /// <summary>
    /// scaleFactor, the ratio of new to old scale magnitude, has to be read before localScale is
    /// replaced; the trail widths are multiplied by it. Example: going from (1,1,1) to (2,2,2) the
    /// magnitudes are about 1.73 and 3.46, so both widths double.
    /// </summary>
    public void ChangeSize(Vector3 scale, bool useSpawnEffect) {
        if (spawnEffect && useSpawnEffect ) {
            SpawnEffectOnObject( spawnEffect, true );
        }

        float scaleFactor = scale.magnitude / transform.localScale.magnitude;
        if (ballTrail != null) {
            ballTrail.startWidth *= scaleFactor;
            ballTrail.endWidth *= scaleFactor;
        }
        scaleCurrent = scale;
        transform.localScale = scale;



        sinceLastSizeChange = 0.0f;
    }

    /// <summary>
    /// Records the touch in playerTouchList and contactHistory and resets sinceLastTouch. The
    /// reticle takes the toucher's team colour on the first touch, or when the previous toucher's
    /// current team differs. Example: touches by team 1 then team 1 keep the colour; a third by
    /// team 2 recolours it.
    /// </summary>
    public virtual void AddPlayerTouched(rwPlayer playa) {
        playerTouchList.Add( playa.GetPersistantPlayer() );
        contactHistory.Add(new rwBallContactInfo(playa));
        sinceLastTouch = 0.0f;
        if ((playerTouchList.Count > 1 && playerTouchList[playerTouchList.Count -2].CurrentTeamID != playa.TeamId) || playerTouchList.Count == 1) {
            if (characterReticle) {
                characterReticle.SetColor( playa.team.GetTeamColor(0) );
            }
        }
    }

    public void AddScoreZoneTouched(rwScoreZone zone ) {
        scoreZoneTouchList.Add(zone);
    }

    /// <summary>
    /// Most recently touched score zone, or null before any.
    /// </summary>
    public rwScoreZone LastScoreZone { get {
            if (scoreZoneTouchList.Count > 0) {
                return scoreZoneTouchList[scoreZoneTouchList.Count - 1];
            }
            return null;
        }
    }

    public Vector3 GetBallFocalPoint() {
        if ( characterReticle ) {
            return characterReticle.transform.position;
        }
        return transform.position;
    }

    public int GetNumPlayersTouched {
        get {
            return playerTouchList.Count;
        }
    }

    /// <summary>
    /// Requires at least one touch; GetLastTouchedPlayer returns null instead.
    /// </summary>
    public rwPlayerPersistance GetLastTouched {
        get {
            return playerTouchList[playerTouchList.Count - 1];
        }
    }

    /// <summary>
    /// Requires at least two touches; GetLastAssistingPlayer returns null instead.
    /// </summary>
    public rwPlayerPersistance GetLastTouchedBeforeCurrent {
        get {
            return playerTouchList[playerTouchList.Count - 2];
        }
    }

    public rwPlayerPersistance GetLastHeld {
        get {
            return lastHeld;
        }
    }


    public rwPlayerPersistance GetLastTouchedPlayer() {
        rwPlayerPersistance lastTouched = null;

        if (playerTouchList.Count > 0) {
            lastTouched = playerTouchList[playerTouchList.Count - 1];
        }

        return lastTouched;
    }

    public rwPlayerPersistance GetLastAssistingPlayer() {
        rwPlayerPersistance assistingPlayer = null;

        if (playerTouchList.Count >= 2) {
            assistingPlayer = playerTouchList[playerTouchList.Count - 2];
        }

        return assistingPlayer;
    }

    /// <summary>
    /// True unless some other player in the touch list who has a current player stands strictly
    /// closer to the ball than p. Entries with p's own id are skipped, and an empty list gives
    /// true.
    /// </summary>
    public bool IsPlayerCloserThanTouchList( rwPlayer p ) {
        bool retVal = true;

        for (int ii = 0; ii < playerTouchList.Count; ii++) {
            if (playerTouchList[ii].HasCurrentPlayer && playerTouchList[ii].PlayerID != p.playerId) {
                if ( Vector3.Distance( transform.position, playerTouchList[ii].CurrentPlayer.transform.position ) < Vector3.Distance( transform.position, p.transform.position ) ) {
                    retVal = false;
                    break;
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// False here; subclasses may override it.
    /// </summary>
    public virtual bool ScoreOnGoalsTeam { get { return false; } }


    /// <summary>
    /// Remembers the holder for GetLastHeld; releasing does not clear it.
    /// </summary>
    public virtual void OnBallHeld(rwPlayerPersistance pers) {
        lastHeld = pers;
    }

    public virtual void OnBallReleased() {
    }

    /// <summary>
    /// Clears the trail first so no streak is drawn from the old position to the new one.
    /// </summary>
    public override void Teleport( Vector3 newPosition ) {
        if (ballTrail != null) {
            ballTrail.Clear();
        }
        base.Teleport( newPosition );
    }

    public rwWorldToCanvasTranslator UITranslator {
        get {
            return translator;
        }
    }

    protected rwWorldToCanvasTranslator translator;

    protected rwBallLoc ballLocationIndicator;
    protected bool hasLocIndicator = false;
}
