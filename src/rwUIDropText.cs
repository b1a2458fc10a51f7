/*
 * Gives a UI Text a drop-shadow copy. InitDropText instantiates a prefab text beside the original,
 * copies its layout, font settings and text, and orders the copy just before the original so the
 * original draws in front. It then offsets the copy by anchorOffset. The public setters keep both
 * texts in step, and most of them initialize the copy first if Start has not run yet. hasInit
 * limits initialization to one run. The shadow's color is either the original's color scaled per
 * channel by colorReduction, or colorOverride with the original's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class rwUIDropText : MonoBehaviour {

    private RectTransform rectTransform;
    private RectTransform dropRectTransform;
    public GameObject textGameObjectPrefab;
    private GameObject dropTextObj;

    [Tooltip("This is positional transform, not the anchor. (I am dumb abt UI shit)")]
    public Vector2 anchorOffset;
    protected Vector3 posOffset;
    public Color colorOverride = Color.gray;
    /// <summary>
    /// These are per-channel multipliers for the shadow's r, g and b when bUseColorOverride is off.
    /// Left at the default zero vector, they make the shadow black.
    /// </summary>
    public Vector3 colorReduction;
    public bool totalBack = true;

    public bool bUseColorOverride;

    private UnityEngine.UI.Text originalText;
    private UnityEngine.UI.Text dropText;

    private bool hasInit;

	private void Start ()
    {
        InitDropText();
    }

    private void Update()
    {
        // Each frame the shadow copies the original's current scale, so scale changes made to the
        // original carry over.
        RectTransform shadowRectTransf = dropText.GetComponent<RectTransform>();
        RectTransform orginalRectTrans = this.GetComponent<RectTransform>();
        shadowRectTransf.localScale = orginalRectTrans.localScale;
    }

    /// <summary>
    /// Holds the hash of the last text applied. ChangeText skips any update whose text hashes the
    /// same.
    /// </summary>
    private int textHashCode;

    public virtual void InitDropText()
    {
        // This prevents a second shadow, since SetTextActive and the other setters can call this
        // method before Start does.
        if (hasInit)
        {
            return;
        }
        dropTextObj = Instantiate(textGameObjectPrefab);
        // The shadow shares the original's parent, so the sibling order set below decides which
        // one draws on top.
        dropTextObj.transform.SetParent(transform.parent);
        dropTextObj.transform.position = transform.position;
        dropTextObj.transform.rotation = transform.rotation;
        dropText = dropTextObj.GetComponent<UnityEngine.UI.Text>();
        dropTextObj.name = string.Format("{0}_shadowText",name);

        originalText = GetComponent<UnityEngine.UI.Text>();
        rectTransform = this.GetComponent<RectTransform>();

        dropRectTransform = dropText.GetComponent<RectTransform>();

        //set anchor
        dropRectTransform.anchorMax = rectTransform.anchorMax;
        dropRectTransform.anchorMin = rectTransform.anchorMin;
        dropRectTransform.anchoredPosition = rectTransform.anchoredPosition;
        dropRectTransform.sizeDelta = rectTransform.sizeDelta;
        //set scale
        dropRectTransform.localScale = rectTransform.localScale;
        dropRectTransform.up = rectTransform.up;
        //set pivot
        dropRectTransform.pivot = rectTransform.pivot;
        //------------------------------------
        dropText.material = originalText.material;
        dropText.font = originalText.font;
        dropText.fontStyle = originalText.fontStyle;
        dropText.fontSize = originalText.fontSize;
        dropText.resizeTextForBestFit = originalText.resizeTextForBestFit;
        dropText.resizeTextMaxSize = originalText.resizeTextMaxSize;
        dropText.resizeTextMinSize = originalText.resizeTextMinSize;
        dropText.alignment = originalText.alignment;
        dropText.verticalOverflow = originalText.verticalOverflow;
        dropText.horizontalOverflow = originalText.horizontalOverflow;
        dropText.resizeTextForBestFit = originalText.resizeTextForBestFit;
        dropText.text = originalText.text;
        //text needs to be in front
        int myIndex = this.transform.GetSiblingIndex();
        dropText.transform.SetSiblingIndex(myIndex);
        originalText.transform.SetSiblingIndex(myIndex + 1);

        posOffset = new Vector3(anchorOffset.x, anchorOffset.y, 0.0f);
        RectTransform testRect = dropText.GetComponent<RectTransform>();
        // The offset is added to the world position rather than the anchored position, and is
        // stored in posOffset so SetAnchor can reapply it.
        testRect.position = testRect.position + posOffset;

        // hasInit is set before the ChangeColor and ChangeText calls below, which would otherwise
        // re-enter InitDropText.
        hasInit = true;
        dropRectTransform.localRotation = rectTransform.localRotation;
        ChangeColor(originalText.color);
        // This records the text's hash, so a later call with the same text is skipped.
        ChangeText(originalText.text);
    }
    public virtual void SetTextActive(bool bValue)
    {
        if(!hasInit)
        {
            InitDropText();
        }
        dropTextObj.SetActive(bValue);
        gameObject.SetActive(bValue);
    }

    public virtual void MovePosition(Vector2 anchorMove)
    {
        Vector3 offset = new Vector3(anchorMove.x, anchorMove.y, 0);
        // Both texts move by the same world offset, which keeps the shadow's displacement
        // unchanged.
        rectTransform.position = rectTransform.position + offset;
        dropRectTransform.position = dropRectTransform.position + offset;
    }

    public virtual void SetAnchor(Vector2 anchorPos)
    {
        rectTransform.anchoredPosition = anchorPos;
        dropRectTransform.anchoredPosition = anchorPos;
        //this is dumb but it works so whatever
        dropRectTransform.position = dropRectTransform.position + posOffset;
    }

    public virtual void SetUniformScale(float scale)
    {
        rectTransform.localScale = new Vector3(scale, scale, scale);
        dropRectTransform.localScale = dropRectTransform.localScale + rectTransform.localScale;
    }

    public virtual string GetText()
    {
        return originalText.text;
    }

    public virtual void ChangeText(string inText)
    {
        if (!hasInit)
        {
            InitDropText();
        }
        // Text is compared only by hash, and inText must not be null because GetHashCode is called
        // on it.
        int hashCode = inText.GetHashCode();
        if ((dropText) && hashCode != textHashCode)
        {
            originalText.text = inText;
            dropText.text = inText;
            textHashCode = hashCode;
        }
    }

    public virtual void ChangeFontSize(int inSize)
    {
        if (!hasInit)
        {
            InitDropText();
        }
        if(dropText)
        {
            dropText.resizeTextForBestFit = originalText.resizeTextForBestFit;
            dropText.fontSize = inSize;
            originalText.fontSize = inSize;
        }
    }

    public virtual void ChangeAlpha(float alpha)
    {
        if (!hasInit)
        {
            InitDropText();
        }
        if (originalText)
        {
            Color color = originalText.color;
            color.a = alpha;
            // Only the alpha changes here, and ChangeColor then derives the shadow's color from
            // the result.
            ChangeColor(color);
        }
    }

    public virtual Color GetColor()
    {
        if(!hasInit)
        {
            InitDropText();
        }
        return originalText.color;
    }

    public virtual void ChangeColor(Color inColor)
    {
        if (!hasInit)
        {
            InitDropText();
        }
        if (dropText)
        {
            originalText.color = inColor;
            Color dropColor = inColor;
            if (!bUseColorOverride)
            {
                // Example: an original of (1, 0.5, 0.2) with colorReduction (0.5, 0.5, 0.5) gives
                // a shadow of (0.5, 0.25, 0.1), with alpha unchanged.
                dropColor.r = dropColor.r * colorReduction.x;
                dropColor.g = dropColor.g * colorReduction.y;
                dropColor.b = dropColor.b * colorReduction.z;
                dropText.color = dropColor;                
            }
            else
            {
                Color colorOverride = this.colorOverride;
                // The override keeps its own rgb but takes the original's alpha, so fades apply to
                // both texts.
                colorOverride.a = inColor.a;
                dropText.color = colorOverride;
            }
        }
    }

    public virtual GameObject GetBackdropObject()
    {
        GameObject returnValue = null;
        if (!hasInit)
        {
            InitDropText();
        }
        if (dropText)
        {
            // This returns null if the shadow's Text component was never found.
            returnValue = dropTextObj;
        }
        return returnValue;
    }
}
