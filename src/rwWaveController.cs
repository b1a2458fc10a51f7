/*
 * Collects the rwWave components under this object at Start and sends per-frame processing, end
 * checks and remaining-time queries to the wave at the current index. It registers StopAllWaves
 * with the game field, so every wave's events shut down when the match ends. SetWaveActive shuts
 * down the running wave before it changes the index.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwWaveController: MonoBehaviour
{
    private int currentWave = 0;
    [HideInInspector]
    public List<rwWave> waves = new List<rwWave>();

	// Use this for initialization
	void Start ()
    {
        rwWave[] childWaves = GetComponentsInChildren<rwWave>();

        for (int i = 0; i < childWaves.Length; ++i)
        {
            waves.Add(childWaves[i]);
        }

        rwGameMode.Instance.gameField.AddOnMatchOverCallback(StopAllWaves);
    }

    public void StopAllWaves()
    {
        for (int i = 0; i < waves.Count; ++i)
        {
            waves[i].ShutdownAllEvents();
        }
    }
	
	/// <summary>
	/// Assumes at least one child wave, because currentWave starts at 0 and this does not check the
	/// index.
	/// </summary>
	public void ProcessCurrentWave (float waveDelta)
    {
        waves[currentWave].ProcessWave(waveDelta);
	}

    public bool IsCurrentWaveOver()
    {
        return waves[currentWave].IsWaveOver();
    }

    public float GetCurrentWaveSecondsRemaining()
    {
        return waves[currentWave].SecondsRemaining();
    }

    public bool SetWaveActive(int waveNum)
    {
        bool success = false;

        // An index outside 0 to waves.Count-1 leaves the current wave running and returns false.
        // For example, with 3 waves, 3 fails and 2 succeeds.
        if (waveNum >= 0 && waveNum < waves.Count)
        {
            waves[currentWave].ShutdownAllEvents();
            currentWave = waveNum;
            success = true;
        }

        return success;
    }
}
