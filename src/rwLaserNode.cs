/*
 * A fence post: GetHeight gives its collider's world bounds height, and SetImmoveable freezes or
 * frees every position and rotation axis of its rigidbody.
 */
using UnityEngine;

public class rwLaserNode : rwCharacter
{
	public float GetHeight()
	{
		return GetComponent<Collider>().bounds.size.y;
	}

	public void SetImmoveable(bool bValue)
	{
		Rigidbody physBody = null;
		// Uses the physics controller's rigidbody when present, otherwise this object's own
		// Rigidbody.
		if (!physicsController || !physicsController.actingRigidbody)
		{
			physBody = GetComponent<Rigidbody>();
		}
		else
		{
			physBody = physicsController.actingRigidbody;
		}

		if (bValue)
		{
			physBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
		}
		else
		{
			physBody.constraints = RigidbodyConstraints.None;
		}
	}
}
