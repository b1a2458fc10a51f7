/*
 * Gives access to the main canvas, its scaler and the map-name text, converts world positions to
 * canvas coordinates, and keeps a growing pool of emote bubbles. GetCanvasAnchorPos maps a point
 * through the main camera's viewport into the canvas rect measured from its centre.
 * GetInactiveEmote reuses a finished bubble or instantiates a new one and adds it to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class rwMainCanvas : MonoBehaviour
{
    public Text mapName;
    public Canvas canvas;

    private CanvasScaler canvasScalar;

    public Text GetMapName { get { return mapName; } }

    public Vector2 GetCanvasAnchorPos(Vector3 worldPos)
    {
        RectTransform cRect = canvas.GetComponent<RectTransform>();
        Vector2 normalized = rwCamera.MainCamera.WorldToViewportPoint(worldPos);
        // Viewport values from 0 to 1 are scaled by the canvas size and shifted by half of it, so
        // the view centre maps to (0,0); on a 1920x1080 canvas, viewport (0.75,0.5) gives (480,0).
        Vector2 screenPos = new Vector2(normalized.x * cRect.sizeDelta.x - cRect.sizeDelta.x * 0.5f, normalized.y * cRect.sizeDelta.y - cRect.sizeDelta.y * 0.5f);
        return screenPos;
    }

    public Canvas Canvas
    {
        get
        {
            return canvas;
        }
    }

    public CanvasScaler Scalar 
    {
        get
        {
            // Looked up on first use and then cached.
            if(!canvasScalar)
            {
                canvasScalar = GetComponent<CanvasScaler>();
            }

            return canvasScalar;
        }
    }

    public GameObject emotePrefab;
    public List<rwEmoteUI> emotes;
    public rwEmoteUI GetInactiveEmote()
    {
        for(int ind = 0; ind < emotes.Count; ind++)
        {
            if(emotes != null && emotes[ind].IsActive() == false)
            {
                return emotes[ind];
            }
        }

        // Reached only when every pooled bubble is still playing; the new bubble stays in the list
        // for later reuse.
        var newEmoteObj = rwStaticLoading.InstantiateInPool(rwPoolType.UI, emotePrefab, transform);
        var emoteComp = newEmoteObj.GetComponent<rwEmoteUI>();

        // A prefab without rwEmoteUI is destroyed and null is returned, so callers must check the
        // result.
        if(emoteComp == null)
        {
            GameObject.Destroy(newEmoteObj);
            return null;
        }

        emotes.Add(emoteComp);
        return emoteComp;
    }

}
