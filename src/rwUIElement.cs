/*
 * The base class for navigable UI elements. It holds up, down, left and right neighbours for
 * directional navigation, a link to its owning input layer, and lists of child Animators, Texts
 * and Images gathered in OnStart. Select, Deselect, Notify and Cancel drive those animators
 * through the "isSelected" bool and the "Notify" and "Cancel" triggers. SetIsActive switches the
 * child texts and images on or off, calling Notify or Cancel as it does so. World corners cached
 * in OnStart back the size getters, and IsMouseOver refreshes them for hit testing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class rwUIElement : MonoBehaviour {

    protected RectTransform rectTransform;
    public rwUIElement elementUP;
    public rwUIElement elementDOWN;
    public rwUIElement elementLEFT;
    public rwUIElement elementRIGHT;

    /// <summary>
    /// These are world-space corners from GetWorldCorners. Index 0 is bottom-left and index 2 is
    /// top-right, which the size and corner getters rely on.
    /// </summary>
    protected Vector3[] rectCorners;

    protected rwUIInputLayer owningLayer;

    // animator isn't an intrinsic feature, but seems to be needed for input selection
    protected List<Animator> animatorComponent = new List<Animator>();
    protected List<UnityEngine.UI.Text> textComponent = new List<UnityEngine.UI.Text>();
    protected List<UnityEngine.UI.Image> imageComponent = new List<UnityEngine.UI.Image>();
    
    public bool isValid = true;
    private bool bIsActive = true;
    
    private bool bHasSetup;

    public bool notifyOnActivate; //this will call notify animation on activation

    private void Start()
    {
        OnStart();
    }

    /// <summary>
    /// Overrides should call this base method, because it fills the component lists and
    /// rectTransform that the other methods read.
    /// </summary>
    protected virtual void OnStart()
    {
        rectCorners = new Vector3[4];
        // GetComponentsInChildren includes this object's own components as well as those of its
        // children.
        var jebaited = GetComponentsInChildren<Animator>();
        for(int i = 0; i < jebaited.Length; i++)
        {
            animatorComponent.Add(jebaited[i]);
        }
        var jebaitedTexts = GetComponentsInChildren<UnityEngine.UI.Text>();
        for(int i = 0; i < jebaitedTexts.Length; i++)
        {
            textComponent.Add(jebaitedTexts[i]);
        }
        var jebaitedImages = GetComponentsInChildren<UnityEngine.UI.Image>();
        for (int i = 0; i < jebaitedImages.Length; i++)
        {
            imageComponent.Add(jebaitedImages[i]);
        }
        // bHasSetup lets SetIsActive record its state only once these lists exist.
        bHasSetup = true;
        rectTransform = this.GetComponent<RectTransform>();
        rectTransform.GetWorldCorners(rectCorners);
    }

    public void SetOwningLayer(rwUIInputLayer layer) {
        owningLayer = layer;
    }

    public RectTransform Rect
    {
        get { return rectTransform; }
    }

    public rwUIElement GetNextElement(Vector2 inputDirection) {
        // Only exact unit vectors match. Any other direction, such as a diagonal or a partial
        // analog value, returns this element, so the selection stays put.
        if (inputDirection == Vector2.up) {
            return elementUP;
        }
        else if (inputDirection == Vector2.down) {
            return elementDOWN;
        }
        else if (inputDirection == Vector2.left) {
            return elementLEFT;
        }
        else if (inputDirection == Vector2.right) {
            return elementRIGHT;
        }
        else {
            return this;
        }
    }

    public virtual string text
    {
        get
        {
            // The getter reads only the first text, while the setter writes all of them.
            if (textComponent.Count > 0)
            {
                return textComponent[0].text;
            }
            return string.Empty;
        }
        set
        {
            for (int i = 0; i < textComponent.Count; i++)
            {
                textComponent[i].text = value;
            }
        }
    }

    public void SetIsActive(bool bValue)
    {
        // A call with the current state does nothing.
        if (bValue == bIsActive)
        {
            return;
        }
        // Before setup, bIsActive stays true, so an earlier deactivation is not remembered and a
        // repeat call after setup runs again.
        if(bHasSetup)
        {
            bIsActive = bValue;
        }
        if(bValue)
        {
            if(notifyOnActivate)
            {
                Notify();
            }
        }
        else
        {
            // Deactivating always calls Cancel, which also tells the owning layer through
            // NotifyCancel.
            Cancel();
        }

        for(int i = 0; i < textComponent.Count; i++)
        {
            textComponent[i].enabled = bValue;
        }
        for (int i = 0; i < imageComponent.Count; i++)
        {
            imageComponent[i].enabled = bValue;
        }
    }

    public virtual void Select() {
        if (animatorComponent.Count > 0)
        {
            for (int i = 0; i < animatorComponent.Count; i++)
            {
                animatorComponent[i].SetBool("isSelected", true);
            }
        }
    }

    public virtual void Deselect() {
        if (animatorComponent.Count > 0)
        {
            for (int i = 0; i < animatorComponent.Count; i++)
            {
                animatorComponent[i].SetBool("isSelected", false);
            }
        }
    }

    public virtual void Notify() {
        if (animatorComponent.Count > 0)
        {
            for (int i = 0; i < animatorComponent.Count; i++)
            {
                animatorComponent[i].SetTrigger("Notify");
            }
        }
    }

    public virtual void Cancel()
    {
        // owningLayer is set only through SetOwningLayer. Without it, Cancel just plays the
        // animation.
        if(owningLayer)
        {
            owningLayer.NotifyCancel();
        }
        if (animatorComponent.Count > 0)
        {
            for (int i = 0; i < animatorComponent.Count; i++)
            {
                animatorComponent[i].SetTrigger("Cancel");
            }
        }
    }

    public virtual void Input(Vector2 dir) {

    }

    public float GetWorldWidth()
    {
        // This uses the corners cached at OnStart, so the size does not follow later moves or
        // resizes until IsMouseOver refreshes the array.
        return rectCorners[2].x - rectCorners[0].x;
    }

    public float GetWorldHeight()
    {
        return rectCorners[2].y - rectCorners[0].y;
    }

    public Vector3 GetWorldMinCorner()
    {
        return rectCorners[0];
    }

    public Vector3 GetWorldMaxCorner()
    {
        return rectCorners[2];
    }
    
    public virtual bool IsMouseOver()
    {
        Vector3 mousePosition = UnityEngine.Input.mousePosition;
        mousePosition.z = 0;
        // Refreshes the cached corners so the hit test matches the current layout. The
        // screen-space mouse position is compared directly with world corners.
        rectTransform.GetWorldCorners(rectCorners);
        mousePosition.z = 0;
        // An inactive element never reports the mouse as over it.
        return mousePosition.x >= rectCorners[0].x && mousePosition.x <= rectCorners[2].x &&
            mousePosition.y <= rectCorners[2].y && mousePosition.y >= rectCorners[0].y && 
            bIsActive;
    }
}
