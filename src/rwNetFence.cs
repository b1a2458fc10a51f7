/*
 * Extends the laser fence with a box net stretched between the nodes, refreshed in both Update and
 * FixedUpdate. Start records the box's depth and disables its collider so the net itself does not
 * collide.
 */
using UnityEngine;

public class rwNetFence : rwLaserFence
{
	public GameObject boxNet;
	float boxSize;
	public float boxVerticalOffset;

	// Use this for initialization
	void Start ()
	{
		if (boxNet)
		{
			Collider boxCol = boxNet.GetComponent<Collider>();
			if (boxCol)
			{
				boxSize = boxCol.bounds.size.z;
				boxCol.enabled = false;
			}
		}
	}

	private void FixedUpdate()
	{
		UpdateFence();
	}

	protected override void UpdateFence()
	{
		base.UpdateFence();

		Vector3 difference = nodeB.transform.position - nodeA.transform.position;
		Vector3 tranformPosition = nodeA.transform.position + difference * 0.5f;
		boxNet.transform.position = tranformPosition + nodeA.transform.up * boxVerticalOffset;
		boxNet.transform.forward = difference.normalized;
		boxNet.transform.up = nodeA.transform.up;
		boxNet.transform.right = Vector3.Cross(difference.normalized, nodeA.transform.up);

		float distance = difference.magnitude;

		// The box is rescaled only when its length changes; a depth of 2 with nodes 10 apart gives
		// z scale 5, and x is fixed at 0.1.
		if (boxSize * boxNet.transform.localScale.z != distance)
		{
			Vector3 boxNetNewSize = boxNet.transform.localScale;
			boxNetNewSize.z = distance / boxSize;
			boxNetNewSize.x = 0.1f;
			boxNet.transform.localScale = boxNetNewSize;
		}
	}
}
