/*
 * Tints every Text and Image on its GameObject with one colour, taken either from the current game
 * colour scheme by index or from an override, then scaled per channel by rgbaAdjust. Components
 * are gathered once, by whichever of Start or SetOverrideColor runs first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class rwUISetToColorScheme : MonoBehaviour {
    List<Text>   textComponent = new List<Text>();
    List<Image>  imageComponent = new List<Image>();
    bool hasCollected;

    public int colorSchemeIndex;
    public Vector3 rgbaAdjust = Vector3.one;

    bool bIsOverridden = false;
    Color overrideColor = Color.white;

    void Start () {
        
        // If SetOverrideColor already ran, the colours are already applied and Start does nothing.
        if(!hasCollected)
        {
            CollectComponents();
            SetToColorScheme();
        }
    }

    void CollectComponents()
    {
        if(!hasCollected)
        {
            Text[] textQuery = GetComponents<Text>();
            for (int i = 0; i < textQuery.Length; ++i)
            {
                textComponent.Add(textQuery[i]);
            }

            Image[] imageQuery = GetComponents<Image>();
            for (int i = 0; i < imageQuery.Length; ++i)
            {
                imageComponent.Add(imageQuery[i]);
            }

            hasCollected = true;
        }
    }

    /// <summary>
    /// Called before Start, this tints nothing because no components have been gathered yet; Start
    /// applies the new index later.
    /// </summary>
    public void UpdateColorSchemeIndex(int newIndex)
    {
        colorSchemeIndex = newIndex;
        SetToColorScheme();
    }

    public void SetOverrideColor(Color col)
    {
        bIsOverridden = true;
        overrideColor = col;
        
		if(!hasCollected)
        {
            CollectComponents();
        }

        SetToColorScheme();
    }

    void SetToColorScheme()
    {
        Color newColor = Color.white;
        // Nothing clears an override once set, so later index changes keep applying the override
        // colour.
        if (!bIsOverridden)
        {
            newColor = rwPersistantGameManager.Instance.GetColorScheme().GetColor(colorSchemeIndex);
        }
        else
        {
            newColor = overrideColor;
        }
        // Only red, green and blue are scaled, and alpha is left unchanged: white with rgbaAdjust
        // (0.5, 1, 1) becomes (0.5, 1, 1).
        newColor.r *= rgbaAdjust.x;
        newColor.g *= rgbaAdjust.y;
        newColor.b *= rgbaAdjust.z;
        for (int i = 0; i < textComponent.Count; ++i)
        {
            textComponent[i].color = newColor;
        }
        for (int i = 0; i < imageComponent.Count; ++i)
        {
            imageComponent[i].color = newColor;
        }
    }
}
