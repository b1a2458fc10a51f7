/*
 * Drives one player character: input or AI code calls Move and Aim to build up a pending move
 * vector and place the hand point, and FixedUpdate turns that vector into rigidbody forces held
 * under a per-step top speed, then clears it. Each physics step a downward ray checks for ground,
 * and surfaces set the traction and friction used that step. Tuning values are registered on the
 * board in InitValues, and the *Changed callbacks rewrite them scaled by the avatar's model type.
 * Held items follow the hand, collisions go to rule templates chosen by the other object's type,
 * and death scatters the avatar's meshes before the object destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;

[RequireComponent(typeof(rwPlayerBinding))]
public class rwPlayer : rwCharacter
{
	/// <summary>
	/// Per-second speed loss applied against the velocity while grounded, set from the current
	/// surface.
	/// </summary>
	private float playerVelocityReductionAmt;
	public float dashMultiplier = 1.2f;
	/// <summary>
	/// Extra length added past the collider's half-height so the ground ray still hits when the
	/// player hovers slightly above the field.
	/// </summary>
	private float touchingGroundMagicExtensionValue = 0.1f;
	
	/// <summary>
	/// Product of the game-mode, held-item and attachment speed factors, rebuilt by
	/// RecalculateMods; scales MaxSpeed.
	/// </summary>
	private float speedMod = 1f;
	private float turnMod = 1f;
	
	private bool bCanMove = true;

	/// <summary>
	/// When false, FixedUpdate skips the grounded friction and horizontal-stop step but still
	/// applies movement.
	/// </summary>
	private bool shouldDoGroundCheck = true;

	public float playerTurnRateRadians = 2f * Mathf.PI;

	/// <summary>
	/// Multiplies every movement force in FixedUpdate; Update keeps it at or above 0.1 and airborne
	/// steps reset it to 1.
	/// </summary>
	private float playerTractionModifier = 1f;
	private Vector3 playerCurrentSurfaceNormal = Vector3.up;

	public GameObject modelStandInPrefab;
	public GameObject onDeathParticleEffectPrefab;
	public ParticleSystem onStunParticleSystem;
	public ParticleSystem onLandParticleSystem;
	public Transform modIndicatorTransform;

	protected rwPlayerPersistance persistantPlayerObj;
	protected rwModelType modelType;
	protected CapsuleCollider playerCollider;

	protected bool hasUIController;

	protected rwBase lastToDamage;
	protected rwEmoteUI emoteUi;

	public rwTeam team;
	public GameObject avatar;
	private Animator avatarAnimator;
	public rwWorldToCanvasTranslator playerIndicator;

	private Transform heldItemTransform;
	private rwPickup heldItem;
	private Vector3 heldItemOffset;
	public Transform pickupLoc;
	private Rigidbody heldItemRigidbody;
	public string playerTag;
	public GameObject playerTagPrefab;
	private Rigidbody playerRigidbody;
	/// <summary>
	/// Set once in GetReferences to three quarters of the distance from the player to the hand;
	/// used when no rwPickup is held.
	/// </summary>
	private float pickupLocDist;
	private rwStunManager stunManager;
	/// <summary>
	/// Smallest stick magnitude Move accepts under turn limiting; kept between deadzoneMag and 1 by
	/// SetMinMoveMag.
	/// </summary>
	private float currentMinMoveMag;
	public int playerId;
	public Material baseMaterial;
	public float moveModifier;

	public float deadBodyPartsAvg;
	public float deadBodyPartsPlusMinus;
	/// <summary>
	/// Result of the last CheckIsTouchingGround, also set true by SetPlayerSurfaceData;
	/// IsTouchingGround reads it without casting again.
	/// </summary>
	private bool isTouchingGroundCached;

	public float pickupLocHeight = 1f;
	private float kickForce = 4.75f;
	public float airMoveModifier = 1f;
	public float playerVerticalKickComponent = 30f;
	public float ballVerticalKickComponent = 1.5f;
	[Tooltip("Value to add to the ball's vertical kick force component when dashing")]
	public float dashBallVerticalKickModComponent = 1.5f;
	[Tooltip("Value to add to the player vertical kick force component when dashing")]
	public float dashPlayerVerticalKickModComponent = 1.4f;
	[Tooltip("Any stick input below this magnitude will be ignored")]
	public float deadzoneMag = 0.1f;
	[Tooltip("Any stick input below this magnitude (but above the deadzone) will become this magnitude")]
	public float minMoveMag = 0.1f;
	public Vector3 aimDir = Vector3.forward;

	public void SetPlayerTractionModifier(float mod) { playerTractionModifier = mod; }
	/// <summary>
	/// Caps speed for the next FixedUpdate only, since the end of that step resets
	/// tmpMaxPlayerSpeed to MaxSpeed.
	/// </summary>
	public void SetPlayerTempMaxSpeed(float tmp) { tmpMaxPlayerSpeed = tmp; }
	public void SetPlayerVelocityReductionAmt(float reduct) { playerVelocityReductionAmt = reduct; }
	/// <summary>
	/// Stored normalized, so a zero vector stays zero.
	/// </summary>
	public void SetPlayerSurfaceNormal(Vector3 mod) { playerCurrentSurfaceNormal = mod.normalized; }

	public Vector3 GetPlayerSurfaceNormal() { return playerCurrentSurfaceNormal; }

	public float TempMaxPlayerSpeed{ get { return tmpMaxPlayerSpeed; } }
	public float maxPlayerSpeed;
	protected float tmpMaxPlayerSpeed;

	/// <summary>
	/// Copy of moveResolve taken in Update before FixedUpdate clears it, so getters can tell if the
	/// player was steering this frame.
	/// </summary>
	private Vector3 lastMoveResolve = Vector3.zero;
	/// <summary>
	/// Sum of Move calls since the last FixedUpdate, length at most 1; FixedUpdate scales it into a
	/// force and then zeroes it.
	/// </summary>
	private Vector3 moveResolve = Vector3.zero;

	private bool isAiControlled = false;

	public rwPlayerAction throwItemAction;
	public rwPlayerAction useItemAction;
	public rwPlayerAction stopUsingItemAction;

	/// <summary>
	/// Records the event on the persistent player; jumps also trigger their controller vibration.
	/// </summary>
	public void IncrementEvent(rwEventType type) 
	{
		persistantPlayerObj.IncrementEvent(type);
		if (type == rwEventType.JUMP)
			{ PerformEventReaction(PlayerEventReactionType.JUMP); }
	}
	/// <summary>
	/// Counted variant; it does not trigger any event reaction.
	/// </summary>
	public void IncrementEvent(rwEventType type, int amount) {
		persistantPlayerObj.IncrementEvent(type, amount);
	}

	public bool IsAIControlled { get { return isAiControlled; } }
	public float TurnRate { get { return playerTurnRateRadians * turnMod; } }
	public float MaxSpeed { get { return maxPlayerSpeed * speedMod; } }
	/// <summary>
	/// AI players always turn at a limited rate; humans only while holding an item that asks for
	/// it.
	/// </summary>
	public bool ShouldDoTurnLimiting { get { return (HasItem() && heldItem.CauseTurnLimiting) || isAiControlled; } }
	/// <summary>
	/// SmoothStep with t 0.5 gives the midpoint of MaxSpeed and current speed, so force scales with
	/// (MaxSpeed + speed) / 2 / MaxSpeed; at MaxSpeed 10 and speed 6 that is 0.8, giving 4.75 * 0.8
	/// = 3.8.
	/// </summary>
	public float GetKickForce { get { return kickForce * Mathf.SmoothStep(MaxSpeed, physicsController.actingRigidbody.velocity.magnitude, 0.5f) / MaxSpeed; } }
	public float GetImpactForce { get { return playerRigidbody.velocity.magnitude * playerRigidbody.mass; } }
	/// <summary>
	/// Vertical part of the kick, raised by the dash bonus when moving above the base max or
	/// dashing.
	/// </summary>
	public float GetVerticalKickImpactVPlayer { get { 
			if (IsMovingFasterThanMax())
				{ return playerVerticalKickComponent + dashPlayerVerticalKickModComponent; }
			return playerVerticalKickComponent;
			} }
	public float GetVerticalKickImpactVBall { get { 
			if (IsMovingFasterThanMax())
				{ return ballVerticalKickComponent + dashBallVerticalKickModComponent; }
			return ballVerticalKickComponent;
			} }
	public float GetSteppedImpactForce { get {
																		// mag is speed as a fraction of MaxSpeed; a slow
																		// player who is still steering this frame is treated
																		// as moving at full speed.
																		float mag = (playerRigidbody.velocity.magnitude / MaxSpeed);
																		if (mag < 0.2f && lastMoveResolve.magnitude > 0.0f)
																			{ mag = 1.0f; }
																		// Give the ball a kick if we're moving slowly!
																		float modifier = MaxSpeed;
																		// Steps: below 0.3 gives zero, below 0.8 half of
																		// MaxSpeed, above 1.3 a quarter more, else MaxSpeed;
																		// with MaxSpeed 10 and mass 2, mag 0.5 gives 10, mag
																		// 1.0 gives 20 and mag 1.5 gives 25.
																		if (mag < 0.3f)
																			{ modifier = 0.0f; }
																		if (mag < 0.8)
																			{ modifier *= 0.5f; }
																		else if (mag > 1.3f)
																			{ modifier *= 1.25f; }
																		return modifier * playerRigidbody.mass;
															} }
	/// <summary>
	/// Direction of travel, or the avatar's facing when the rigidbody is at rest.
	/// </summary>
	public Vector3 GetMovementNormal { get {
			if (playerRigidbody.velocity.magnitude > 0)
				{ return playerRigidbody.velocity.normalized; }
			return avatar.transform.forward; } }

	/// <summary>
	/// Velocity of the rigidbody at its own position.
	/// </summary>
	public Vector3 PlayerVelocity { get { return playerRigidbody.GetRelativePointVelocity(Vector3.zero); } }
	public float SpeedPercentage { get { return PlayerVelocity.magnitude / MaxSpeed; } }
	public Vector3 LastMoveDir { get { return lastMoveResolve.normalized; } }
	public Vector3 PlayerForward { get { return avatar.transform.forward; } }
	public Quaternion PlayerRotation { get { return avatar.transform.localRotation; } }
	
	/// <summary>
	/// Sets the crash animation flag, counts the stun, starts the stun timer on the stun manager
	/// and vibrates for the whole stun.
	/// </summary>
	public void StunPlayer(float stunTime, bool crashAnim = true)
	{
		avatarAnimator.SetBool("CRASH", crashAnim);
		IncrementEvent(rwEventType.STUNNED);
		if (onStunParticleSystem)
			{ onStunParticleSystem.Play(true); }
		stunManager.StartStun(stunTime, true);
		SetVibration(0.5f, stunTime);
	}

	/// <summary>
	/// Only stops the stun particle emission; stun timing stays with the stun manager.
	/// </summary>
	public void UnstunPlayer() 
	{
		if (onStunParticleSystem)
			{ onStunParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting); }
	}

	public bool IsStunned() { return stunManager.IsStunned(); }
	
	/// <summary>
	/// Clamped so the minimum never falls below the deadzone or above full input; 0.05 with
	/// deadzone 0.1 becomes 0.1.
	/// </summary>
	public void SetMinMoveMag(float value) { currentMinMoveMag = Mathf.Clamp(value, deadzoneMag, 1.0f); }
	/// <summary>
	/// Restores the inspector minimum without clamping.
	/// </summary>
	public void ResetMinMoveMag() { currentMinMoveMag = minMoveMag; Debug.LogFormat("Current min move {0}", currentMinMoveMag); }

	public int TeamId { get { return team.TeamId; } }

	private rwPlayerBinding binding;
	/// <summary>
	/// Caches the binding and marks the player AI-controlled when an rwPlayerAI component sits on
	/// the same object.
	/// </summary>
	private void OnEnable()
	{
		binding = GetComponent<rwPlayerBinding>();
		if (GetComponent<rwPlayerAI>() != null)
			{ isAiControlled = true; }
	}

	public Rigidbody PlayerRigidbody { get { return playerRigidbody; } }

	/// <summary>
	/// Board callback: the new base value plus the model type's fractional bonus, so 10 with
	/// deltaSpeed 0.2 gives 12; the other *Changed callbacks follow the same rule.
	/// </summary>
	void MoveSpeedChanged(object value)
	{
		moveModifier = (float)value;
		moveModifier += moveModifier * modelType.deltaSpeed;
	}

	void MaxSpeedChanged(object value)
	{
		maxPlayerSpeed = (float)value;
		maxPlayerSpeed += maxPlayerSpeed * modelType.deltaMaxSpeed;
	}
	
	void AirMoveSpeedChanged(object value)
	{
		airMoveModifier = (float)value;
		airMoveModifier += airMoveModifier * modelType.deltaMoveSpeed;
	}

	void MassChanged(object value)
	{
		playerRigidbody.mass = (float)value;
		playerRigidbody.mass += playerRigidbody.mass * modelType.deltaMass;
	}

	/// <summary>
	/// Plays a grow or shrink cue by comparing scale magnitudes before applying the new scale, then
	/// puts the held item back into the hand or rescales it.
	/// </summary>
	void ScaleChanged(object value)
	{
		Vector3 newScale = (Vector3)value;
		if (spawnEffect)
			{ SpawnEffectOnObject(spawnEffect, true); }

		Transform heldItem = GetItem();
		if (heldItem != null)
		{
			if (this.heldItem != null)
				{ heldItem = null; }
			if (heldItem != null)
				{ Drop(Vector3.zero); }
		}
		if (newScale.magnitude > transform.localScale.magnitude)
		{ 
			PlayClip(rwCueName.SIZE_GROW);
		}
		else if (newScale.magnitude < transform.localScale.magnitude)
		{ 
			PlayClip(rwCueName.SIZE_SHRINK);
		}

		transform.localScale = newScale;

		if (heldItem != null)
		{
			Pickup(heldItem.gameObject);
		}
		else if (this.heldItem)
		{
			this.heldItem.Rescale(this);
		}
	}

	void KickForceChanged(object value)
	{
		kickForce = (float)value;
		kickForce += kickForce * modelType.deltaKickForce;
	}
	void VPlayerVerticalKickForceChanged(object value)
	{
		playerVerticalKickComponent = (float)value;
		playerVerticalKickComponent += playerVerticalKickComponent * modelType.deltaPlayerVerticalKick;
	}
	void VBallVerticalKickForceChanged(object value)
	{
		ballVerticalKickComponent = (float)value;
		ballVerticalKickComponent += ballVerticalKickComponent * modelType.deltaBallVerticalKick;
	}

	void PlayerHealthChanged(object value)
	{
		characterHealth = (float)value;
		characterHealth += characterHealth * modelType.deltaHealth;
	}

	/// <summary>
	/// Average lifetime of scattered body parts on death; stored without any model type bonus.
	/// </summary>
	void PlayerDeadPartsChanged(object value)
	{
		deadBodyPartsAvg = (float)value;
	}

	/// <summary>
	/// Beyond the base reset, puts the held item and each attachment back into their reset state
	/// and drops any pending move.
	/// </summary>
	public override void ResetToSpawnLocation()
	{
		base.ResetToSpawnLocation();
		if (HasItem())
			{ heldItem.ResetCharacter(); }
		foreach(KeyValuePair<string, rwAttachmentBase> entry in attachements)
		{
			entry.Value.ResetAttachment();
		}
		moveResolve = Vector3.zero;
	}

	/// <summary>
	/// Registers each tunable with the board under a key, with its current value and a callback;
	/// PreDestroy removes the same keys, so a new key needs both.
	/// </summary>
	protected void InitValues()
	{
		// Runs from GetReferences after playerRigidbody and modelType are set, since the mass
		// entry reads the rigidbody and callbacks read the model type.
		board.InitValue("player_move_speed", moveModifier, MoveSpeedChanged);
		board.InitValue("player_dead_parts_timer", deadBodyPartsAvg, PlayerDeadPartsChanged);
		
		board.InitValue("player_health", characterHealth, PlayerHealthChanged, true);

		board.InitValue("player_max_speed", maxPlayerSpeed, MaxSpeedChanged);
		board.InitValue("player_air_move_speed", airMoveModifier, AirMoveSpeedChanged);
		board.InitValue("player_kick_force", kickForce, KickForceChanged);
		board.InitValue("player_size", transform.localScale, ScaleChanged);
		board.InitValue("player_mass", playerRigidbody.mass, MassChanged);
		board.InitValue("player_v_player_kick_vert", playerVerticalKickComponent, VPlayerVerticalKickForceChanged);
		board.InitValue("player_v_ball_kick_vert", ballVerticalKickComponent, VBallVerticalKickForceChanged);
	}

	void Start()
	{
		GetReferences();
	}

	/// <summary>
	/// Unregisters the board callbacks and clears the indicator alert before base teardown.
	/// </summary>
	protected override void PreDestroy()
	{
		if (board)
		{
			board.RemCallback("player_move_speed", moveModifier, MoveSpeedChanged);
			board.RemCallback("player_dead_parts_timer", deadBodyPartsAvg, PlayerDeadPartsChanged);
			board.RemCallback("player_health", characterHealth, PlayerHealthChanged);

			board.RemCallback("player_max_speed", maxPlayerSpeed, MaxSpeedChanged);
			board.RemCallback("player_air_move_speed", airMoveModifier, AirMoveSpeedChanged);
			board.RemCallback("player_size", transform.localScale, ScaleChanged);
			board.RemCallback("player_mass", playerRigidbody.mass, MassChanged);
			board.RemCallback("player_kick_force", kickForce, KickForceChanged);
			board.RemCallback("player_v_player_kick_vert", playerVerticalKickComponent, VPlayerVerticalKickForceChanged);
			board.RemCallback("player_v_ball_kick_vert", ballVerticalKickComponent, VBallVerticalKickForceChanged);
		}
		if (hasUIIndicator)
		{
			playerUIIndicator.SetAlertActive(false);
			playerUIIndicator = null;
			hasUIIndicator = false;
		}
		base.PreDestroy();
	}

	/// <summary>
	/// Order: drop the speech callback, run base cleanup, let the player/game-mode rule react, then
	/// leave the team roster, detach from the persistent player and report the death by player id.
	/// </summary>
	protected override void OnDestroyCleanup()
	{
		if (currentSpeechBubble)
		{
			currentSpeechBubble.speechCompleteCallback -= OnSpeechComplete;
		}
		base.OnDestroyCleanup();
		rwRuleTemplate<rwPlayer, rwGameMode> genericPlayerRule = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwGameMode>();
		if (genericPlayerRule != null)
		{
			genericPlayerRule.Interact(this, rwGameMode.Instance);
		}
		team.RemoveRosterPlayer(this);
		GetPersistantPlayer().SetCurrentPlayer(null);
		rwGameMode.Instance.OnPlayerDied(playerId);
	}
	
	/// <summary>
	/// One-time setup while HasCompletedGetReferences is false; needs SetPersistance first, because
	/// team colors, the card hand and attachments read the team and persistent player.
	/// </summary>
	protected override bool GetReferences(bool bForce = false)
	{
		bool bActionTaken = false;
		if (!HasCompletedGetReferences)
		{
			SetColors(team.GetTeamColors());
			AddContainedObject(this);
			// Add our stun manager!
			stunManager = gameObject.AddComponent<rwStunManager>();
			stunManager.SetUpStunManager(this);
			base.GetReferences(bForce);
			ResetMinMoveMag();
			// Starts the per-step cap at the current MaxSpeed.
			tmpMaxPlayerSpeed = MaxSpeed;

			// Do Player-specific stuff!
			playerRigidbody = GetComponent<Rigidbody>();
			// The physics controller acts on this rigidbody and is wiped by FixedUpdate through
			// WipeAfterNext rather than on its own.
			physicsController.actingRigidbody = playerRigidbody;
			physicsController.autoWipeAfterFixed = false;

			playerCollider = GetComponent<CapsuleCollider>();
			if (binding == null)
				{ binding = GetComponent<rwPlayerBinding>(); }
			SetUpAvatar();
			// pickupLoc is only valid after SetUpAvatar, which finds the hand in the new avatar.
			pickupLocDist = Vector3.Distance(this.transform.position, pickupLoc.position) * 0.75f;

			Aim(transform.forward);

			persistantPlayerObj.CreateCardHand();

			// Hax set our material!
			gameObject.GetComponent<Renderer>().material = new Material(baseMaterial);
			modelType.SetMaterial(team, team.UseColor, team.GetTeamColor(0));
			InitValues();

			// Setup our player indicator!
			if (playerIndicator == null)
				{ playerIndicator = GetComponentInChildren<rwWorldToCanvasTranslator>(); }
			SetPlayerIndicatorValue();

			SpawnPersistantAttachements();

			GetPersistantPlayer().SetCurrentPlayer(this);
			bActionTaken = true;

			if (characterReticle)
			{
				characterReticle.SetColor(team.GetTeamColor(0));
			}
		}
		return bActionTaken;
	}

	/// <summary>
	/// AI players show no number; humans show their 1-based id, so playerId 0 shows "1".
	/// </summary>
	protected void SetPlayerIndicatorValue()
	{
		if (hasUIIndicator)
		{
			if (IsAIControlled)
			{ 
				playerUIIndicator.indicatorText.ChangeText(string.Empty);
				playerUIIndicator.indicatorText.ChangeColor(team.GetTeamColor(0));
			}
			else
			{
				playerUIIndicator.indicatorText.ChangeText(string.Format("{0}", playerId + 1));
				playerUIIndicator.indicatorText.ChangeColor(team.GetTeamColor(0));
			}
		}
	}

	/// <summary>
	/// Recreates each visual attachment stored on the persistent player.
	/// </summary>
	private void SpawnPersistantAttachements()
	{
		List<string> tmpPersistantAttachements = GetPersistantPlayer().GetVisualAttachements();
		for (int i = 0; i < tmpPersistantAttachements.Count; ++i)
		{
			CreateAttachementOnCharacter(tmpPersistantAttachements[i]);
		}
	}

	private void SetUpAvatar()
	{
		// Do our standin asset insantiation
		if (persistantPlayerObj != null)
		{
			avatar = rwStaticLoading.InstantiateInPool(rwPoolType.PLAYERS, persistantPlayerObj.GetInstModel(), transform.position, transform.rotation, null);
		}
		else
		{
			avatar = rwStaticLoading.InstantiateInPool(rwPoolType.PLAYERS, modelStandInPrefab, transform.position, transform.rotation, null);
		}

		// Grab model info
		modelType = avatar.GetComponent<rwModelType>();
		characterAnimator = avatar.GetComponent<Animator>();
		avatar.transform.position += modelType.deltaSpawnOffset;
		avatar.transform.SetParent(this.transform);
		// Takes the first rwItemHand found under this object as the hand point; one must exist.
		pickupLoc = GetComponentInChildren<rwItemHand>().transform;
		GetAllAttachPoints();

		avatar.transform.rotation = spawnOrientation;
		avatarAnimator = avatar.GetComponent<Animator>();
	}

	/// <summary>
	/// Collider center scaled per axis by local scale, offset from the player's position without
	/// rotation.
	/// </summary>
	private Vector3 GetColliderCenterRaycast()
	{
		// Start a bit in and back from the collider
		Vector3 scaledOffset = new Vector3(playerCollider.center.x * this.transform.localScale.x,
																			playerCollider.center.y * this.transform.localScale.y,
																			playerCollider.center.z * this.transform.localScale.z);
		return transform.position + scaledOffset;
	}

	/// <summary>
	/// Casts down from the collider center over half the collider height plus the extension,
	/// against the field layer only.
	/// </summary>
	public bool CheckIsTouchingGround()
	{
		bool wasTouchingGround = isTouchingGroundCached;
		
		// Setup our raycast using bitmask
		RaycastHit touchGroundHit = new RaycastHit();
		int layerIndex = LayerMask.NameToLayer("FieldLayer");
		int layerMask = 1 << layerIndex;
		
		Ray footRay = new Ray(GetColliderCenterRaycast(), -transform.up);
		
		// Cast our raycast, store it, perform cleanup.
		Physics.Raycast(footRay, out touchGroundHit, playerCollider.bounds.extents.y + touchingGroundMagicExtensionValue, layerMask);
		isTouchingGroundCached = false;
		rwSurface surf = null;
		if (touchGroundHit.collider != null)
		{
			surf = touchGroundHit.collider.gameObject.GetComponent<rwSurface>();
			// Any hit counts as ground only if the object has an rwSurface or rwScoreZone; score
			// zones ground the player without changing traction.
			isTouchingGroundCached = (surf != null || touchGroundHit.collider.gameObject.GetComponent<rwScoreZone>() != null);
		}
		if (isTouchingGroundCached && surf)
		{
			SetPlayerSurfaceData(surf);
		}
		// The landing effect plays only on the step that moves from airborne to grounded.
		if (isTouchingGroundCached && !wasTouchingGround && onLandParticleSystem)
		{
			onLandParticleSystem.Play(true);
		}
		return isTouchingGroundCached;
	}

	/// <summary>
	/// Applies the surface's traction and friction and marks the player grounded, even without a
	/// raycast.
	/// </summary>
	public void SetPlayerSurfaceData(rwSurface s)
	{
		SetPlayerTractionModifier(s.playerTraction);
		SetPlayerVelocityReductionAmt(s.velocityReductionPerSecond);
		isTouchingGroundCached = true;
	}

	public void SetPlayerIndicatorVisible(bool tf)
	{
		if (hasUIIndicator)
		{
			playerUIIndicator.SetIndicatorVisibility(tf);
		}
	}

	public void SetPlayerIndicatorAlert(bool active)
	{
		if (hasUIIndicator)
		{
			playerUIIndicator.SetAlertActive(active);
		}
	}

	public void SetCanMove(bool tf) { bCanMove = tf;  }

	public Vector3 GetColliderBounds()
	{
		Vector3 scaledBounds = new Vector3( playerCollider.bounds.extents.x * this.transform.localScale.x,
																				playerCollider.bounds.extents.y * this.transform.localScale.y,
																				playerCollider.bounds.extents.z * this.transform.localScale.z );
		return scaledBounds;
	}

	public bool IsTouchingGround() { return isTouchingGroundCached; }

	public rwPlayerBinding Binding { get { return binding; } }

	public void SetShouldDoGroundCheck(bool value)
	{
		shouldDoGroundCheck = value;
	}

	/// <summary>
	/// Looks up the dash action each call; a model without one logs and counts as not dashing.
	/// </summary>
	public bool IsDashing()
	{
		rwPlayerDash dashAction = GetActionOfType<rwPlayerDash>() as rwPlayerDash;
		if (!dashAction)
			{ Debug.LogFormat("Player {0} has no dash ability?", name); }
		return dashAction && dashAction.IsInUse();
	}

	public void CancelDash()
	{
		rwPlayerDash dashAction = GetActionOfType<rwPlayerDash>() as rwPlayerDash;
		if (!dashAction)
		{ 
			Debug.LogFormat("Player {0} has no dash ability?", name); 
			return;
		}
		dashAction.Cancel();
	}

	/// <summary>
	/// Compares the last step's velocity with maxPlayerSpeed before speedMod is applied, or returns
	/// true during a dash.
	/// </summary>
	public bool IsMovingFasterThanMax()
	{
		return (lastVelocity.magnitude > maxPlayerSpeed) || IsDashing();
	}

	public virtual float GetDashDamage()
	{
		return 1f;
	}

	public virtual float GetLargeStunTime()
	{
		return 0.4f;
	}

	public virtual float GetSmallStunTime()
	{
		return 0.1f;
	}

	/// <summary>
	/// Forces, positions and velocities set on the player are passed on to a held rwPickup so it
	/// moves with the hand.
	/// </summary>
	public override void AddForce(Vector3 force, ForceMode MovementMode)
	{
		base.AddForce(force, MovementMode);
		if (heldItem)
		{
			heldItem.PhysicsController.AddForce(force, MovementMode);
		}
	}

	/// <summary>
	/// Shifts the held item by the same offset as the player.
	/// </summary>
	public override void SetPosition(Vector3 position)
	{
		Vector3 offset = position - this.transform.position;
		transform.position = position;
		if (heldItem)
		{
			heldItem.transform.position += offset;
		}
	}

	protected virtual void SetPlayerVelocity(Vector3 vel)
	{
		PhysicsController.actingRigidbody.velocity = vel;
		if (heldItem)
		{
			heldItem.PhysicsController.actingRigidbody.velocity = vel;
		}
	}

	/// <summary>
	/// Each physics step: bail while dying, move the held item, ground-check, handle gravity or
	/// friction, turn the pending move into a force, then reset per-step state.
	/// </summary>
	void FixedUpdate()
	{
		if (isDying)
			{ return; }

		UpdateHeldRigidbody();
		if (!CheckIsTouchingGround())
		{ 
			// Airborne: extra downward acceleration, and the surface values are reset since no
			// surface applies.
			AddForce(Vector3.up * -10f, ForceMode.Acceleration);
			playerCurrentSurfaceNormal = Vector3.one;
			playerTractionModifier = 1.0f;
		}
		else if (shouldDoGroundCheck)
		{
			// Friction is at most the current speed, so it can stop the player but not reverse it.
			AddForce(-physicsController.actingRigidbody.velocity.normalized * Mathf.Min(playerVelocityReductionAmt, physicsController.actingRigidbody.velocity.magnitude), ForceMode.Acceleration);
			Vector3 horzVelocity = physicsController.actingRigidbody.velocity;
			horzVelocity.y = 0f;
			// While grounded and under the cap, horizontal velocity is zeroed each step, keeping
			// only vertical speed, so ground motion comes from this step's move force alone.
			if (horzVelocity.magnitude < TempMaxPlayerSpeed)
			{
				float vertVelocity =  physicsController.actingRigidbody.velocity.y; 
				SetPlayerVelocity(new Vector3(0f, vertVelocity, 0f));
			}
		}
		
		Vector3 resolvedMove = Vector3.zero;
		ForceMode movementMode = ForceMode.VelocityChange;
		
		if (!IsStunned())
		{
			resolvedMove = moveResolve;
			if (!IsTouchingGround())
			{
				// Airborne dashes keep the ground velocity-change mode; plain air control becomes
				// an acceleration scaled by airMoveModifier.
				if (IsDashing())
					{ resolvedMove *= TempMaxPlayerSpeed; }
				else
				{
					resolvedMove *= airMoveModifier * TempMaxPlayerSpeed;
					movementMode = ForceMode.Acceleration;
				}
			}
			else
			{
				resolvedMove *= TempMaxPlayerSpeed; 
			}
		}
		
		// Discard movement negatively in the same conditions as previously to prevent bleeding over max speed
		Vector3 horzResMove = playerRigidbody.GetRelativePointVelocity(Vector3.zero);

		Vector3 fixedDeltaMove = resolvedMove * FixedDeltaTime;
		// At or above the cap, a move that would add speed is replaced by a turn to the new
		// direction at the current speed; at 10 east with cap 10 and a 0.2 north step, the result
		// points slightly north with length 10.
		if (horzResMove.magnitude >= TempMaxPlayerSpeed)
		{
			// Turn our movement into a vector-3
			float initSpeed = horzResMove.magnitude;
			Vector3 adjustedMove = horzResMove + fixedDeltaMove;
			if (adjustedMove.magnitude > TempMaxPlayerSpeed)
			{
				Vector3 normalizedMove = (adjustedMove.normalized * initSpeed) - horzResMove;
				AddForce((normalizedMove) * playerTractionModifier, movementMode);
			}
			else
			{
				AddForce(resolvedMove * playerTractionModifier, movementMode);
			}
		}
		else
		{
			AddForce(resolvedMove * playerTractionModifier, movementMode);
		}

		PhysicsController.WipeAfterNext();
		if (heldItem)
		{
			heldItem.PhysicsController.WipeAfterNext();
		}

		lastVelocity = playerRigidbody.velocity;
		moveResolve = Vector3.zero;
		// Ends the effect of SetPlayerTempMaxSpeed and consumes this step's input.
		tmpMaxPlayerSpeed = MaxSpeed;
	}

	[HideInInspector] public Vector3 lastVelocity;

	private bool isDying = false;
	public Vector3 GetColliderCenter() { return GetColliderCenterRaycast(); }

	void Update()
	{
		// Starts dying once when health reaches zero; after that, Update does nothing.
		if (characterHealth <= 0 && !isDying)
		{
			StartDieHorribly();
			return;
		}
		else if (isDying) { return; }
		IncrementLifeTime();

		// Snapshot taken before FixedUpdate clears moveResolve, for the impact and LastMoveDir
		// getters.
		lastMoveResolve = moveResolve;
		if (!IsStunned())
		{
			if (playerTractionModifier <= 0.1f)
			{
				playerTractionModifier = 0.1f;
			}

			// Faces the avatar along the pending move once it reaches 0.1; the factor 12 only
			// places the look target ahead.
			if (avatar != null && moveResolve.magnitude >= 0.1f)
				{ avatar.transform.LookAt(this.gameObject.transform.position + (moveResolve * 12f)); }
		}

	}

	public void OnSpeechComplete()
	{
		if (currentSpeechBubble.RemainingLifetime <= 0f
		&& !rwGameMode.Instance.WinCondition.IsGameOver())
		{

		}
	}

	/// <summary>
	/// Opens a speech bubble only when none is showing, and returns null otherwise, so callers can
	/// tell if a new bubble started.
	/// </summary>
	private rwCardNameDisplay Speak(string text, Color inColor, float timeOnScreenMod = 1f)
	{
		rwCardNameDisplay bubble = null;
		if (currentSpeechBubble == null)
		{
			// Instantiate, then populate with data...
			GameObject go = rwStaticLoading.InstantiateInPool(rwPoolType.VFX, rwGameMode.Instance.GetSpeechBubblePrefab(), playerIndicator.transform.position + Vector3.up * 1.5f, playerIndicator.transform.rotation, null);
			bubble = go.GetComponent<rwCardNameDisplay>();

			// Orient the speech bubble to the camera, not the world.
			go.transform.LookAt(go.transform.position + (go.transform.position - rwCamera.MainCamera.transform.position));

			currentSpeechBubble = bubble;
			currentSpeechBubble.SetTextAndColor(text, inColor);
			currentSpeechBubble.target = this;
			// Offset is relative to the player so the bubble follows as the player moves.
			currentSpeechBubble.offset = playerIndicator.transform.position - transform.position + Vector3.up * 1.5f;
			currentSpeechBubble.speechCompleteCallback += OnSpeechComplete;
			currentSpeechBubble.maxLifetime *= timeOnScreenMod;
			SetPlayerIndicatorVisible(false);
			rwAudioMaster.PlayClip(rwCueName.BOT_SPEAK, this);
		}
		return bubble;
	}

	rwCardNameDisplay currentSpeechBubble;

	/// <summary>
	/// The card sound only plays when a new bubble was opened.
	/// </summary>
	public void PlayCardNotify(string cardName)
	{
		rwCardNameDisplay dialogue = Speak(cardName + "!", team.GetTeamColor(0));
		if (dialogue)
		{
			dialogue.maxDriftUp = 0;
			rwAudioMaster.PlayClip(rwCueName.BOT_PLAY_CARD, this);
		}
	}

	/// <summary>
	/// Reuses the cached emote UI or takes an idle one from the game canvas; the offset is the
	/// player's velocity direction projected onto the camera's right axis, negated, with only x
	/// kept.
	/// </summary>
	public void Emote(PlayerEmoteType emoteType)
	{
		float timeScale = rwSettingsManager.Settings.EmoteDurationMod;

		if (emoteUi == null)
			{ emoteUi = rwGameMode.Instance.GameCanvas.GetInactiveEmote(); }

		Vector3 PositionScale = Vector3.zero;
		if (rwCamera.ActiveInstance)
			{ PositionScale = -Vector3.Project(physicsController.Velocity.normalized, rwCamera.ActiveInstance.transform.right); }

		// Emotes only start while the position indicator is on screen.
		if (hasPosIndicator && !positionIndicator.IsOffscreen)
		{ 
			PositionScale.y = 0.0f;
			PositionScale.z = 0.0f;
			emoteUi.StartEmote(positionIndicator, emoteType, timeScale, team.GetTeamColor(0), PositionScale);
		}
	}

	#region Mods
	/// <summary>
	/// Base speed comes from the game mode; a held item replaces it and sets the turn factor, and
	/// each attachment multiplies in, so 1.0, item 0.8 and two 0.9 attachments give 0.648.
	/// </summary>
	public override void RecalculateMods()
	{
		speedMod = 1f * rwGameMode.Instance.PlayerSpeedMod;
		turnMod = 1f;
		if (heldItem)
		{
			speedMod = heldItem.SpeedMod();
			turnMod = heldItem.TurnMod();
		}

		foreach (KeyValuePair<string, rwAttachmentBase> entry in attachements)
		{
			speedMod *= entry.Value.GetPlayerSpeedMod();
		}
	}

	/// <summary>
	/// Uses the first contact's normal; the wall's horizontal tangent, signed to agree with the
	/// avatar's facing, becomes the new move direction.
	/// </summary>
	public void AdjustWallHit(Collision c)
	{
		Vector3 wallNormal = c.contacts[0].normal;
		Vector3 crossProduct = Vector3.Cross(wallNormal, Vector3.up);
		Vector3 playerCameraFwd = avatar.transform.forward;

		float dotAmt = Vector3.Dot(crossProduct, playerCameraFwd);
		Vector3 slideDirection = crossProduct;
		float wallSlap = Vector3.Dot(moveResolve.normalized, wallNormal);
		// No slide if the move points along the contact normal's negative side or is near zero.
		if (wallSlap < 0 || moveResolve.magnitude <= 0.1f)
			{ return; }
		if (dotAmt < 0)
		{
			slideDirection = -crossProduct;
		}
		
		// Is this a dash action? If so, override dash direction.
		for (int i = 0; i < modelType.actions.Count; ++i)
		{
			rwPlayerDash dashAction = modelType.actions[i] as rwPlayerDash;
			if (dashAction != null)
			{
				dashAction.OverrideDashDirection(slideDirection);
			}
		}

		// Keeps the input strength but moves it along the wall.
		moveResolve = slideDirection * moveResolve.magnitude;
	}

	#endregion
	
	#region Actions

	/// <summary>
	/// Matches the exact runtime type, so subclasses of T are not returned; null when none.
	/// </summary>
	public rwPlayerAction GetActionOfType<T>()
	{
		for(int i = 0; i < modelType.actions.Count; ++i)
		{
			if (modelType.actions[i].GetType() == typeof(T))
			{
				return modelType.actions[i];
			}
		}
		return null;
	}

	public rwPlayerPersistance GetPersistantPlayer() { return persistantPlayerObj; }
	
	/// <summary>
	/// Also true when anything is parented under the hand, even without an rwPickup.
	/// </summary>
	public bool HasItem() { return heldItem != null || pickupLoc.childCount > 0; }
	public override bool CanPickup() { return !HasItem() && bCanPickup; }

	public Transform GetItem() 
	{ 
		if (heldItemTransform != null)
			{ return heldItemTransform; }
		return null;
	}

	/// <summary>
	/// Method that director other classes can use to cause the player to move in the
	/// requested normalized direction at max speed.
	/// </summary>
	/// <param name="moveDir">Normalized output direction to move in, will move at max speed</param>
	public virtual void Move(Vector3 moveDir, bool bDoTurnLimiting = false)
	{
		if (IsStunned() || !bCanMove)
			{ return; }
		
		// Apply Turn Rate...
		if (bDoTurnLimiting && moveDir.magnitude > deadzoneMag)
		{ 
			// Under turn limiting, weak stick input above the deadzone is raised to the current
			// minimum.
			if (moveDir.magnitude < currentMinMoveMag)
			{
				moveDir = moveDir.normalized * currentMinMoveMag;
			}

			// Angle in radians between facing and desired direction; if it exceeds one frame's
			// turn, the direction is rotated that fraction of the way, so 2π rad/s at 0.016 s
			// toward a 90° turn gives about 0.064.
			float dist = Mathf.Acos(Vector3.Dot(avatar.transform.forward, moveDir.normalized));
			if (dist > (TurnRate * DeltaTime))
			{
				Quaternion startRot = avatar.transform.rotation;
				Quaternion endRot = Quaternion.LookRotation(moveDir.normalized);
				Quaternion moveSlerp = Quaternion.Lerp(startRot, endRot, TurnRate * DeltaTime / dist);
				moveDir = moveSlerp * (Vector3.forward * moveDir.magnitude);
			}
		}
		moveResolve += moveDir;
		// Several calls in one step add up, but the total is kept within length 1.
		if (moveResolve.magnitude > 1f)
			{ moveResolve = moveResolve.normalized; }
		// The run animation is only on while grounded and moving.
		if (IsTouchingGround())
			{ avatarAnimator.SetBool("run", moveResolve.magnitude > 0.0f);  }
		else
			{ avatarAnimator.SetBool("run", false); }
	}

	public void SetAnimationFlag(string name, bool val)
	{
		avatarAnimator.SetBool(name, val);
	}

	/// <summary>
	/// Hand distance comes from the held rwPickup scaled by x scale, or the cached default.
	/// </summary>
	public float GetPickupLocDist()
	{
		if (heldItem == null)
		{
			return pickupLocDist;
		}

		return heldItem.pickupLocDist * transform.localScale.x;
	}

	public Vector3 GetPickupLocVerticalOffset()
	{
		return Vector3.up * pickupLocHeight * transform.localScale.y;
	}

	/// <summary>
	/// Items without an rwPickup are moved and turned by their rigidbody, easing a quarter of the
	/// way to the hand's rotation each call; rwPickup items get a target position led by one step
	/// of player velocity.
	/// </summary>
	private void UpdateHeldRigidbody(bool forcePos = false)
	{
		// No item script? Not a dynarigidbody? Do general rigidbody behaviour!
		if (heldItemRigidbody != null && heldItem == null)
		{
			pickupLoc.LookAt(pickupLoc.position + aimDir.normalized);
			heldItemRigidbody.angularVelocity = Vector3.zero;
			Quaternion rot = Quaternion.Slerp(heldItemTransform.rotation, pickupLoc.rotation, 0.25f);
			heldItemRigidbody.MoveRotation(rot);
			heldItemRigidbody.MovePosition(pickupLoc.position + rot * heldItemOffset);
		}
		else if (heldItem != null)
		{
			// For the rare occasion a held item needs movement in addition to GetPickupLoc changes...
			heldItem.OnPlayerAimChanged(aimDir);
			if (heldItem.ShouldRotateWithAim())
			{ pickupLoc.LookAt(pickupLoc.position + aimDir.normalized); }
			else
			{ pickupLoc.LookAt(pickupLoc.position + avatar.transform.forward); }
			heldItem.FixedUpdateResolve(pickupLoc.position + physicsController.Velocity * DeltaTime  + (pickupLoc.rotation * heldItemOffset), pickupLoc.rotation, forcePos);
		}
	}

	/// <summary>
	/// Hand point = player position + scaled height + aim direction * hand distance.
	/// </summary>
	private void SetPickupLoc()
	{
		pickupLoc.position = transform.position + GetPickupLocVerticalOffset() + aimDir.normalized * GetPickupLocDist();
	}

	/// <summary>
	/// Aim is flattened to the horizontal plane before normalizing; a vertical or zero input gives
	/// a zero aim.
	/// </summary>
	public virtual void Aim(Vector3 aimDir)
	{
		aimDir.y = 0;
		this.aimDir = aimDir.normalized;
		SetPickupLoc();
	}

	/// <summary>
	/// Indices at or past the model's action count are ignored.
	/// </summary>
	public virtual void Action(int actionIdx)
	{
		if (actionIdx < modelType.actions.Count)
		{
			modelType.actions[actionIdx].Perform(this);
		}
	}
	public virtual void ThrowItem() { throwItemAction.Perform(this); }
	public virtual void UseItem() { useItemAction.Perform(this); }
	public virtual void StopUsingItem() { stopUsingItemAction.Perform(this); }

	/// <summary>
	/// Items that do not turn with aim use the avatar's facing instead.
	/// </summary>
	public Vector3 GetHeldItemAim()
	{
		Vector3 heldItemAim = aimDir;
		if (heldItem && !heldItem.ShouldRotateWithAim())
		{
			heldItemAim = avatar.transform.forward;
		}
		return heldItemAim;
	}

	/// <summary>
	/// Attachments are scanned backwards because removal shortens the list; forced drops shed ones
	/// that fall off, player drops shed throwable ones.
	/// </summary>
	public override GameObject Drop(Vector3 releaseForce, bool playerInitiated = false)
	{
		base.Drop(releaseForce, false);
		foreach(KeyValuePair<string, rwAttachPoint> entry in attachPoints)
		{
			for (int i = entry.Value.attachedObjects.Count - 1; i >= 0; --i)
			{
				rwAttachmentBase attachment = entry.Value.attachedObjects[i];
				if ((attachment.doesAttachmentFallOff && !playerInitiated) || (playerInitiated && attachment.canBeThrown))
				{
					attachment.UnattachFromObject();
					if (attachment.PhysicsController)
					{
						attachment.PhysicsController.AddForce(releaseForce, ForceMode.VelocityChange);
					}
					attachements.Remove(attachment.attachementName);
				}
			}
		}

		GameObject ret = null; 
		if (heldItemTransform != null)
		{
			ret = GetItem().gameObject;
			if (heldItem != null)
			{
				heldItem.OnPlayerDrop(this);
			}
			// The released item is unparented; a rigidbody item gets gravity back, loses its old
			// motion, faces the release direction and gets the release force as an instant
			// velocity change.
			heldItemTransform.SetParent(null);
			if (heldItemRigidbody != null)
			{ 
				heldItemRigidbody.useGravity = true;
				heldItemRigidbody.velocity = Vector3.zero;
				heldItemRigidbody.angularVelocity = Vector3.zero;
				heldItemTransform.LookAt(heldItemTransform.position + releaseForce.normalized);
				heldItemRigidbody.AddForce(releaseForce, ForceMode.VelocityChange);
			}
		}
	
		// Held-item state is cleared whether or not anything was held, and mods are rebuilt
		// without the item.
		heldItemRigidbody = null;
		heldItem = null;
		heldItemTransform = null;
		heldItemOffset = Vector3.zero;

		RecalculateMods();
	
		return ret; 
	}
	
	/// <summary>
	/// Damage applies only when damageable, not stunned (unless overridden) and at or above the
	/// threshold; a damage record is always added, with zero when blocked.
	/// </summary>
	public override float TakeDamage(float damage, rwBase originator, bool overrideStun = false)
	{
		float dmgDelt = 0f;
		if (canBeDamaged)
		{
			if (!IsStunned() || overrideStun)
			{
				if (damage >= characterDamageThreshold)
				{
					lastToDamage = originator;
					characterHealth -= damage;
					StunPlayer(0.1f);
					dmgDelt = damage;
					// Events take whole damage, so 2.7 counts as 2 for both the victim and the
					// originator.
					int wholeDamage = Mathf.FloorToInt(damage);
					IncrementEvent(rwEventType.DAMAGE_TAKEN, wholeDamage);
					if (characterHealth <= 0f)
						{ IncrementEvent(rwEventType.DEATH); }
					
					if (originator.HasContainedType<rwPlayer>())
					{
						originator.GetContainedObject<rwPlayer>().IncrementEvent(rwEventType.DAMAGE_DEALT, wholeDamage);
					}
					else if (originator.HasContainedType<rwPlayerPersistance>())
					{
						originator.GetContainedObject<rwPlayerPersistance>().IncrementEvent(rwEventType.DAMAGE_DEALT, wholeDamage);
					}
				}
			}
		}
		AddDamageRecord(dmgDelt, originator);
		return dmgDelt;
	}

	public void SetActions(rwPlayerActions actions)
	{
		binding.SetPlayerActions(actions);
	}

	public rwBase GetLastBaseToDamage()
	{
		return lastToDamage;
	}

	/// <summary>
	/// StartCoroutine runs DieHorribly up to its first yield before isDying is set.
	/// </summary>
	public virtual void StartDieHorribly()
	{
		if (isDying)
			{ return; }
		PerformEventReaction(PlayerEventReactionType.PLAYER_DIE);
		StartCoroutine(DieHorribly());
		isDying = true;
	}

	/// <summary>
	/// Drops everything, then detaches each avatar mesh as physics debris, one per frame; meshes
	/// with rwEyeBlink stay on the avatar.
	/// </summary>
	protected virtual IEnumerator DieHorribly()
	{
		RemoveAllAttachments();

		rwStaticLoading.InstantiateInPool(rwPoolType.VFX, onDeathParticleEffectPrefab, transform.position + Vector3.up, transform.rotation, null);
		Drop(Vector3.up * 10f);
		Vector3 centerLocation = GetColliderCenter();
		if (avatar != null)
		{
			ParticleSystem[] allSystems = avatar.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < allSystems.Length; ++i)
			{
				allSystems[i].Stop();
				Destroy(allSystems[i]);
			}
			MeshRenderer[] allParts = avatar.GetComponentsInChildren<MeshRenderer>();
			for (int i = 0; i < allParts.Length; ++i)
			{
				if (allParts[i].GetComponent<rwEyeBlink>() != null)
					{ continue; }
				allParts[i].transform.SetParent(null);
				allParts[i].gameObject.layer = LayerMask.NameToLayer("Debris");
				
				Rigidbody rigid = allParts[i].gameObject.AddComponent<Rigidbody>();
				rigid.AddExplosionForce(100, centerLocation, 10);
				// Each part must already have a MeshCollider and rwLimitedLifepsan; its life is
				// the average plus a random amount within ± deadBodyPartsPlusMinus.
				MeshCollider collider = allParts[i].gameObject.GetComponent<MeshCollider>();
				collider.enabled = true;
				rwLimitedLifepsan lifespan = allParts[i].gameObject.GetComponent<rwLimitedLifepsan>();
				lifespan.enabled = true;
				lifespan.SetLifeSpan(deadBodyPartsAvg + Random.Range(-deadBodyPartsPlusMinus, deadBodyPartsPlusMinus));
				lifespan.SetUpDefaultBlink();
				lifespan.Resume();
				yield return null;
    		}

		}
		// Health is forced to zero before the object is destroyed.
		characterHealth = 0;
		DestroySelf();
	}

	/// <summary>
	/// Refused when already holding or when pickup is disabled; the Drop call clears held-item
	/// state before the new item is stored.
	/// </summary>
	public virtual void Pickup(GameObject pickup)
	{
		if (!CanPickup())
			{ return; }
		
		Drop(Vector3.zero);
		heldItemTransform = pickup.transform;
		heldItem = pickup.GetComponent<rwPickup>();
		heldItemRigidbody = pickup.GetComponentInChildren<Rigidbody>();
		SetPickupLoc();
		if (heldItem != null)
		{ 
			// Re-calculate our mods
			RecalculateMods();

			heldItem.OnPlayerPickup(this);
			// rwPickup items are snapped to the hand at once through a forced resolve.
			heldItem.FixedUpdateResolve(pickupLoc.position + (pickupLoc.rotation * heldItemOffset), pickupLoc.rotation, true);
		}
			
		if (heldItemRigidbody != null)
		{
			if (heldItem == null)
			{
				// Items without rwPickup are offset forward by 55% of the collider's x extent,
				// raised when the collider's half-height exceeds half the hand height, and kept
				// floating; extents (0.5,1,0.2) at hand height 1 give forward 0.275 and up 0.5.
				Vector3 colliderExtentsOffset = pickup.GetComponentInChildren<Collider>().bounds.extents;
				Vector3 horzOffset = pickup.transform.forward * colliderExtentsOffset.x * 0.55f;
				float vertOffset = colliderExtentsOffset.y - (pickupLoc.position.y * 0.5f);
				if (vertOffset > 0)
				{
					horzOffset.y = vertOffset;
				}
				heldItemOffset = horzOffset * 1.4f;
				heldItemRigidbody.useGravity = false;
				pickup.transform.position += horzOffset;
			}

			heldItemRigidbody.MovePosition(pickupLoc.position);
			// It should ALWAYS fall back to world forward, so don't use avatar forward to turn bat into a doodad!
			if (aimDir.sqrMagnitude < 1)
			{
				aimDir = Vector3.forward;
			}
			pickup.transform.LookAt(pickupLoc.position + aimDir);
			heldItemRigidbody.MoveRotation(pickupLoc.rotation);

		}
		else // Classic, non-physics deluxe held item...
		{ 
			heldItemTransform.position = pickupLoc.position;
			heldItemTransform.rotation = Quaternion.identity;
			if (aimDir.sqrMagnitude < 1)
			{
				aimDir = Vector3.forward;
			}
			pickup.transform.LookAt(pickupLoc.position + aimDir);
			pickup.transform.LookAt(pickupLoc.position + aimDir);
			heldItemTransform.rotation = pickup.transform.rotation;
			heldItemTransform.SetParent(pickupLoc, true);
		}
		PerformEventReaction(PlayerEventReactionType.ITEM_PICKUP);
	}
	
	#endregion
	
	#region Collisions
	/// <summary>
	/// Each contained type is checked in turn, so one object can fire several rules; the held item
	/// is skipped, and a pickup held by anyone gets its own collision handler instead of the rule.
	/// </summary>
	void OnCollisionEnter(Collision col)
	{
		// We hit a rwBase type, find out what type and then see what rules we have
		// to determine what to do.
		rwBase otherBase = col.gameObject.GetComponent<rwBase>();
		if (otherBase == null)
			{ return; }
		// Is this rigidbody base slap card pickup?
		if (otherBase.HasContainedType<rwSlapCardPickup>())
		{
			rwSlapCardPickup cardPickup = otherBase.GetContainedObject<rwSlapCardPickup>();
			rwRuleTemplate<rwPlayer, rwSlapCardPickup> otherPickup = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwSlapCardPickup>();
			if (otherPickup != null)
			{
				otherPickup.InteractCollisionEnter(this, cardPickup, col);
			}
		}
		if (otherBase.HasContainedType<rwBall>())
		{
			rwRuleTemplate<rwPlayer, rwBall> otherPickup = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwBall>();
			if (otherPickup != null)
			{
				otherPickup.InteractCollisionEnter(this, otherBase.GetContainedObject<rwBall>(), col);
			}
			PerformEventReaction(PlayerEventReactionType.BALL_KICK);
		}
		// Is this rigidbody base a generic pickup?
		if (otherBase.HasContainedType<rwPickup>())
		{
			// Is this the item we are currently holding? PLEASE DON'T COLLIDE...
			rwPickup pickup = otherBase.GetContainedObject<rwPickup>();
			if (pickup != heldItem)
			{
				rwRuleTemplate<rwPlayer, rwPickup> otherPickup = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwPickup>();
				if (otherPickup != null && !pickup.IsHeld)
				{
					otherPickup.InteractCollisionEnter(this, pickup, col);
				}
				else
				{
					pickup.OnPickupCollisionEnter(this, col);
				}
			}
		}
		if (otherBase.HasContainedType<rwPlayer>())
		{
			rwRuleTemplate<rwPlayer, rwPlayer> otherPlayer = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwPlayer>();
			if (otherPlayer != null)
			{
				otherPlayer.InteractCollisionEnter(this, otherBase.GetContainedObject<rwPlayer>(), col);
			}
			OnCollidedReticleVFX();
		}
		if (otherBase.HasContainedType<rwSurface>())
		{
			rwRuleTemplate<rwPlayer, rwSurface> otherPlayer = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwSurface>();
			if (otherPlayer != null)
			{
				otherPlayer.InteractCollisionEnter(this, otherBase.GetContainedObject<rwSurface>(), col);
			}
		}
		if (otherBase.HasContainedType<rwBullet>())
		{
			rwRuleTemplate<rwPlayer, rwBullet> otherPlayer = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwBullet>();
			if (otherPlayer != null)
			{
				otherPlayer.InteractCollisionEnter(this, otherBase.GetContainedObject<rwBullet>(), col);
			}
		}
	}

	/// <summary>
	/// Same dispatch as OnCollisionEnter for ongoing contact, without the event reactions.
	/// </summary>
	void OnCollisionStay(Collision col)
	{
		// We hit a rwBase type, find out what type and then see what rules we have
		// to determine what to do.
		rwBase otherBase = col.gameObject.GetComponent<rwBase>();
		if (otherBase == null)
			{ return; }
		if (otherBase.HasContainedType<rwBall>())
		{
			rwRuleTemplate<rwPlayer, rwBall> otherPickup = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwBall>();
			if (otherPickup != null)
			{
				otherPickup.InteractCollisionStay(this, otherBase.GetContainedObject<rwBall>(), col);
			}
		}
		if (otherBase.HasContainedType<rwPickup>())
		{
			// Is this the item we are currently holding? PLEASE DON'T COLLIDE...
			rwPickup pickup = otherBase.GetContainedObject<rwPickup>();
			if (pickup != heldItem)
			{
				rwRuleTemplate<rwPlayer, rwPickup> otherPickup = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwPickup>();
				if (otherPickup != null && !pickup.IsHeld)
				{
					otherPickup.InteractCollisionStay(this, pickup, col);
				}
				else
				{
					pickup.OnPickupCollisionStay(this, col);
				}
			}
		}
		if (otherBase.HasContainedType<rwPlayer>())
		{
			rwRuleTemplate<rwPlayer, rwPlayer> otherPlayer = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwPlayer>();
			if (otherPlayer != null)
			{
				otherPlayer.InteractCollisionStay(this, otherBase.GetContainedObject<rwPlayer>(), col);
			}
		}
		if (otherBase.HasContainedType<rwSurface>())
		{
			rwRuleTemplate<rwPlayer, rwSurface> otherPlayer = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwSurface>();
			if (otherPlayer != null)
			{
				otherPlayer.InteractCollisionStay(this, otherBase.GetContainedObject<rwSurface>(), col);
			}
		}
		if (otherBase.HasContainedType<rwBullet>())
		{
			rwRuleTemplate<rwPlayer, rwBullet> otherPlayer = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwBullet>();
			if (otherPlayer != null)
			{
				otherPlayer.InteractCollisionStay(this, otherBase.GetContainedObject<rwBullet>(), col);
			}
		}
	}

	/// <summary>
	/// Unlike enter and stay, exit does not skip the item this player is holding.
	/// </summary>
	void OnCollisionExit(Collision col)
	{
		// We hit a rwBase type, find out what type and then see what rules we have
		// to determine what to do.
		rwBase otherBase = col.gameObject.GetComponent<rwBase>();
		if (otherBase == null)
			{ return; }
		if (otherBase.HasContainedType<rwBall>())
		{
			rwRuleTemplate<rwPlayer, rwBall> otherPickup = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwBall>();
			if (otherPickup != null)
			{
				otherPickup.InteractCollisionLeave(this, otherBase.GetContainedObject<rwBall>(), col);
			}
		}
		if (otherBase.HasContainedType<rwPickup>())
		{
			rwPickup pickup = otherBase.GetContainedObject<rwPickup>();
			rwRuleTemplate<rwPlayer, rwPickup> otherPickup = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwPickup>();
			if (otherPickup != null && !pickup.IsHeld)
			{
				otherPickup.InteractCollisionLeave(this, pickup, col);
			}
			else
			{
				pickup.OnPickupCollisionEnd(this, col);
			}
		}
		if (otherBase.HasContainedType<rwPlayer>())
		{
			rwRuleTemplate<rwPlayer, rwPlayer> otherPlayer = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwPlayer>();
			if (otherPlayer != null)
			{
				otherPlayer.InteractCollisionLeave(this, otherBase.GetContainedObject<rwPlayer>(), col);
			}
			PerformEventReaction(PlayerEventReactionType.PLAYER_HIT);
		}
		if (otherBase.HasContainedType<rwSurface>())
		{
			rwRuleTemplate<rwPlayer, rwSurface> otherPlayer = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwSurface>();
			if (otherPlayer != null)
			{
				otherPlayer.InteractCollisionLeave(this, otherBase.GetContainedObject<rwSurface>(), col);
			}
		}
		if (otherBase.HasContainedType<rwBullet>())
		{
			rwRuleTemplate<rwPlayer, rwBullet> otherPlayer = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwBullet>();
			if (otherPlayer != null)
			{
				otherPlayer.InteractCollisionLeave(this, otherBase.GetContainedObject<rwBullet>(), col);
			}
		}
	}
	#endregion

	/// <summary>
	/// Must run before Start, since GetReferences reads the persistent player and team set here;
	/// also names the object from team and id.
	/// </summary>
	public void SetPersistance(rwPlayerPersistance pers)
	{
		persistantPlayerObj = pers;
		playerId = persistantPlayerObj.PlayerID;
		team = rwGameMode.Instance.GetTeamByID(persistantPlayerObj.CurrentTeamID);
		rwParent = pers;
		gameObject.name = string.Format("{0}Player_{1}", team.TeamName, playerId);
	}

	private Quaternion spawnOrientation = Quaternion.identity;
	public void SetSpawnOrientation(Quaternion Quat) { spawnOrientation = Quat; }
	/// <summary>
	/// Rotation facing the look-at point, with the player's up axis as up.
	/// </summary>
	public void SetSpawnLookAt(Vector3 lookAt) { spawnOrientation = Quaternion.LookRotation(lookAt - transform.position, transform.up); }
	
	public Quaternion GetSpawnOrientation() { return spawnOrientation; }

	/// <summary>
	/// Players without a persistent object can always spawn items.
	/// </summary>
	public virtual bool CanSpawnItem()
	{
		bool canSpawnItem = true;
		if (persistantPlayerObj)
			{ canSpawnItem = persistantPlayerObj.CanSpawnItem(); }
		return canSpawnItem; 
	}

	/// <summary>
	/// Full capsule height from its world bounds, or zero with a warning when there is no capsule.
	/// </summary>
	public override float ObjectHeight()
	{
		CapsuleCollider col = GetComponent<CapsuleCollider>();
		if (col)
		{
			return col.bounds.extents.y * 2f;
		}
		Debug.LogWarningFormat("{0} has no collider to test height of", name);
		return 0f;
	}

	/// <summary>
	/// Interaction is toggled through the persistent player's input restrictions, all or none.
	/// </summary>
	public override void EnableInteraction(bool bEnabled)
	{
		if (bEnabled)
			{ persistantPlayerObj.SetInputRestrictions(rwInputRestrictions.NONE); }
		else
			{ persistantPlayerObj.SetInputRestrictions(rwInputRestrictions.ALL); }
	}

	public override void SetOrientation(Quaternion orient)
	{
		avatar.transform.rotation = orient;
	}

	public rwSpawnBlink AddSpawnBlink()
	{
		rwSpawnBlink spawnBlink = gameObject.AddComponent<rwSpawnBlink>();
		spawnBlink.SetUpDefaultBlink();
		return spawnBlink;
	}

	public void DisableUIComponent()
	{
		hasUIController = false;
		rwPlayerUIComponent playerController = GetComponent<rwPlayerUIComponent>();
		if (playerController)
		{
			playerController.SetIsActive(false);
			playerController.enabled = false;
		}
	}

	/// <summary>
	/// hasUIController only becomes true when the component exists.
	/// </summary>
	public void EnableUIComponent()
	{
		rwPlayerUIComponent playerController = GetComponent<rwPlayerUIComponent>();
		if (playerController)
		{
			hasUIController = true;
			playerController.SetIsActive(true);
			playerController.enabled = true;
		}
	}

	public override void Bump(Vector3 bumpForce, bool ignoreMass = false)
	{
		if (IsDashing())
		{

		}
		base.Bump(bumpForce, ignoreMass);
	}

	protected rwPlayerLoc playerUIIndicator;
	protected bool hasUIIndicator = false;
	/// <summary>
	/// The indicator must be an rwPlayerLoc; its text is refreshed right away.
	/// </summary>
	public override void SetUIPositionIndicator(rwPositionUILoc posIndicator)
	{
		base.SetUIPositionIndicator(posIndicator);
		playerUIIndicator = (rwPlayerLoc)posIndicator;
		hasUIIndicator = playerUIIndicator != null;
		SetPlayerIndicatorValue();
	}
	
	public Transform GetModIndicatorChaseTransform() { return modIndicatorTransform; }

	public void SetVibration(float intensity, float time)
	{
		Binding.Vibrate(intensity, time);
	}

	/// <summary>
	/// Maps each reaction to a vibration strength and duration; types with no case do nothing.
	/// </summary>
	public void PerformEventReaction(PlayerEventReactionType reactType)
	{
		switch(reactType)
		{
			case PlayerEventReactionType.BALL_KICK:
				SetVibration(0.3f, 0.15f);
				break;
			case PlayerEventReactionType.ITEM_PICKUP:
				SetVibration(0.35f, 0.2f);
				break;
			case PlayerEventReactionType.PLAYER_HIT:
				SetVibration(0.6f, 0.2f);
				break;
			case PlayerEventReactionType.ROUND_OVER:
				SetVibration(0.5f, 1f);
				break;
			case PlayerEventReactionType.PLAYER_DIE:
				SetVibration(0.5f, 0.3f);
				break;
			case PlayerEventReactionType.HIT_BY_BAT:
		    SetVibration(0.45f, 0.25f);
				break;
			case PlayerEventReactionType.HIT_BY_SHOT:
				SetVibration(0.5f, 0.1f);
				break;
			case PlayerEventReactionType.SHOT_BULLET:
				SetVibration(0.2f, 0.05f);
				break;
			case PlayerEventReactionType.HIT_WITH_BAT:
				SetVibration(0.3f, 0.1f);
				break;
			case PlayerEventReactionType.JUMP:
				SetVibration(0.2f, 0.24f);
				break;
		}
	}
}
