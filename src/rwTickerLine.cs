/*
 * Holds one ticker line's text, colours and colour-change interval, read from JSON, and drives a
 * Text that cycles through those colours. SetText writes the string and measures its preferred
 * width, which Width reports to callers laying lines out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public struct rwTickerLineData
{
    public List<Color> tickerColors;
    public string tickerText;
    public float tickerAltColorTime;

    /// <summary>
    /// Reads the keys line, colors and alt_time, converting each colour string with
    /// rwAlterEvent.ColorFromString.
    /// </summary>
    public static rwTickerLineData GetTickerFromJSON(JSONNode JSONObj)
    {
        rwTickerLineData tickerLineData;

        tickerLineData.tickerText = JSONObj["line"];

        tickerLineData.tickerColors = new List<Color>();
        JSONArray colors = JSONObj["colors"].AsArray;

        tickerLineData.tickerAltColorTime = JSONObj["alt_time"].AsFloat;

        for (int i = 0; i < colors.Count; ++i)
        {
            tickerLineData.tickerColors.Add(rwAlterEvent.ColorFromString(colors[i]));
        }

        return tickerLineData;
    }
}

[RequireComponent(typeof(Text))]
public class rwTickerLine : MonoBehaviour
{
    public rwTickerLineData data;

    public Text text;
    private RectTransform rect;

    public Font tickerFont;

    private float totalWidth;

    private int colorIdx;
    private float colorTime;

    // Use this for initialization
    void Start()
    {
        GetComponentRefs();

        colorIdx = 0;
        // Start needs at least one colour, because it shows the first one immediately.
        text.color = data.tickerColors[colorIdx];

        colorTime = data.tickerAltColorTime;
    }

    void GetComponentRefs()
    {
        text = GetComponent<Text>();
        rect = GetComponent<RectTransform>();
    }

    public RectTransform Rect
    {
        get { return rect; }
    }

    public float Width
    {
        get { return totalWidth; }
    }

    public string SetText(string inText)
    {
        if(text == null)
        {
            GetComponentRefs();
        }
        text.text = inText;

        totalWidth = 0;

        // Forcing a canvas update lets layout see the new text before its preferred width is read;
        // axis 0 is horizontal.
        Canvas.ForceUpdateCanvases();

        totalWidth = LayoutUtility.GetPreferredSize(text.rectTransform, 0);
        return string.Empty;
    }
    // Update is called once per frame
    void Update ()
    {
        // With a single colour there is nothing to cycle.
        if (data.tickerColors.Count > 1)
        {
            colorTime -= Time.deltaTime;

            if (colorTime <= 0f)
            {
                // Adding the interval instead of resetting it keeps the leftover time: with
                // alt_time 0.5 and colorTime at -0.02, the next change comes after 0.48 s.
                colorTime += data.tickerAltColorTime;
                ++colorIdx;

                if (colorIdx >= data.tickerColors.Count)
                {
                    colorIdx = 0;
                }

                text.color = data.tickerColors[colorIdx];
            }
        }
    }
}
