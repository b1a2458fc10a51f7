/*
 * When the player is holding an item, finds an rwPickup on that item or its children and tells it
 * the player has stopped interacting; nothing happens without an item.
 */
using UnityEngine;

public class rwPlayerStopInteractingWithPickup : rwPlayerAction {
    void Start()
    {
        actionName = "rwPlayerStopInteractingWithPickup";
    }

    public override void Register()
    {
        base.Register();
    }

    public override void Perform(rwPlayer player) {
        if(player.HasItem())
        {
            Transform item = player.GetItem();
            rwPickup pickup = item.gameObject.GetComponentInChildren<rwPickup>();
            if(pickup != null)
            {
                pickup.OnPlayerStopInteract(player);
            }
        }
    }
}
