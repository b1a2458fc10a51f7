/*
 * A bumper living on a child object: position, rotation and destruction act on the parent
 * transform, and interaction toggles collisions on both rigidbodies. bumpForce mirrors the board
 * value "bumper_Force" through BumpForceChanged. When a player or ball hits it, the bumper sets
 * the "hit" animation, lets the matching RuleMaster template handle the response and plays the
 * bumper sound.
 */
using UnityEngine;

public class rwBumper : rwCharacter
{
	public Animator animator;
	Collider bumperCollider;

	public float bumpForce = 20.0f;
	public float maxBumpVelocityMag = 20.0f;

	public float bumpVertForce = 1.0f;

	// Use this for initialization
	void Start ()
	{
		GetReferences();
	}
	protected override bool GetReferences(bool bForce = false)
	{
		bool bReturnValue = false;

		// The HasCompletedGetReferences guard keeps repeat calls from registering again or adding
		// the board value twice; those calls return false.
		if (!HasCompletedGetReferences)
		{
			bReturnValue = base.GetReferences(bForce);
			AddContainedObject<rwBumper>(this);
			board.InitValue<float>("bumper_Force", bumpForce, BumpForceChanged, false);

			bumperCollider = GetComponent<Collider>();
		}

		return bReturnValue;
	}

	private void BumpForceChanged(object newBF)
	{
		// Values that are not a boxed float are ignored.
		if (newBF is float)
		{
			bumpForce = (float)newBF;
		}
	}

	/// <summary>
	/// Returns the collider's transform position, not its bounds center.
	/// </summary>
	public Vector3 ColliderCenter()
	{
		return bumperCollider.transform.position;
	}

	protected override void OnDestroyCleanup()
	{
		board.RemCallback<float>("bumper_Force", bumpForce, BumpForceChanged);
		base.OnDestroyCleanup();
	}

	public override bool DestroySelf()
	{
		// The parent is destroyed only when the base reports that this object was destroyed.
		bool returnValue = base.DestroySelf();
		if(returnValue)
		{
			Destroy(transform.parent.gameObject);
		}

		return returnValue;
	}

	public override void SetPosition(Vector3 position)
	{
		transform.parent.position = position;
	}

	public override void SetOrientation(Quaternion orient)
	{
		transform.parent.rotation = orient;
	}

    void OnCollisionEnter(Collision col)
    { 
		rwBase affectedBase = col.gameObject.GetComponent<rwBase>();
        if (affectedBase == null)
        {
        	return;
        }

		if (affectedBase.HasContainedType<rwPlayer>())
		{
			rwRuleTemplate<rwPlayer, rwBumper> ruleTemplate = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwBumper>();
			if (ruleTemplate != null)
			{
				animator.SetBool("hit", true);
				ruleTemplate.InteractCollisionEnter(affectedBase.GetContainedObject<rwPlayer>(), this, col);
			}
			rwAudioMaster.PlayClip(rwCueName.COLLIDE_BUMPER, this, 0.0f);
		}
		// These checks are separate, so an object containing both a player and a ball runs both
		// rules; the sound plays even without a rule template.
		if (affectedBase.HasContainedType<rwBall>())
		{
			rwRuleTemplate<rwBall, rwBumper> ruleTemplate = rwGlobal.RuleMaster.GetRuleTemplate<rwBall, rwBumper>();
            if (ruleTemplate != null)
            {
				animator.SetBool("hit", true);
                ruleTemplate.InteractCollisionEnter(affectedBase.GetContainedObject<rwBall>(), this, col);
            }
			rwAudioMaster.PlayClip(rwCueName.COLLIDE_BUMPER, this, 0.0f);

		}
    }

	public override void EnableInteraction(bool bEnabled)
	{
		PhysicsController.actingRigidbody.detectCollisions = bEnabled;
		if (bEnabled)
		{
			// Enabling also wakes the parent body so it responds to contacts at once.
			Rigidbody bumperBody = transform.parent.GetComponent<Rigidbody>();
			bumperBody.WakeUp();
			bumperBody.detectCollisions = true;
		}
		else
		{
			Rigidbody bumperBody = transform.parent.GetComponent<Rigidbody>();
			bumperBody.detectCollisions = false;
		}
	}
}
