/*
 * Grows a tossed container from zero scale while it carries a freshly pooled object. Set
 * instantiates the object, parents it at the container's origin, freezes its rigidbodies and
 * throws the container with an impulse. Update scales the container up over durationMax. When time
 * runs out it unparents the object, restores its physics, passes on the container's motion and
 * destroys the container.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwSpawnEffectContainer : rwBase 
{
    public AnimationCurve growthCurve;
    private Rigidbody body;
    public bool bActive;
    public float durationCurrent;
    public float durationMax = 0.8f;
    public float startScale = 0.1f;
    public float tossStrength = 60f;
    private GameObject spawnedObj;
    private rwBase spawnedBase;
    protected Vector3 originalScale = Vector3.one;

    /// <summary>
    /// Filled in step with containedRestraints, so index i of each refers to the same body and its
    /// saved constraints.
    /// </summary>
    public List<Rigidbody> containedRigidbodies = new List<Rigidbody>();
    public List<RigidbodyConstraints> containedRestraints = new List<RigidbodyConstraints>();

    private void Start()
    {
        GetReferences(false);
    }

    private void Update()
    {
        if (bActive)
        {
            durationCurrent += rwGameTime.DeltaTime;
            // The fraction is capped at 1 before the curve is applied. Without a curve, growth is
            // linear, so at 0.4 s of 0.8 s the scale is half the original.
            var percentage = growthCurve != null ? growthCurve.Evaluate(Mathf.Min(durationCurrent / durationMax, 1f)) : Mathf.Min(durationCurrent / durationMax, 1f);
            gameObject.transform.localScale =
                new Vector3(originalScale.x * percentage, originalScale.y * percentage, originalScale.z * percentage);

            if (durationCurrent >= durationMax)
            {
                bActive = false;
                // The object is released only if it is still parented here. The container is
                // destroyed in either case.
                if(spawnedObj.transform.parent == transform)
                {
                    Debug.LogFormat("Spawn Effect Container complete for {0}", spawnedObj.name);
                    spawnedObj.transform.SetParent(null, true);
                    SetSpawnLocation(spawnedBase.transform.position);

                    EnableRigidbodies();
                    // Gives the released object the container's velocity divided by the
                    // container's mass, as a velocity change.
                    spawnedBase.AddForce(PhysicsController.Velocity / PhysicsController.GetMass(), ForceMode.VelocityChange);
                }
                Destroy(gameObject);
            }
        }
    }

    protected virtual void GatherAndDisableRigidbodies()
    {
        Rigidbody[] childRigidbodies = spawnedObj.GetComponentsInChildren<Rigidbody>();
        for(int i = 0; i < childRigidbodies.Length; i++)
        {
            containedRigidbodies.Add(childRigidbodies[i]);
            containedRestraints.Add(childRigidbodies[i].constraints);
        }

        for (int i = 0; i < containedRigidbodies.Count; i++)
        {
            containedRigidbodies[i].detectCollisions = false;
            containedRigidbodies[i].useGravity = false;
            // Constraints are frozen while carried, and EnableRigidbodies puts back the saved
            // values.
            containedRigidbodies[i].constraints = RigidbodyConstraints.FreezeAll;
        }
    }

    protected virtual void EnableRigidbodies()
    {
        for (int i = 0; i < containedRigidbodies.Count; i++)
        {
            containedRigidbodies[i].detectCollisions = true;
            containedRigidbodies[i].useGravity = true;
            containedRigidbodies[i].constraints = containedRestraints[i];
        }
    }

    public virtual void Set(GameObject obj, Quaternion rot)
    {
        bActive = true;

        OnSpawn();
        // Keeps the prefab's pitch and roll but takes yaw from rot.
        Vector3 newRotVec = new Vector3(obj.transform.rotation.eulerAngles.x, rot.eulerAngles.y, obj.transform.rotation.eulerAngles.z);
        Quaternion desiredDropOrientation = Quaternion.Euler(newRotVec);
        spawnedObj = rwStaticLoading.InstantiateInPool(rwPoolType.ITEMS, obj, Vector3.zero, obj.transform.rotation, null);
        // Parents without keeping world position, so the object sits at the container's local
        // origin.
        spawnedObj.transform.SetParent(gameObject.transform, false);
        spawnedObj.SetActive(true);
        spawnedBase = spawnedObj.GetComponent<rwBase>();
        if (!spawnedBase) spawnedBase = spawnedObj.GetComponentInChildren<rwBase>();
        spawnedBase.OnSpawn();
        GatherAndDisableRigidbodies();
        

        gameObject.transform.rotation = desiredDropOrientation;

        // The toss direction is rot's forward plus straight up, so launches rise at about 45
        // degrees before scaling by tossStrength.
        AddForce(((rot * Vector3.forward) + Vector3.up) * tossStrength, ForceMode.Impulse);
    }

    public GameObject GetSpawnedObject()
    {
        return spawnedObj;
    }
}
