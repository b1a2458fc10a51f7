/*
 * Pushes anything with an rwBase and a physics controller while it is inside this trigger, both on
 * entry and on every physics step it stays. The push is an acceleration, so it ignores mass. It
 * combines an upward part, verticalPushForce, with a part along the object's own horizontal
 * facing, horizontalPushForce.
 */
using UnityEngine;

public class rwAirVent : rwCharacter
{
	public float verticalPushForce;
	public float horizontalPushForce = 3.0f;

	// Use this for initialization
	void Start()
	{
		AddContainedObject<rwAirVent>(this);
		GetReferences();
	}

	private void OnTriggerEnter(Collider col)
	{
		rwBase affectedBase = col.gameObject.GetComponent<rwBase>();
		if (affectedBase == null || affectedBase.PhysicsController == null)
		{
			return;
		}

		// Projecting forward onto the ground plane and normalizing gives a tilted object the full
		// horizontal push, e.g. forward (0, 0.6, 0.8) becomes (0, 0, 1).
		Vector3 launchDir = Vector3.ProjectOnPlane(affectedBase.transform.forward, Vector3.up).normalized;
		affectedBase.AddForce(Vector3.up * verticalPushForce + launchDir * horizontalPushForce, ForceMode.Acceleration);
	}

	private void OnTriggerStay(Collider col)
	{
		rwBase affectedBase = col.gameObject.GetComponent<rwBase>();
		if (affectedBase == null || !affectedBase.HasPhysicsController)
		{
			return;
		}

		Vector3 launchDir = Vector3.ProjectOnPlane(affectedBase.transform.forward, Vector3.up).normalized;
		affectedBase.AddForce(Vector3.up * verticalPushForce + launchDir * horizontalPushForce, ForceMode.Acceleration);
	}
}
