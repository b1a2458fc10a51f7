/*
 * A place objects are spawned at, driven by its rwSpawnController through UpdateFunc. Objects
 * are queued with their callbacks; once the cooldown has run out, UpdateFunc spawns the next one
 * and restarts the cooldown (a Spawn that returns null is not ready yet and is tried again next
 * frame). The base Spawn places the queued prefab at this point from the item pool. When choosing
 * between points, a lower PriorityFor value wins, then the shorter queue, then the point unused
 * for longer.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwSpawnPoint : MonoBehaviour
{
    [Tooltip("Lower values are preferred when several points can spawn an object")]
    public int priority = 1;
    public float minCooldown = 1f;
    public rwSpawnController parentController;

    protected float cooldownTimer;
    protected float timeSinceLastUse;
    protected Queue<GameObject> spawnQueue = new Queue<GameObject>();
    protected Queue<rwSpawnController.SpawnCallback> callbackQueue = new Queue<rwSpawnController.SpawnCallback>();

    public int SpawnQueueLength { get { return spawnQueue.Count; } }

    public bool IsFree { get { return isActiveAndEnabled; } }

    public void SetParentController(rwSpawnController controller)
    {
        parentController = controller;
    }

    public void Enqueue(GameObject prefab, rwSpawnController.SpawnCallback callback)
    {
        spawnQueue.Enqueue(prefab);
        callbackQueue.Enqueue(callback);
    }

    public virtual void UpdateFunc()
    {
        timeSinceLastUse += rwGameTime.DeltaTime;

        if (cooldownTimer > 0f)
        {
            cooldownTimer -= rwGameTime.DeltaTime;
            return;
        }

        if (SpawnQueueLength > 0 && Spawn() != null)
        {
            cooldownTimer = minCooldown;
            timeSinceLastUse = 0f;
        }
    }

    protected virtual GameObject Spawn()
    {
        GameObject prefab = spawnQueue.Dequeue();
        rwSpawnController.SpawnCallback callback = callbackQueue.Dequeue();

        GameObject spawned = rwStaticLoading.InstantiateInPool(rwPoolType.ITEMS, prefab, transform.position, transform.rotation, null);
        rwBase spawnedBase = spawned.GetComponent<rwBase>();
        if (spawnedBase)
        {
            spawnedBase.OnSpawn();
            spawnedBase.SetSpawnLocation(transform.position);
        }

        if (callback != null)
        {
            callback(spawned);
        }
        return spawned;
    }

    public virtual bool CanSpawn(GameObject prefab)
    {
        return true;
    }

    public virtual int PriorityFor(GameObject prefabCheck, int objID = -1)
    {
        return priority;
    }

    public bool IsBetterCandidate(rwSpawnPoint other, GameObject prefab, int objID)
    {
        int myPriority = PriorityFor(prefab, objID);
        int otherPriority = other.PriorityFor(prefab, objID);
        if (myPriority != otherPriority)
        {
            return myPriority < otherPriority;
        }
        if (SpawnQueueLength != other.SpawnQueueLength)
        {
            return SpawnQueueLength < other.SpawnQueueLength;
        }
        return timeSinceLastUse > other.timeSinceLastUse;
    }
}
