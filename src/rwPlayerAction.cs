/*
 * Base class for timed player abilities. BeginAction starts a duration countdown, the end of that
 * countdown starts a cooldown, and DecCounters advances both. Register ties duration and cooldown
 * to the player's board under the class name, so board changes update these fields.
 */
using UnityEngine;
using FullInspector;
using FullSerializer;

public class rwPlayerAction : MonoBehaviour
{
	public string actionName = "rwPlayerAction";
	public float duration = 1.0f;
	public float cooldown = 1.0f;
	protected float durationCounter;
	protected float cooldownCounter;
	protected rwPlayer actingOn;
	/// <summary>
	/// Guards Register so repeated calls do not stack another pair of board listeners.
	/// </summary>
	protected bool hasRegistered = false;

	public void SetPlayer(rwPlayer acting)
	{
		actingOn = acting;
	}

	public void DurationChanged(object dur)
	{
		duration = (float)dur;
	}

	public void CooldownChanged(object dur)
	{
		cooldown = (float)dur;
	}

	private void Start()
	{
		actionName = this.GetType ().ToString ();
	}

	public virtual void Register()
	{
		if(hasRegistered)
		{
			return;
		}
		if(actingOn != null && actingOn.board != null)
		{
			// InitValue calls DurationChanged at once, so a value already on the board replaces
			// the inspector default.
			actingOn.board.InitValue<float>(this.GetType ().ToString () + "_duration", duration, DurationChanged);
			actingOn.board.InitValue<float>(this.GetType ().ToString () + "_cooldown", cooldown, CooldownChanged);
			hasRegistered = true;
		}
	}

	public virtual void UnRegister()
	{
		actingOn.board.RemCallback<float>(this.GetType ().ToString () + "_duration", duration, DurationChanged);
		actingOn.board.RemCallback<float>(this.GetType ().ToString () + "_cooldown", cooldown, CooldownChanged);
		hasRegistered = false;
	}

	public void BeginCooldown()
	{
		durationCounter = -1.0f;
		cooldownCounter = cooldown;
	}

	public void BeginAction()
	{
		durationCounter = duration;
		cooldownCounter = -1.0f;
	}
	
	public void DecCounters(float deltaTime)
	{
		if(durationCounter >= 0.0f)
		{
			durationCounter -= deltaTime;
			if(durationCounter <= 0.0f)
			{
				// Time left over past the end of the duration is carried into the cooldown. With
				// 0.1 remaining and a 0.3 step, the counter reaches -0.2, the cooldown restarts at
				// its full value, and 0.2 is taken from it at once.
				deltaTime = -durationCounter;
				BeginCooldown ();
			}
		}
		if(cooldownCounter >= 0.0f)
		{	
			cooldownCounter -= deltaTime;
		}
	}
	
	public virtual bool CanAct()
	{
		return durationCounter >= 0.0f;
	}

	public virtual bool CanUse()
	{
		return durationCounter <= 0.0f && cooldownCounter <= 0.0f;
	}
	
	public bool IsInUse()
	{
		return durationCounter > 0.0f && actingOn != null;
	}
	
	public virtual void Perform(rwPlayer player)
	{
		Debug.Log ("Perform Unimplemented");
	}

	public virtual void Cancel()
	{
		BeginCooldown ();
	}
}
