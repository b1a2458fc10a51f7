/*
 * Spawn point that accepts only ball prefabs and releases queued balls one at a time. UpdateFunc
 * waits out the cooldown and then a per-ball delay before calling Spawn. Spawn takes a pooled
 * ball, raises it to a free drop bot's arc height if one exists, runs the spawn callbacks, and
 * hands the ball to the bot to carry in at an angle to the camera.
 */
using UnityEngine;

public class rwBallSpawnPoint : rwSpawnPoint
{
    public float spawnDelay;
    /// <summary>
    /// Starts at zero and is reset to spawnDelay after each spawn, so the first ball leaves one
    /// frame after its cooldown ends.
    /// </summary>
    float spawnDelayCur;
    public float maxAngleDeviance = 20.0f;
    public float baseAngleFromCamera = 90.0f;

    public int ballID = -1;

    public override bool CanSpawn(GameObject prefab)
    {
        return prefab.GetComponent<rwBall>() != null;
    }

    public override void UpdateFunc()
    {
        timeSinceLastUse += rwGameTime.DeltaTime;

        // Time between spawns is about minCooldown plus spawnDelay: with 1 and 0.5, queued balls
        // leave roughly every 1.5 seconds.
        if(cooldownTimer <= 0 && SpawnQueueLength > 0)
        {
            if (spawnDelayCur >= 0.0f)
            {
                spawnDelayCur -= rwGameTime.DeltaTime;
            }
            else
            {
                Spawn();
                cooldownTimer = minCooldown;
                timeSinceLastUse = 0;
            }
        }
        else if(cooldownTimer >= 0)
        {
            cooldownTimer -= rwGameTime.DeltaTime;
        }
    }

    public override int PriorityFor(GameObject prefabCheck, int objID = -1)
    {
        // Returns 0 for the ball this point spawned last; any other object, or any object before
        // the first spawn, gets the configured priority.
        if (objID == ballID && ballID >= 0)
        {
            return 0;
        }
        return priority;
    }

    protected override GameObject Spawn()
    {
        // Determine Y Height
        // Not our fanciest of code, since we get this component again in a bit.
        // Essesntially, we want to tell the drop bot we just got it's height, so that when we do our thing, it knows about us
        rwSpawnDropBot dropBot = parentController.GetFreeDropBot();
        float spawnHeight = dropBot == null ? 0 : dropBot.ArcHeight();

        // Spawn the Ball
        GameObject newItem = rwStaticLoading.InstantiateInPool(rwPoolType.BALLS, spawnQueue.Dequeue(), transform.position + Vector3.up * spawnHeight, transform.rotation, null);
        rwBase newItemBase = newItem.GetComponent<rwBase>();
        rwBall newBall = newItem.GetComponent<rwBall>();

        // Setup item material
        if (newBall)
        {
            newBall.ballAppearance = rwGameMode.Instance.SpawnController.ball_default_skin;
        }
        // Setup Drop After Spawn
        if (dropBot)
        {
            // Get rid of spawn effect
            newItemBase.spawnEffect = null;
        }

        // Call spawn callbacks
        if (newItemBase)
        {
            newItemBase.OnSpawn();
        }

        // If we have a queued callback, do that now too
        rwSpawnController.SpawnCallback callback = callbackQueue.Dequeue();
        if (callback != null)
        {
            callback(newItem);
        }

        newBall.OnSpawn();
        ballID = newBall.BallID;

        // Begin Drop After Spawn
        if (dropBot)
        {
            // Initial Rotation = Camera rotation perpendicular to camera rotation
            Vector3 initialRotation = rwCamera.MainCamera.transform.rotation.eulerAngles;
            // Yaw is the camera's yaw, offset by baseAngleFromCamera plus or minus up to
            // maxAngleDeviance on a random side: camera yaw 30, base 90 and a deviation of +10
            // give 130 or -70.
            initialRotation.y += (baseAngleFromCamera + Random.Range(-maxAngleDeviance, maxAngleDeviance)) * (Random.Range(0, 2) == 1 ? -1 : 1);
            initialRotation.x = 0;
            initialRotation.z = 0;

            Quaternion finalDesiredRotation = Quaternion.Euler(initialRotation);

            // Setup drop bot to drop item that we just created
            dropBot.StartDrop(newItemBase, transform.position, finalDesiredRotation);
        }
        
        // The recorded spawn location is the point itself, not the raised drop height.
        newBall.SetSpawnLocation(transform.position);
        spawnDelayCur = spawnDelay;
        return newItem;
    }
}
