using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An ordered set of colours (a field's or a team's palette). Index 0 is the main colour, 1 the
/// secondary one. Setting an index past the end grows the list; reading one returns white.
/// </summary>
[Serializable]
public class rwColorScheme
{
    public List<Color> colorList = new List<Color>();

    public Color GetColor(int index)
    {
        if (index >= 0 && index < colorList.Count)
        {
            return colorList[index];
        }

        return Color.white;
    }

    public void SetColor(int index, Color color)
    {
        while (colorList.Count <= index)
        {
            colorList.Add(Color.white);
        }

        colorList[index] = color;
    }

    public void CopyFrom(rwColorScheme other)
    {
        colorList.Clear();
        if (other != null)
        {
            colorList.AddRange(other.colorList);
        }
    }
}
