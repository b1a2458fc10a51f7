/*
 * Turns the attachment to face the carrying ball's motion. The first update after attaching caches
 * the ball and its velocity, and later updates ease the facing toward the current velocity.
 */
using UnityEngine;

public class rwOleYeller : rwAttachmentBase
{
	rwBall ballObj;
	Vector3 lastLookAtDir = Vector3.one;
	float lookAwayLerp = 0.15f;

	private void Update()
	{
		AttachmentUpdate();
	}

	protected override void AttachmentUpdate()
	{
		base.AttachmentUpdate();
		
		if (!ballObj)
		{
			ballObj = attachedObject as rwBall;
			lastLookAtDir = ballObj.PhysicsController.actingRigidbody.velocity;
		}
		else
		{
			// Each frame moves 15% of the way toward the current velocity, and normalizing keeps
			// only the direction.
			lastLookAtDir = Vector3.Lerp(lastLookAtDir, ballObj.PhysicsController.actingRigidbody.velocity, lookAwayLerp).normalized;

			transform.LookAt(transform.position + lastLookAtDir);
		}
	}

	public override GameObject UnattachFromObject()
	{
		ballObj = null;
		return base.UnattachFromObject();
	}
}
