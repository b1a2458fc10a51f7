/*
 * Owns the scene's spawn points and routes spawn requests to them. It drives each point's
 * per-frame UpdateFunc, so queued spawns only advance while this controller updates. Generic
 * objects and balls go to the eligible free point that wins IsBetterCandidate. Players go only to
 * player points that accept their ID or team. Items can also be spawned directly at a position, on
 * a random surface point, or tossed from a player, and it keeps a pool of reusable drop bots that
 * grows as needed.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class rwSpawnController : MonoBehaviour
{
    public rwScoreKeep scoreKeep;
    public rwSpawnSurface spawnSurface;
	public List<rwSpawnPoint> spawnPoints;

    public GameObject spawnEffectContainerPrefab;
    public GameObject spawnBotPrefab;
    /// <summary>
    /// Pool of drop bots. GetFreeDropBot reuses the first free one and adds new instances here.
    /// </summary>
    public List<rwSpawnDropBot> reusableDropBots;
    /// <summary>
    /// Holds points removed by DisableSpawnPoints until RevertDisabledSpawnPoints puts them back.
    /// </summary>
    public List<rwSpawnPoint> disabledSpawnPoints = new List<rwSpawnPoint>();

    public float offSurfaceSpawnDistance = 5f;

    public string ball_default_skin = "ball_normal";

    private void Start()
    {
        // Child points are collected only when none were assigned in the inspector.
        if(spawnPoints.Count == 0)
            LoadSpawnPoints();
        for(int i = 0; i < spawnPoints.Count; i++)
            spawnPoints[i].SetParentController(this);
    }

    private void Update()
    {
        for(int i = 0; i < spawnPoints.Count; i++)
        {
            spawnPoints[i].UpdateFunc();
        }
    }

    private void LoadSpawnPoints()
    {
        // A local array shadows the field, so this.spawnPoints is needed below. Setting the
        // controller by index assumes the list started empty, as both callers ensure.
        rwSpawnPoint[] spawnPoints = GetComponentsInChildren<rwSpawnPoint>();
        for(int i = 0; i < spawnPoints.Length; i++)
        {
            this.spawnPoints.Add(spawnPoints[i]);
            this.spawnPoints[i].SetParentController(this);
        }
    }

    /// <summary>
    /// Takes the first eligible free point, then replaces it with any later point that
    /// IsBetterCandidate ranks above the current best. List order therefore decides between points
    /// that neither beats. Returns null when no point qualifies.
    /// </summary>
    private rwSpawnPoint FindBestSpawnPoint(GameObject prefab, int objID = -1)
    {
        int bestIndex = -1;
        for(int i = 0; i < spawnPoints.Count; i++)
        {
            if (spawnPoints[i].CanSpawn(prefab) && spawnPoints[i].IsFree)
            {
                if(bestIndex < 0)
                {
                    bestIndex = i;
                }
                else if (bestIndex >= 0 && spawnPoints[i].IsBetterCandidate(spawnPoints[bestIndex], prefab, objID))
                {
                    bestIndex = i;
                }
            }
        }

        if (bestIndex >= 0)
        {
            return spawnPoints[bestIndex];
        }

        return null;
    }

    private rwPlayerSpawnPoint FindBestPlayerSpawnPoint(GameObject prefab, int playerId)
    {
        int bestIndex = -1;

        if(spawnPoints.Count == 0)
        {
            LoadSpawnPoints();
        }
        for (int i = 0; i < spawnPoints.Count; i++)
        {
            rwPlayerSpawnPoint playerSpawn = spawnPoints[i] as rwPlayerSpawnPoint;
            if (playerSpawn != null &&
                playerSpawn.CanPlayerSpawn(prefab, playerId, scoreKeep.GetTeamIndexFromPlayerId(playerId)) &&
                spawnPoints[i].IsFree)
            {
                if (bestIndex < 0)
                {
                    bestIndex = i;
                }
                else if (bestIndex >= 0 && spawnPoints[i].IsBetterCandidate(spawnPoints[bestIndex], prefab, playerId))
                {
                    bestIndex = i;
                }
            }
        }

        if (bestIndex >= 0)
        {
            return spawnPoints[bestIndex] as rwPlayerSpawnPoint;
        }

        return null;
    }

    /// <summary>
    /// With no usable point, the request is logged and dropped, and the callback is never invoked.
    /// </summary>
    public void SpawnObj(GameObject obj, SpawnCallback callback, int objID = -1)
    {
        rwSpawnPoint spawnPoint = FindBestSpawnPoint(obj, objID);
        if(spawnPoint == null)
        {
            Debug.LogError("Could not find spawn point for " + obj.name);
            return;
        }
        spawnPoint.Enqueue(obj, callback);
    }

    /// <summary>
    /// The delay is passed through, and the chosen point counts it down before spawning.
    /// </summary>
    public void SpawnPlayer(GameObject obj, rwPlayerPersistance persist, SpawnCallback callback, float delay = 0)
    {
        rwPlayerSpawnPoint spawnPoint = FindBestPlayerSpawnPoint(obj, persist.PlayerID);
        if (spawnPoint == null)
        {
            Debug.LogError("Could not find spawn point for player " + obj.name + " a.k.a: " + persist.PlayerID + " on team " + persist.CurrentTeamID);
            return;
        }
        spawnPoint.PlayerEnqueue(obj, persist, callback, delay);
    }

    public void SpawnBall(GameObject obj)
    {
       // Balls carry an ID from the score keeper so spawn points can rank candidates per ball.
       SpawnObj(obj, null, rwGameMode.Instance.ScoreKeeper.GetFreeBallID());
    }

    public void SpawnBall(GameObject obj, SpawnCallback callback)
    {
        SpawnObj(obj, callback, rwGameMode.Instance.ScoreKeeper.GetFreeBallID());
    }

    public void SpawnItem(GameObject prefab)
    {
        SpawnObj(prefab, null, -1);
    }

    public GameObject SpawnItemOnSurface(string itemName)
    {
        Vector3 spawnLoc = FindRandomSpawnSurfacePoint(rwStaticLoading.GetItemPrefab(itemName), offSurfaceSpawnDistance);
        GameObject item = rwStaticLoading.SpawnItem(itemName, spawnLoc);
        rwBase base_script = item.GetComponent<rwBase>();
        if (base_script)
            base_script.OnSpawn();

        return item;
    }

    public GameObject SpawnFromPlayer(string itemName, rwPlayer player, int spawnNumberIndex, int spawnMax)
    {
        if(!player.CanSpawnItem())
        {
            Debug.LogWarningFormat("{0} Cant' spawn items right now, {1} will not be spawned", player.name, itemName);
            return null;
        }

        // Spreads several items evenly around the player by yaw. With spawnMax 4 and
        // spawnNumberIndex 1 the yaw is 90 degrees, and index 3 gives 270. The clamp holds yaw
        // within 0 to 360.
        Quaternion spawnOffsetRot = Quaternion.identity;
        float deltaAngle = 360f / spawnMax;
        float yaw = spawnNumberIndex * deltaAngle;
        yaw = Mathf.Clamp(yaw, 0f, 360f);
        spawnOffsetRot.eulerAngles = new Vector3(0f, yaw, 0f);
        // Items start above the player's collider center, raised by twice the bounds' y extent.
        Vector3 spawnLocation = player.GetColliderCenter() + (Vector3.up * player.GetColliderBounds().y * 2f);

        // The spread rotation is applied on top of the player's facing.
        GameObject item = rwStaticLoading.SpawnItemInContainer(itemName, spawnLocation, spawnOffsetRot * player.PlayerRotation, spawnEffectContainerPrefab);

        rwBase base_script = item.GetComponent<rwBase>();
        // The script may sit on a child inside the container.
        if (!base_script) base_script = item.GetComponentInChildren<rwBase>();
        base_script.OnSpawn();


        return item;
    }

    public GameObject SpawnItemAtPosition(string itemName, Vector3 position, bool bUseDropBot = false)
    {
        GameObject item = rwStaticLoading.SpawnItem(itemName, position);
        rwBase base_script = item.GetComponent<rwBase>();
        if (!base_script)
            base_script = item.GetComponentInChildren<rwBase>();
        
        // The spawn effect is cleared before OnSpawn when a drop bot will carry the object in.
        if(bUseDropBot && base_script)
            base_script.spawnEffect = null;
        if (base_script)
        {
            base_script.OnSpawn();

            if (bUseDropBot)
            {
                rwSpawnDropBot dropBot = GetFreeDropBot();
                dropBot.StartDrop(base_script, position, item.transform.rotation);
                // The spawn location is set to the landing target rather than the bot's start
                // position.
                base_script.SetSpawnLocation(position);
            }
        }


        return item;
    }

    public GameObject SpawnPrefabAtPosition(GameObject item, Vector3 position, bool bUseDropBot = false)
    {
        // Uses the prefab's local rotation and spawns into the item pool.
        GameObject gameObj = rwStaticLoading.InstantiateInPool(rwPoolType.ITEMS, item, position, item.transform.localRotation, null);
        rwBase base_script = gameObj.GetComponent<rwBase>();
        if (!base_script)
            base_script = gameObj.GetComponentInChildren<rwBase>();

        if (bUseDropBot && base_script)
            base_script.spawnEffect = null;
        if (base_script)
        {
            base_script.OnSpawn();

            if (bUseDropBot)
            {
                rwSpawnDropBot dropBot = GetFreeDropBot();
                dropBot.StartDrop(base_script, position, gameObj.transform.rotation);
                base_script.SetSpawnLocation(position);
            }
        }


        return gameObj;
    }

    public void SpawnItem(GameObject obj, SpawnCallback callback)
    {
        SpawnObj(obj, callback);
    }

    /// <summary>
    /// Matches the exact runtime type, so subclasses of T stay enabled. The loop runs backward so
    /// RemoveAt does not skip entries.
    /// </summary>
    public void DisableSpawnPoints<T>()
    {
        for(int i = spawnPoints.Count -1; i >= 0; i--)
        {
            if (spawnPoints[i].GetType() == typeof(T))
            {
                disabledSpawnPoints.Add(spawnPoints[i]);
                spawnPoints.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Restored points are appended at the end of spawnPoints, which can change which of two
    /// equally ranked points is found first.
    /// </summary>
    public void RevertDisabledSpawnPoints()
    {
        for (int i = disabledSpawnPoints.Count - 1; i >= 0; i--)
        {
            spawnPoints.Add(disabledSpawnPoints[i]);
            disabledSpawnPoints.RemoveAt(i);
        }
    }

    public Vector3 FindRandomSpawnSurfacePoint(GameObject prefab, float distanceFromSurface)
    {
        Vector3 surfaceNormal = Vector3.zero;
        Vector3 surfaceSpawnLoc = spawnSurface.GetRandomSurfaceSpawnLocation(prefab, out surfaceNormal);
        // Pushes the sample off the surface along its normal. With distance 5 the point sits 5 m
        // out.
        surfaceSpawnLoc += (surfaceNormal * distanceFromSurface);

        return surfaceSpawnLoc;
    }

    public void AddSpawnPoint(rwSpawnPoint spawnPoint)
    {
        // Adding a point twice is refused and logged. The controller is set only on the first add.
        if(!spawnPoints.Contains(spawnPoint))
        {
            spawnPoints.Add(spawnPoint);
            spawnPoint.SetParentController(this);
        }
        else
        {
            Debug.LogErrorFormat("Attempting to add SpawnPoint {0} to the spawn master, but that spawn point has already been added", spawnPoint.name);
        }
    }

    public void RemoveSpawnPoint(rwSpawnPoint spawnPoint)
    {
        if (spawnPoints.Contains(spawnPoint))
        {
            spawnPoints.Remove(spawnPoint);
        }
    }

    public rwSpawnDropBot GetFreeDropBot()
    {
        rwSpawnDropBot freeDropBot = null;
        for(int i = 0; i < reusableDropBots.Count; i++)
        {
            if (reusableDropBots[i].IsFree())
            {
                freeDropBot = reusableDropBots[i];
                break;
            }
        }

        // When every bot is busy, a new one is built from spawnBotPrefab and added to the pool. If
        // the prefab lacks the script, the object is destroyed and null is returned.
        if(freeDropBot == null)
        {
            GameObject dropBotObj = Instantiate(spawnBotPrefab);
            rwSpawnDropBot dropBot = dropBotObj.GetComponent<rwSpawnDropBot>();
            if (dropBot)
            {
                reusableDropBots.Add(dropBot);
                freeDropBot = dropBot;

                freeDropBot.OnSpawn();
            }
            else
            {
                Destroy(dropBotObj);
                Debug.LogErrorFormat("Prefab {0} doesn't have and rwSpanDropBot script on it", spawnBotPrefab.name);
            }
        }

        return freeDropBot;
    }

    public delegate void SpawnCallback(GameObject objSpawned);
}
