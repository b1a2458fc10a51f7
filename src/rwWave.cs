/*
 * Runs one wave's timeline. On Start it gathers child wave events sorted by execution second.
 * ProcessWave, fed a time delta, advances a whole-second counter and fires events whose second has
 * come. Fired events move to an expired list, and ShutdownAllEvents marks both lists complete.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwWave : MonoBehaviour
{
    private float secondsElapsed = 0.0f;
    private int currentWaveSeconds = 0;

    private List<rwWaveEvent> waveEvents = new List<rwWaveEvent>();
    private List<rwWaveEvent> expiredWaveEvents = new List<rwWaveEvent>();
    public int maxWaveTimeSeconds = 30;

    void Start()
    {
        CollectAndSortWaveEvents();
    }

    public List<rwWaveEvent> GetEvents()
    {
        return waveEvents;
      
    }

    public void CollectAndSortWaveEvents()
    {
        waveEvents.Clear();
        rwWaveEvent[] events = GetComponentsInChildren<rwWaveEvent>();
        for (int i = 0; i < events.Length; i++)
        {
            waveEvents.Add(events[i]);
        }
        waveEvents.Sort(new WaveEventSorter());
    }
    public bool IsWaveOver()
    {
        return currentWaveSeconds >= maxWaveTimeSeconds;
    }

    public float SecondsRemaining()
    {
        return maxWaveTimeSeconds - currentWaveSeconds;
    }

    public void ProcessWave(float waveDelta)
    {
        secondsElapsed += waveDelta;
        // Advances at most one second per call. A delta of 2.5 raises the counter by one and
        // carries 1.5 into the next call.
        if (secondsElapsed > 1.0f)
        {
            currentWaveSeconds++;
            secondsElapsed--;
        }

        // Walks backwards so removal is safe. The loop stops after the first event that stays
        // fired, so at most one event expires per call.
        for (int i = waveEvents.Count - 1; i >= 0; i--)
        {
            if (waveEvents[i].ShouldExecute(currentWaveSeconds))
            {
                waveEvents[i].ExecuteEvent();
                // we know we have triggered at least once
                if (waveEvents[i].HasFired)
                {
                    // An event that clears its fired flag during ExecuteEvent stays in the list
                    // and is retried on later calls.
                    expiredWaveEvents.Add(waveEvents[i]);
                    waveEvents.RemoveAt(i);
                    break;
                }
            }
        }
    }

    public void ShutdownAllEvents()
    {
        // iterate through all wave events to mark them as expired
        for (int i = 0; i < waveEvents.Count; i++)
        {
            waveEvents[i].SetWaveComplete();
        }

        for (int i = 0; i < expiredWaveEvents.Count; i++)
        {
            expiredWaveEvents[i].SetWaveComplete();
        }
    }

}
