/*
 * Turns this object into a pickup. When an object whose rwBase holds a player bumps into it, it
 * spawns the named explosion at its own position and destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider), typeof(Rigidbody))]
public class rwCollectible : rwBase
{
    private bool hasBeenCollected;
    public string explosionName = "tideexplosion";

    private void OnCollisionEnter(Collision col)
    {
        rwBase otherBase = col.gameObject.GetComponent<rwBase>();

        // The hasBeenCollected flag blocks a second collection if another player collision arrives
        // before the object is gone.
        if(otherBase != null && otherBase.HasContainedType<rwPlayer>() && !hasBeenCollected)
        {
            OnCollect(otherBase.GetContainedObject<rwPlayer>());
        }
    }

    override protected void OnStart()
    { }

	protected virtual void OnCollect(rwCharacter collector)
    {
        hasBeenCollected = true;

        rwGameMode.Instance.SpawnController.SpawnItemAtPosition(explosionName, transform.position, false);

        DestroySelf();
    }
}
