/*
 * Sends objects that enter a portal's trigger out through its first exit portal. The exit portal
 * teleports the object to itself, clamps its impulse and adds a vertical kick. It also records the
 * object in toExpell, so the trigger enter caused by arriving there is ignored once rather than
 * sending the object on again.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwPortal : rwCharacter {
	public List<rwPortal> portalExits;

	public Animator pipeAnimator;
	public string pipeTrigger = "burp";

	public float expelForceMultiplier = 1.1f;
	public float minExpelForce = 10f;
	public float maxExpelForce = 20f;
	public float expelVertComponent = 2f;

	List<rwBase> toExpell = new List<rwBase>();

	// Use this for initialization
	void Start () {
		AddContainedObject(this);
		GetReferences ();
	}
	
	rwPortal GetExitPortal() {
		return portalExits[0];
	}

	void ExpellFromPortal(rwBase expellObj) {
		if(!toExpell.Contains(expellObj)) {
			toExpell.Add(expellObj);
		}
		expellObj.Teleport(transform.position);
		if (expellObj.PhysicsController) {
			Vector3 forceVec = expellObj.PhysicsController.actingRigidbody.velocity * expelForceMultiplier;
		
			// mag is force per unit of mass. With mass 2 and speed 4, forceVec has magnitude 4.4
			// and mag is 2.2, below 10, so forceVec is rescaled to magnitude 20 before y gains 4.
			float mag = forceVec.magnitude / expellObj.PhysicsController.GetMass();
			if (mag < minExpelForce) {
				forceVec = forceVec.normalized * minExpelForce * expellObj.PhysicsController.GetMass();
			}
			else if (mag > maxExpelForce) {
				forceVec = forceVec.normalized * maxExpelForce * expellObj.PhysicsController.GetMass();
			}

			forceVec.y += expelVertComponent * expellObj.PhysicsController.GetMass();
			expellObj.AddForce(forceVec, ForceMode.Impulse);
		}

		if (expellObj.HasContainedType<rwPlayer> ()) {
			expellObj.GetContainedObject<rwPlayer> ().IncrementEvent (rwEventType.PORTAL_USED);
		}

		if (pipeAnimator) {
			pipeAnimator.SetTrigger(pipeTrigger);
		}
	}

	void OnTriggerEnter(Collider col) {
		rwBase colisionBase = col.gameObject.GetComponent<rwBase>();
		if (colisionBase == null || toExpell.Contains(colisionBase) || colisionBase.HasContainedType<rwSurface>() 
			|| colisionBase.HasContainedType<rwAttachmentBase> ()) {
			if(colisionBase) {
				toExpell.Remove(colisionBase);
			}
			return;
		}
		GetExitPortal().ExpellFromPortal(colisionBase);
	}
}
