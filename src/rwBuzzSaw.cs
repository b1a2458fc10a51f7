/*
 * A saw hazard with separate saw and bumper colliders. Only collisions with a contact on
 * sawCollider reach the rule system. SubObjectCollisionEnter and SubObjectCollisionStay use the
 * rwPlayer rule template for players and the generic rwBase template for anything else. bumpForce
 * mirrors the board value "buzzsaw_Force".
 */
using UnityEngine;

public class rwBuzzSaw : rwCharacter
{
	public Animator animator;
	public Collider sawCollider;
	public Collider bumperCollider;

	public float bumpForce = 20.0f;
	public float maxBumpVelocityMag = 20.0f;

	public float bumpVertForce = 1.0f;
    public float damageToDeal = 100.0f;

	// Use this for initialization
	void Start()
	{
		AddContainedObject<rwBuzzSaw>(this);
		GetReferences();
		board.InitValue<float>("buzzsaw_Force", bumpForce, BumpForceChanged,false);

		// Falls back to this object's own collider when none is assigned.
		if(sawCollider == null)
		{
			sawCollider = GetComponent<Collider>();
		}
	}

	private void BumpForceChanged(object newBF)
	{
		if (newBF is float)
		{
			bumpForce = (float)newBF;
		}
	}

	public Vector3 ColliderCenter()
	{
		return sawCollider.transform.position;
	}

	protected override void OnDestroyCleanup()
	{
		board.RemCallback<float>("buzzsaw_Force", bumpForce, BumpForceChanged);
		base.OnDestroyCleanup();
	}

	void OnCollisionEnter(Collision col)
	{
		rwBase affectedBase = col.gameObject.GetComponent<rwBase>();
		if(affectedBase == null)
		{
			return;
		}

		// Stops at the first saw contact, so the rule runs at most once per collision event.
		for (int i = 0; i < col.contacts.Length; i++)
		{
			if(col.contacts[i].thisCollider == sawCollider)
			{
				SubObjectCollisionEnter(affectedBase, col);
				break;
			}
		}
		
	}

	public override void SubObjectCollisionEnter(rwBase baseObj, Collision col)
	{
		if (baseObj.HasContainedType<rwPlayer>())
		{
			rwRuleTemplate<rwPlayer, rwBuzzSaw> ruleTemplate = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwBuzzSaw>();
			if (ruleTemplate != null)
			{
				ruleTemplate.InteractCollisionEnter(baseObj.GetContainedObject<rwPlayer>(), this, col);
			}
		}
		else
		{
			// Non-players, balls included, use the generic rwBase rule; nothing runs if no
			// template is registered.
			rwRuleTemplate<rwBase, rwBuzzSaw> ruleTemplate = rwGlobal.RuleMaster.GetRuleTemplate<rwBase, rwBuzzSaw>();
			if (ruleTemplate != null)
			{
				ruleTemplate.InteractCollisionEnter(baseObj, this, col);
			}
		}
	}

	public override void SubObjectCollisionStay(rwBase baseObj, Collision col)
	{
		if (baseObj.HasContainedType<rwPlayer>())
		{
			rwRuleTemplate<rwPlayer, rwBuzzSaw> ruleTemplate = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayer, rwBuzzSaw>();
			if (ruleTemplate != null)
			{
				ruleTemplate.InteractCollisionStay(baseObj.GetContainedObject<rwPlayer>(), this, col);
			}
		}
		else
		{
			rwRuleTemplate<rwBase, rwBuzzSaw> ruleTemplate = rwGlobal.RuleMaster.GetRuleTemplate<rwBase, rwBuzzSaw>();
			if (ruleTemplate != null)
			{
				ruleTemplate.InteractCollisionStay(baseObj, this, col);
			}
		}
	}
}
