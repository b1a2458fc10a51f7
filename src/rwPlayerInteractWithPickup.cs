/*
 * Implements the pickup action: when the player holds an item, the interaction goes to that item's
 * rwPickup component; otherwise ThrowItem is called on the player.
 */
using UnityEngine;
using FullInspector;

public class rwPlayerInteractWithPickup : rwPlayerAction
{
	void Start() {
		actionName = "rwPlayerInteractWithPickup";
	}

	public override void Register()
	{
		base.Register ();
	}

	public override void Perform(rwPlayer player)
	{ 
		if(player.HasItem())
		{
			Transform item = player.GetItem();
			rwPickup pickup = item.gameObject.GetComponentInChildren<rwPickup>();
			if(pickup != null)
			{
				pickup.OnPlayerInteract(player);
			}
		}
		else
		{
			player.ThrowItem();
		}
	}
}
