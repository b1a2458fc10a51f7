using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shuffles a list in place (Fisher-Yates), using Unity's Random so seeding it repeats the order.
/// </summary>
public static class rwCupidShuffle
{
    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; --i)
        {
            // int Range excludes the max, so j runs from 0 to i
            int j = Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
