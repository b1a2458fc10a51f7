/*
 * Counts every rwEventType for one player profile. Each increment adds to the game and lifetime
 * totals, stamps the time, and is handed to the achievement manager so a total that reaches its
 * threshold unlocks the achievement. The lifetime totals go out to and come back from the
 * profile's save file as the "events" array: [{"event":"SCORE","total":"12"}, ...].
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class rwEventTracker
{
    private Dictionary<rwEventType, rwEvent> events = new Dictionary<rwEventType, rwEvent>();

    public rwEventTracker()
    {
        for (int i = 0; i < (int)rwEventType.MAX; ++i)
        {
            rwEventType type = (rwEventType)i;
            events.Add(type, new rwEvent(type));
        }
    }

    private rwEvent GetEvent(rwEventType eventType)
    {
        rwEvent evt;
        if (!events.TryGetValue(eventType, out evt))
        {
            evt = new rwEvent(eventType);
            events.Add(eventType, evt);
        }
        return evt;
    }

    public void IncrementEvent(rwEventType eventType, rwPlayer player)
    {
        IncrementEvent(eventType, 1, player);
    }

    public void IncrementEvent(rwEventType eventType, int amount, rwPlayer player)
    {
        rwEvent evt = GetEvent(eventType);
        evt.Increment(amount, Time.time);

        if (rwPersistanceManager.Instance != null && rwPersistanceManager.Achievements != null)
        {
            rwPersistanceManager.Achievements.CheckForAchEventUnlocks(evt, player);
        }
    }

    public long GetEventGameTotal(rwEventType eventType)
    {
        return GetEvent(eventType).GetGameTotal();
    }

    public long GetEventLifetimeTotal(rwEventType eventType)
    {
        return GetEvent(eventType).GetLifetimeTotal();
    }

    /// <summary>
    /// Whole seconds since the event last happened; int.MaxValue when it has not happened since
    /// the profile was loaded.
    /// </summary>
    public int GetSecondsSince(rwEventType eventType)
    {
        rwEvent evt = GetEvent(eventType);
        if (!evt.HasOccurred)
        {
            return int.MaxValue;
        }
        return (int)(Time.time - evt.LastOccurrenceTime);
    }

    public JSONArray SaveOutArray()
    {
        JSONArray array = new JSONArray();
        foreach (KeyValuePair<rwEventType, rwEvent> kvp in events)
        {
            if (kvp.Value.GetLifetimeTotal() != 0)
            {
                JSONClass entry = new JSONClass();
                entry.Add("event", new JSONData(kvp.Key.ToString()));
                entry.Add("total", new JSONData(kvp.Value.GetLifetimeTotal().ToString()));
                array.Add(entry);
            }
        }
        return array;
    }

    /// <summary>
    /// Replaces the lifetime totals with the saved ones (events not listed start at 0) and starts
    /// a fresh game.
    /// </summary>
    public void LoadFromArray(JSONArray array)
    {
        foreach (KeyValuePair<rwEventType, rwEvent> kvp in events)
        {
            kvp.Value.Load(0);
        }

        if (array == null)
        {
            return;
        }

        for (int i = 0; i < array.Count; ++i)
        {
            string eventName = array[i]["event"];
            long total;
            if (string.IsNullOrEmpty(eventName) || !System.Enum.IsDefined(typeof(rwEventType), eventName)
                || !long.TryParse(array[i]["total"].Value, out total))
            {
                Debug.LogWarningFormat("rwEventTracker - skipping unreadable event entry {0}", array[i].ToString());
                continue;
            }

            GetEvent((rwEventType)System.Enum.Parse(typeof(rwEventType), eventName)).Load(total);
        }
    }
}
