/*
 * Scrolls ticker pieces leftward every frame and destroys each one once its right edge reaches x
 * 0. Incoming text is cut into pieces by rwTickerLine.SetText, and each piece is placed just past
 * the view width plus the widths of all pieces already active. Queued lines start only after every
 * active piece has gone, and when nothing is active or queued a random line from rwGlobal is added
 * directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class rwTicker : MonoBehaviour
{
    public float tickerSpeed;
    private int tickerMax;
    public float tickerWidth;
    public GameObject tickerTextPrefab;
    private Queue<rwTickerLineData> tickerUpdates = new Queue<rwTickerLineData>();
    private List<rwTickerLine> tickerLinesActive = new List<rwTickerLine>();

    private RectTransform rect;

    // Start is called before the first frame update
    void Start()
    {
        rect = GetComponent<RectTransform>();
    }

    float GetCombinedTickerWidths()
    {
        float combinedTickerWidth = 0;
        for (int i = 0; i < tickerLinesActive.Count; i++)
        {
            combinedTickerWidth += tickerLinesActive[i].Width;
        }
        
        return combinedTickerWidth;
    }
    
    void AddTickerLine(rwTickerLineData incomingLine)
    {
        var tickerString = incomingLine.tickerText;
        // SetText is expected to return the text it could not fit, so each pass makes one piece
        // and the loop stops once nothing is left over.
        while (tickerString.Length > 0)
        {
            var newTicker = GameObject.Instantiate(tickerTextPrefab);
            var newText = newTicker.GetComponent<rwTickerLine>();

            tickerString = newText.SetText(tickerString);
        
            newText.transform.SetParent(transform, false);

            // Each piece is added to the list before the next pass, so later pieces of the same
            // text line up behind it: with rect x 0, tickerWidth 800 and active widths 200 and
            // 300, the new piece starts at 1300.
            newText.Rect.anchoredPosition = new Vector2(
                rect.anchoredPosition.x + tickerWidth + GetCombinedTickerWidths()
                , 0);

            newText.data = incomingLine;
            tickerLinesActive.Add(newText);
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        if (tickerLinesActive.Count <= 0 && tickerUpdates.Count > 0)
        {
            AddTickerLine(tickerUpdates.Dequeue());
        }

        // Register out next line of ticker messages
        else if (tickerLinesActive.Count == 0 && tickerUpdates.Count == 0)
        {
            AddToTicker(rwGlobal.GetRandomTickerLine(""));
        }


        // Walking backward lets RemoveAt drop an entry without skipping the one after it.
        for (int i = tickerLinesActive.Count - 1; i >= 0; i--)
        {
            tickerLinesActive[i].Rect.anchoredPosition += Vector2.left * tickerSpeed * Time.deltaTime;
            // A piece at x -150 with width 150 has fully left the view and is removed.
            if (tickerLinesActive[i].Rect.anchoredPosition.x + tickerLinesActive[i].Width <= 0)
            {
                var item = tickerLinesActive[i];
                tickerLinesActive.RemoveAt(i);
                Destroy(item.gameObject);
            }
        }
    }

    // Add custom line to the next ticker
    public void AddToTicker(string nextTicker, Color tickerColor, float tickerTime = 1.0f)
    {
        // A single color goes into the color list, and the alternate color time defaults to 1.
        rwTickerLineData newLine = new rwTickerLineData()
        {
            tickerText = nextTicker,
            tickerColors = new List<Color>()
            {
                tickerColor
            },
            tickerAltColorTime = tickerTime
        };

        AddTickerLine(newLine);
    }
    public void AddToTicker(rwTickerLineData nextTicker)
    {
        AddTickerLine(nextTicker);
    }
}
