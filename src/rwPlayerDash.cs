/*
 * Implements the dash ability. Perform starts the duration and fetches the player's dash rule. On
 * each physics step, FixedUpdate applies that rule along dashDir until the duration ends, then
 * starts the cooldown and clears the acting player.
 */
using UnityEngine;
using FullInspector;

public class rwPlayerDash : rwPlayerAction
{
	rwRuleTemplate<rwPlayerDash, rwPlayer> dashRule;
	Vector3 dashDir = Vector3.zero;
	
	public void OverrideDashDirection(Vector3 newDash)
	{
		dashDir = newDash;
	}

	private void Start()
	{
		actionName = this.GetType ().ToString ();
	}

	public override void Register()
	{
		base.Register ();
	}

	void FixedUpdate()
	{
		if(CanAct() && actingOn != null && dashRule != null)
		{
			dashRule.Interact(this, actingOn, dashDir);
		}
		else if(actingOn != null)
		{
			BeginCooldown();
			actingOn = null;
		}
		DecCounters (rwPersistanceManager.Global ().FixedDeltaTime);
	}
	
	public override void Perform(rwPlayer player)
	{
		if(!CanUse ())
		{
			return;
		}
		actingOn = player;
		
		if (actingOn != null)
		{
			// Defaults to the avatar's facing direction; OverrideDashDirection can replace it
			// after this call.
			dashDir = player.avatar.transform.forward;

			BeginAction ();
			player.RecalculateMods ();
			player.PlayClip (rwCueName.BOT_DASH, 0);
			player.IncrementEvent (rwEventType.DASH);
			
			dashRule = actingOn.ruleMaster.GetRuleTemplate<rwPlayerDash, rwPlayer> ();
			if(dashRule != null)
			{
				player.SetAnimationFlag("dash", true);
			}
		}
	}
}
