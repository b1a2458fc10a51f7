/*
 * Orders wave events by ascending ExecutionTime for List.Sort. Null entries sort before any
 * non-null event, and two nulls compare as equal.
 */
using System.Collections.Generic;

public class WaveEventSorter : IComparer<rwWaveEvent>
{
    public int Compare(rwWaveEvent eventX, rwWaveEvent eventY)
    {
        int result = 0;
        if (eventX == null)
        {
            if (eventY == null)
            {
                result = 0;
            }
            else
            {
                result = -1;
            }
        }
        else if (eventY == null)
        {
            result = 1;
        }
        else
        {
            result = eventX.ExecutionTime.CompareTo(eventY.ExecutionTime);
        }
        return result;
    }
}
