/*
 * A timed bomb attachment: it counts bombTimer down, then spawns the named explosion credited to
 * its carrier and destroys itself. Attaching switches its own collider and rigidbody off so it
 * rides its attach point. Unattaching restores physics and clears constraints and velocity, so it
 * drops from rest.
 */
using UnityEngine;

public class rwBombAttachement : rwAttachmentBase
{
	public float bombTimer;
	public float bombDamage;
	public string explosionName;

	public Collider bombCollider;
	public Rigidbody bombRB;

	// Use this for initialization
	void Start()
	{
		GetReferences();
	}

	// Update is called once per frame
	void Update()
	{
		// This Update replaces the base one, so the base AttachmentUpdate does not run here.
		bombTimer -= DeltaTime;

		if (bombTimer <= 0.0f)
		{
			var etGO = rwStaticLoading.SpawnItem(explosionName, transform.position, transform.rotation);
			rwExplosion exp = etGO.GetComponentInChildren<rwExplosion>();
			if (exp)
			{
				exp.SetOriginator(attachedObject);
			}
			DestroySelf();
		}
	}

	public override void AttachToObject(rwCharacter obj)
	{
		// Physics is disabled before the base attach moves the bomb onto the attach point.
		bombCollider.enabled = false;
		bombRB.isKinematic = true;
		bombRB.useGravity = false;
		bombRB.detectCollisions = false;
		base.AttachToObject(obj);
	}

	public override GameObject UnattachFromObject()
	{
		var returnObj = base.UnattachFromObject();

		bombRB.WakeUp();
		bombRB.detectCollisions = true;
		bombRB.isKinematic = false;
		bombRB.useGravity = true;
		bombRB.constraints = RigidbodyConstraints.None;
		bombCollider.enabled = true;
		bombRB.velocity = Vector3.zero;

		return returnObj;
	}
}
