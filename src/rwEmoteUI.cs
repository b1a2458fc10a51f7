/*
 * Plays a short emote bubble anchored to a linked canvas position. StartEmote picks a random
 * sprite from the list for the emote type, tints the background and activates the object. Update
 * then drifts and scales the bubble over the given duration and deactivates it at the end. Both
 * curves are normalized in Start and sampled at liveTime/duration, which runs from 0 to 1;
 * IsActive tells a pool whether the bubble is still playing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class rwEmoteUI : MonoBehaviour 
{
    public List<Sprite> angrySprites;
    public List<Sprite> happySprites;
    public List<Sprite> sadSprites;
    public List<Sprite> neutralSprites;

    public Vector3 drift = Vector3.up;

    public AnimationCurve driftEaseChart;
    public AnimationCurve driftScaleChart;

    public Image colorImageRef;
    public Image emoteImageRef;

    private Vector3 activeDrift = Vector3.up;

    private PlayerEmoteType lastEmoteType;
    /// <summary>
    /// Index last chosen from any list; it is shared by all emote types and only steers the pick
    /// when the emote type repeats.
    /// </summary>
    private int lastIndex = -1;

    private float duration = 0.5f;
    private float liveTime = 0f;
    private RectTransform rTransform;
    private rwLinkedCanvasPos pos;

    void Start()
    {
        rTransform = GetComponent<RectTransform>();
        
        // Authored curves are normalized so they can be sampled with a 0-to-1 progress; without
        // one, the drift eases in and out and the scale grows linearly from 0.1 to 1.
        if(driftEaseChart != null)
        {
            driftEaseChart = pcUtils.NormalizeCurve(driftEaseChart);
        }
        else
        {
            driftEaseChart = AnimationCurve.EaseInOut(0,0,1,1);
        }

        if(driftScaleChart != null)
        {
            driftScaleChart = pcUtils.NormalizeCurve(driftScaleChart);
        }
        else
        {
            driftScaleChart = AnimationCurve.Linear(0,0.1f,1,1);
        }
    }

	void Update () 
    {
	    if(liveTime < duration)
        {
            liveTime += rwGameTime.DeltaTime;

            // Position is recomputed from the linked position every frame, so the bubble follows
            // it while drifting; at half the duration the default ease gives half of activeDrift.
            rTransform.localPosition = pos.LocalPos + activeDrift*driftEaseChart.Evaluate(liveTime/duration);
            rTransform.localScale = Vector3.one * driftScaleChart.Evaluate(liveTime / duration);

            // On the frame progress reaches 1 the object deactivates itself, and later Updates do
            // nothing until StartEmote resets liveTime.
            if(liveTime >= duration)
            {
                gameObject.SetActive(false);
            }
        }
	}

    /// <summary>
    /// Picks a uniform random index; when a repeat must be avoided and the roll equals lastIndex,
    /// it takes the next index and wraps to 0, so with 3 sprites and lastIndex 2 a roll of 2
    /// becomes 0; a one-sprite list still returns its only sprite.
    /// </summary>
    public Sprite GetRandomEmoteSprite(List<Sprite> potentialList, bool checkIndexAgainstLast)
    {
        int newIndex = Random.Range(0, potentialList.Count);

        if(checkIndexAgainstLast && newIndex == lastIndex)
        {
            newIndex = newIndex + 1;
            if(newIndex >= potentialList.Count)
            {
                newIndex = 0;
            }
        }

        lastIndex = newIndex;

        return potentialList[newIndex];
    }

    public bool IsActive()
    {
        return liveTime < duration;
    }

    public void StartEmote(rwLinkedCanvasPos newCanvasPos, PlayerEmoteType emoteType, float inDuration, Color bgColor)
    {
        StartEmote(newCanvasPos, emoteType, inDuration, bgColor, Vector3.zero);
    }

    public void StartEmote(rwLinkedCanvasPos newCanvasPos, PlayerEmoteType emoteType, float inDuration, Color bgColor, Vector3 additionalDrift)
    {
        duration = inDuration;
        
        pos = newCanvasPos;
        // The extra drift is scaled by drift's own length times 1.5; drift (0,1,0) with
        // additionalDrift (1,0,0) gives activeDrift (1.5,1,0).
        activeDrift = drift + additionalDrift*drift.magnitude*1.5f;

        liveTime = 0f;
        // rTransform is only set in Start, so before Start the immediate placement is skipped and
        // Update places the bubble on its first frame.
        if(rTransform != null)
        {
            rTransform.localPosition = pos.LocalPos;
            rTransform.localScale = Vector3.one * driftScaleChart.Evaluate(0);
        }

        colorImageRef.color = bgColor;

        // Compared before lastEmoteType is updated at the end, so it tells whether this emote
        // repeats the previous one.
        bool sameEmote = lastEmoteType == emoteType;

        switch(emoteType)
        {
            case PlayerEmoteType.ANGRY:
                emoteImageRef.sprite = GetRandomEmoteSprite(angrySprites, sameEmote);
                break;

            case PlayerEmoteType.HAPPY:
                emoteImageRef.sprite = GetRandomEmoteSprite(happySprites, sameEmote);
                break;

            case PlayerEmoteType.NEUTRAL:
                emoteImageRef.sprite = GetRandomEmoteSprite(neutralSprites, sameEmote);
                break;

            case PlayerEmoteType.SAD:
                emoteImageRef.sprite = GetRandomEmoteSprite(sadSprites, sameEmote);
                break;


            default:
                break;
                
        }

        gameObject.SetActive(true);


        lastEmoteType = emoteType;
    }

}
