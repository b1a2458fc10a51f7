/*
 * Fires on getting references: the bullet registers itself, gets a one-off forward velocity change
 * and flies without gravity. Its first collision turns gravity back on. PlayBulletHitVFX spawns
 * the hit effect from the VFX pool.
 */
using UnityEngine;

public class rwBullet : rwBase
{
	public float bulletSpeed;
	public float stunTime;
    public GameObject bulletHitVFXPrefab;
    protected Rigidbody bulletRigidbody;

    // Use this for initialization
    void Start ()
	{
		GetReferences();
	}

    private void OnCollisionEnter(Collision other)
    {
        PhysicsController.actingRigidbody.useGravity = true;
    }

    protected override bool GetReferences(bool bForce = false)
	{
		bool bReturnValue = false;
		if (base.GetReferences(bForce))
		{
			bReturnValue = true;
			AddContainedObject<rwBullet>(this);
			// VelocityChange ignores mass, so a bulletSpeed of 30 gives 30 units per second
			// forward at once.
			AddForce(transform.forward * bulletSpeed, ForceMode.VelocityChange);
			PhysicsController.actingRigidbody.useGravity = false;
		}
		return bReturnValue;
    }

    public void PlayBulletHitVFX()
    {
        rwStaticLoading.InstantiateInPool(rwPoolType.VFX, bulletHitVFXPrefab, transform.position, transform.rotation, null);
    }
}
