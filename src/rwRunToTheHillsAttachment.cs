/*
 * Keeps the attachment facing the carrying ball's horizontal direction of travel, after caching
 * the ball on the first update.
 */
using UnityEngine;

public class rwRunToTheHillsAttachment : rwAttachmentBase
{
	rwBall ballObj;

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
		}
		else
		{
			Vector3 lookAt = ballObj.PhysicsController.actingRigidbody.velocity;
			// Zeroing y keeps the attachment level whatever the ball's vertical speed.
			lookAt.y = 0.0f;

			transform.LookAt(transform.position + lookAt);
		}
	}

	public override GameObject UnattachFromObject()
	{
		ballObj = null;
		return base.UnattachFromObject();
	}
}
