/*
 * A deadly fence between two laser nodes. Each frame it draws a three-point line from node A
 * through a midpoint to node B. It raycasts along every height in lineOffsets and kills any living
 * player a ray crosses. A hit moves the midpoint to where the player is heading, and it then eases
 * back to the real center, bending the drawn laser. The node setters place and pin the nodes.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwLaserFence : rwBase
{
	public rwLaserNode nodeA;
	public rwLaserNode nodeB;
	public LineRenderer laserRenderer;
	public float lineRendererOffset;
	public List<float> lineOffsets = new List<float>();
	/// <summary>
	/// Zero marks "not yet placed", so the first update snaps the midpoint to the center.
	/// </summary>
	Vector3 midpoint = Vector3.zero;

	[Range(0.0f,2.0f)]
	[Tooltip("How quickly a zap point returns to center")]
	public float zapPointLerp = 0.4f;

	[Tooltip("multiplier applied to palyer velocity when they hit the fence (to make it look like they zapped the position the player WOULD have been at")]
	public float lookAheadZap = 3.0f;

	void Update ()
	{
		UpdateFence();
	}

	protected virtual void UpdateFence()
	{
		Vector3 nodeAPos = nodeA.transform.position + nodeA.transform.up * lineRendererOffset;
		Vector3 nodeBPos = nodeB.transform.position + nodeB.transform.up * lineRendererOffset;
		Vector3 mpTarget = nodeAPos + (nodeBPos - nodeAPos) * 0.5f;

		if(midpoint == Vector3.zero)
		{
			midpoint = mpTarget;
		}
		else
		{
			// The fraction applies per frame, not per second, and Lerp clamps it to 1; 0.4 closes
			// 40% of the remaining gap each frame.
			midpoint = Vector3.Lerp(midpoint, mpTarget, zapPointLerp);
		}

		// Assumes the renderer has at least three positions.
		laserRenderer.SetPosition(0, nodeAPos);
		laserRenderer.SetPosition(1, midpoint);
		laserRenderer.SetPosition(2, nodeBPos);

		for (int i = 0; i < lineOffsets.Count; i++)
		{
			Vector3 nodeAOffset = nodeA.transform.up * lineOffsets[i];
			Vector3 nodeBOffset =  nodeB.transform.up * lineOffsets[i];
			Vector3 direction = (nodeB.transform.position + nodeBOffset) - (nodeA.transform.position + nodeAOffset);

			// RaycastAll reports every collider along the segment, so one ray can hit several
			// players, and a player crossed by several offset rays is hit once per ray.
			RaycastHit[] hit = Physics.RaycastAll(nodeA.transform.position + nodeAOffset, direction.normalized, direction.magnitude);

			for (int j = 0; j < hit.Length; j++)
			{
				rwBase affectedBase = hit[j].collider.gameObject.GetComponent<rwBase>();
				if (affectedBase)
				{
					DealFenceHitTo(affectedBase);
				}
			}
		}
	}

	public virtual void DealFenceHitTo(rwBase baseObj)
	{
		if (baseObj.HasContainedType<rwPlayer>())
		{
			rwPlayer player = baseObj.GetContainedObject<rwPlayer>();
			
			// Only living players are zapped, so dead ones do not keep moving the midpoint.
			if (player.characterHealth > 0.0f)
			{
				// With velocity (5, 0, 0), DeltaTime 0.02 and lookAheadZap 3, the midpoint lands
				// 0.3 units ahead of the player.
				midpoint = player.transform.position + (player.PlayerVelocity * (DeltaTime * lookAheadZap));

				player.TakeDamage(10000.0f, this, true);
			}
		}
	}

    public void SetNodeALocation(Vector3 pos)
    {
        nodeA.transform.position = pos;
        // Records the placement as the spawn location and freezes the node there.
        nodeA.SetSpawnLocation(pos);
        nodeA.SetImmoveable(true);
    }

    public void SetNodeBLocation(Vector3 pos)
    {
        nodeB.transform.position = pos;
        nodeB.SetSpawnLocation(pos);
        nodeB.SetImmoveable(true);
    }

    public override rwDamageType DamageDealType
	{
		get
		{
			return rwDamageType.LASER_FENCE;
		}
	}
}
