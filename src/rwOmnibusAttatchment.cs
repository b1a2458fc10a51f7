/*
 * A speed boost for players. Attaching makes the player throw their held item upward, blocks
 * pickups and sets a minimum move magnitude of 1. While input is not fully restricted, the speed
 * mod climbs toward maxSpeedMod. Unattaching restores the player's pickup and movement settings.
 */
using UnityEngine;

public class rwOmnibusAttatchment : rwAttachmentBase
{
	rwPlayer playerParent;

	public float maxSpeedMod = 3.0f;
	public float speedModRateGain = 0.1f;

	[Tooltip("Force at which a player will throw off an item when Ombnibus is applied to it")]
	public float playerItemTossStrength = 10.0f;

	float currentMod = 1.0f;

	public override void AttachToObject(rwCharacter obj)
	{
		playerParent = obj as rwPlayer;

		if (playerParent)
		{
			transform.rotation = playerParent.avatar.transform.rotation;
			playerParent.Drop(Vector3.up * playerItemTossStrength, false);
			playerParent.SetCanPickup(false);
			playerParent.SetMinMoveMag(1.0f);
		}

		base.AttachToObject(obj);
	}

	public override GameObject UnattachFromObject()
	{
		ResetAttachment();

		// Read again from attachedObject before the base unattach clears it.
		playerParent = attachedObject as rwPlayer;

		if(playerParent)
		{
			playerParent.SetCanPickup(true);
			playerParent.ResetMinMoveMag();
			playerParent = null;
		}

		return base.UnattachFromObject();
	}

	public override float GetPlayerSpeedMod()
	{
		return currentMod;
	}

    public override void ResetAttachment()
	{
		currentMod = 1.0f;
	}

	protected override void AttachmentUpdate()
	{
		base.AttachmentUpdate();
		if (attachedObject && playerParent && playerParent.GetPersistantPlayer().GetInputRestrictions() != rwInputRestrictions.ALL)
		{
			// Grows per second, not per frame: with a gain of 0.1 the mod goes from 1.0 to the cap
			// of 3.0 in 20 seconds.
			currentMod = Mathf.Min(currentMod + speedModRateGain * DeltaTime, maxSpeedMod);
			attachedObject.RecalculateMods();
		}
		else
		{
			ResetAttachment();
		}
	}

	/// <summary>
	/// Teleport is ignored, so the attachment does not move on its own when teleported.
	/// </summary>
	public override void Teleport(Vector3 newPosition)
	{
		// attaching to player doesn't trigger a true tp
		return;
	}
}
