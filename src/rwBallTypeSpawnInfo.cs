/*
 * Keeps at least spawnCount balls of one prefab in play by asking the score keeper how many exist
 * under the prefab's name and spawning the shortfall.
 */
using System;
using UnityEngine;

public class rwBallTypeSpawnInfo
{
    public int spawnCount;
    public GameObject ballPrefab;
    public rwScoreKeep scoreKeep;

    public void ChangeSpawnCount(System.Object newSpawnCount)
    {
        int newSpawn = (int)newSpawnCount;
        if(newSpawn != spawnCount)
        {
            spawnCount = newSpawn;
            SpawnBalls();
        }
    }

    public void SpawnBalls()
    {
        int currentCount = scoreKeep.BallCountOfType(ballPrefab.name);
        if (currentCount < spawnCount)
        {
            // This only tops up: with a target of 5 and 3 present, two spawn, and surplus balls
            // are never removed.
            int tospawn = spawnCount - currentCount;
            for (int i = 0; i < tospawn; ++i)
            {
                scoreKeep.SpawnBall(ballPrefab, 0);
            }
        }
    }
}
