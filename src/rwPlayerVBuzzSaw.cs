/*
 * A player touching a saw drops with an upward push of 10, takes the saw's damage, hears the saw
 * sound and counts SAW_COLLIDED; this happens on first contact and again whenever a lasting
 * contact's normal lines up with the saw's up axis.
 */
using UnityEngine;

public class rwPlayerVBuzzSaw : rwRuleTemplate<rwPlayer, rwBuzzSaw>
{
    public override void InteractCollisionEnter(rwPlayer init, rwBuzzSaw saw, Collision col)
    {
        init.Drop(Vector3.up * 10, false);
        init.TakeDamage(saw.damageToDeal, saw, true);
        rwAudioMaster.PlayClip(rwCueName.BOT_COLLIDE_SAW, saw, 0);
        init.IncrementEvent(rwEventType.SAW_COLLIDED);
    }
	public override void InteractCollisionStay(rwPlayer init, rwBuzzSaw saw, Collision col)
	{
		// if the collision normal equals +- the saw's transform's up vector, the damage will happen.
		if(col.contacts[0].normal == saw.transform.up
			|| -col.contacts[0].normal == saw.transform.up)
		{
	        // Unity's Vector3 equality allows only a tiny tolerance, so the normal must match up
	        // almost exactly.
	        init.Drop(Vector3.up * 10, false);
	        init.TakeDamage(saw.damageToDeal, saw, true);
	        rwAudioMaster.PlayClip(rwCueName.BOT_COLLIDE_SAW, saw, 0);
	        init.IncrementEvent(rwEventType.SAW_COLLIDED);
		}
	}
}
