/*
 * A trophy that a player picks up by colliding with it, and that scores one point for every
 * secondsToScore it is held. Attaching switches off its physics, starts the trail particles and
 * hides its ground reticle. Detaching reverses this and lets the holder pick up again. Each pickup
 * is recorded as an rwTrophyTouch in a ring buffer, which GetLastHeldPlayerID reads back.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Record of one pickup: the holder's persistent player ID, and whether that player still holds the
/// trophy.
/// </summary>
public class rwTrophyTouch
{
	public int playerId;
	public bool isHeldNow;

	public rwTrophyTouch(rwPlayer inPlayer)
	{
		playerId = inPlayer.GetPersistantPlayer().PlayerID;
		isHeldNow = true;
	}

	public void MarkNotHeld()
	{
		isHeldNow = false;
	}
}
public class rwTrophy : rwAttachmentBase
{
	public Collider trophyCollider;
	public Rigidbody trophyRB;
	public Animator trophyAnimator;
	public string trophyPickupTrigger;
	public string trophyHitTrigger;
	[Tooltip("Number of seconds needed to score one point while in possession")]
	public float secondsToScore = 1.0F;
	public float secondsToDelayNextPickup = 0.3F;
	rwPlayer possessor;
	float scoreTimeAccumulation;
	/// <summary>
	/// Zeroed on pickup and counted only while the trophy is unheld, so it measures the time since
	/// the last drop.
	/// </summary>
	float timeSincePossessed;
	public float playerSpeedMod = 1.0F;
	protected pcRingBuffer<rwTrophyTouch> trophyTouchList = new pcRingBuffer<rwTrophyTouch>(5);
	public GameObject characterReticlePrefab;
	public Color reticleColor = Color.green;
	rwCharacterReticle reticleObj;

	public List< ParticleSystem > trophyTrails = new List<ParticleSystem>();

	protected override void OnStart()
	{
		base.OnStart();

		GameObject reticle = Object.Instantiate(characterReticlePrefab, transform.position, Quaternion.identity);
		reticleObj = reticle.GetComponent<rwCharacterReticle>();

		if (reticleObj)
		{
			reticleObj.SetProjector(gameObject);
			reticleObj.SetColor(this.reticleColor);
		}
		else
		{
			Debug.LogWarningFormat("Trophy doesn't have a valid character reticle!");
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		if (IsPossessed())
		{
			// The remainder carries over: with secondsToScore 1, an accumulation of 1.2 scores
			// once and keeps 0.2. The total is not cleared on pickup or drop, so a partial count
			// passes to the next holder.
			scoreTimeAccumulation += possessor.DeltaTime;

			if (scoreTimeAccumulation >= secondsToScore)
			{
				rwGameMode.Instance.OnScore(possessor.GetPersistantPlayer(), 1, rwScoreType.TROPHY_HOLD, possessor.team);
				scoreTimeAccumulation -= secondsToScore;
			}
		}
		else
		{
			timeSincePossessed += DeltaTime;
		}
	}

	void OnCollisionEnter(Collision col)
	{
		rwBase baseObj = col.gameObject.GetComponent<rwBase>();

		// A pickup needs an unheld trophy and at least secondsToDelayNextPickup since the last
		// drop, 0.3 seconds by default.
		if (baseObj && baseObj.HasContainedType<rwPlayer>() && !IsPossessed() && timeSincePossessed >= secondsToDelayNextPickup)
		{
			baseObj.GetContainedObject<rwPlayer>().AttatchToCharacter(this);
		}
	}

	public bool IsPossessed()
	{
		return possessor != null;
	}

	/// <summary>
	/// The new holder drops whatever it carries and may not pick up anything else. Trophy physics
	/// is switched off before the base attach.
	/// </summary>
	public override void AttachToObject(rwCharacter obj)
	{
		obj.Drop(obj.transform.up, false);
		obj.SetCanPickup(false);
		trophyCollider.enabled = false;
		trophyRB.isKinematic = true;
		trophyRB.useGravity = false;
		trophyRB.detectCollisions = false;

		base.AttachToObject(obj);
		possessor = attachedObject.GetContainedObject<rwPlayer>();

		timeSincePossessed = 0;

		transform.localRotation = possessor.GetAttachPoint(attachementName).transform.localRotation;

		for (int i = 0; i < trophyTrails.Count; i++)
		{
			trophyTrails[i].Play();
		}

		if (trophyAnimator)
		{
			trophyAnimator.SetTrigger(trophyPickupTrigger);
		}

		if (reticleObj)
		{
			reticleObj.SetActive(false);
		}

		trophyTouchList.Add(new rwTrophyTouch(possessor));
	}

	/// <summary>
	/// possessor must be set here. The holder regains pickup and has its mods recalculated before
	/// being cleared, and the trophy's velocity is zeroed so it falls from rest.
	/// </summary>
	public override GameObject UnattachFromObject()
	{
		GameObject returnAttached = base.UnattachFromObject();

		trophyRB.WakeUp();
		trophyRB.detectCollisions = true;
		trophyRB.isKinematic = false;
		trophyRB.useGravity = true;
		trophyRB.constraints = RigidbodyConstraints.None;
		trophyCollider.enabled = true;
		trophyRB.velocity = Vector3.zero;

		possessor.SetCanPickup(true);
		possessor.RecalculateMods();
		possessor = null;

        for (int i=0; i < trophyTrails.Count; i++)
        {
	        trophyTrails[i].Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

		if (trophyAnimator)
		{
			trophyAnimator.SetTrigger(trophyHitTrigger);
		}

		if (reticleObj)
		{
            reticleObj.SetActive(true);
        }

		// The touch returned by Peek is marked not held, and an empty buffer is skipped.
		if (!trophyTouchList.IsEmpty())
		{
			trophyTouchList.Peek().MarkNotHeld();
		}

		return returnAttached;
	}

	public override float GetPlayerSpeedMod()
	{
		return playerSpeedMod;
	}

	public override float ObjectHeight()
	{
		if (trophyCollider)
		{
			// Full height from the half extents: an extents.y of 0.5 gives 1. Returns 0 when there
			// is no collider.
			return trophyCollider.bounds.extents.y * 2;
		}
		else
		{
			Debug.LogWarningFormat("{0} has no collider", name);
		}
		return 0;
	}

	public override void EnableInteraction(bool bEnabled)
	{
		base.EnableInteraction(bEnabled);

		if (!bEnabled && reticleObj)
		{
			reticleObj.StartIntroScale();
		}
	}

	public Vector3 GetInterestPoint()
	{
		return reticleObj.transform.position;
	}

	/// <summary>
	/// Returns -1 when no pickup has been recorded.
	/// </summary>
	public int GetLastHeldPlayerID()
	{
		int returnID = -1;

		if (!trophyTouchList.IsEmpty())
		{
			returnID = trophyTouchList.Peek().playerId;
		}

		return returnID;
	}

	public float TimeSincePossessed
	{
		get { return timeSincePossessed; }
	}
}
