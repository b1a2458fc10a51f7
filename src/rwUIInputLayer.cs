/*
 * An input layer for a menu of rwUIElements. Start runs OnStart, which hands every element under
 * the layer to it and highlights the starting element, then (rwInputLayer.OnStart) attaches the
 * layer when startActive.
 * While it can receive, each player's menu stick moves between elements, Select confirms the
 * current element (an accept sound, or a denied one if the element cancels) and Back asks to back
 * out; the owner of the layer reads WantsBackout and IsSelectionComplete. With an instigator set,
 * only that player drives the layer. Input is ignored in the frame the layer is attached, so the
 * press that opened it does not act on it.
 */
using UnityEngine;

public class rwUIInputLayer : rwInputLayer
{
    public string inputLayerName;
    public rwUIElement startingElement;
    public Canvas parentCanvas;

    protected rwUIElement currentElement;
    protected RectTransform selfRectTransform;
    protected bool bWantsBackout;
    protected bool bSelectionComplete;
    protected bool bCancelled;
    protected rwPlayerActions instigator;

    public float navigationThreshold = 0.4f;
    private int attachedFrame = -1;

    void Start()
    {
        OnStart();
    }

    protected override void OnStart()
    {
        selfRectTransform = GetComponent<RectTransform>();

        rwUIElement[] elements = GetComponentsInChildren<rwUIElement>(true);
        for (int i = 0; i < elements.Length; ++i)
        {
            elements[i].SetOwningLayer(this);
        }

        if (currentElement == null && startingElement != null)
        {
            JumpToElement(startingElement);
        }

        // attaches when startActive, once the elements belong to the layer
        base.OnStart();
    }

    #region accessors
    public bool WantsBackout
    {
        get { return bWantsBackout; }
    }

    public bool IsSelectionComplete
    {
        get { return bSelectionComplete; }
    }

    public RectTransform Rect
    {
        get
        {
            if (selfRectTransform == null)
            {
                selfRectTransform = GetComponent<RectTransform>();
            }
            return selfRectTransform;
        }
    }

    public void SetSelectionComplete(bool bComplete = true)
    {
        bSelectionComplete = bComplete;
    }

    public void AcknowledgeBackout()
    {
        bWantsBackout = false;
    }

    // an element turned down its confirm
    public void NotifyCancel()
    {
        bCancelled = true;
    }

    public void SetInstigator(rwPlayerActions actions)
    {
        instigator = actions;
    }

    // readies the layer to be shown as the current menu
    public void PrepVisibility()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        if (currentElement == null)
        {
            currentElement = startingElement;
        }

        if (currentElement != null)
        {
            currentElement.SetOwningLayer(this);
            currentElement.Select();
        }
    }
    #endregion

    #region input
    public override void NotifyAttached()
    {
        attachedFrame = Time.frameCount;
        base.NotifyAttached();
    }

    public override void ProcessInput()
    {
        if (!CanReceive())
        {
            return;
        }

        base.ProcessInput();

        if (Time.frameCount == attachedFrame)
        {
            return;
        }

        CheckKeyboardNavigation();

        for (int i = 0; i < actions.Count && CanReceive(); ++i)
        {
            if (instigator != null && actions[i].ID != instigator.ID)
            {
                continue;
            }

            if (CheckNavigation(actions[i]))
            {
                rwInputController.Instance.SetNavigatingPlayer(actions[i].ID);
                break;
            }
        }
    }

    protected virtual bool CheckNavigation(rwPlayerActions action)
    {
        Vector2 direction = GetNavigationDirection(action);
        if (direction != Vector2.zero)
        {
            ShiftElement(direction);
            return true;
        }

        if (action.SelectButtonPressed)
        {
            return NotifyPressed();
        }

        if (action.BackButtonPressed)
        {
            return BackoutPressed();
        }

        return false;
    }

    protected virtual void CheckKeyboardNavigation()
    {
    }

    // the direction the menu stick was pushed this frame, along its larger axis
    protected Vector2 GetNavigationDirection(rwPlayerActions action)
    {
        float moveX = action.MenuXAxis;
        float moveY = action.MenuYAxis;

        if (Mathf.Abs(moveY) > Mathf.Abs(moveX))
        {
            if (Mathf.Abs(action.MenuYAxisPrev) <= navigationThreshold && Mathf.Abs(moveY) > navigationThreshold)
            {
                return (moveY > 0.0f) ? Vector2.up : Vector2.down;
            }
        }
        else if (Mathf.Abs(action.MenuXAxisPrev) <= navigationThreshold && Mathf.Abs(moveX) > navigationThreshold)
        {
            return (moveX > 0.0f) ? Vector2.right : Vector2.left;
        }

        return Vector2.zero;
    }

    protected virtual void JumpToElement(rwUIElement newElement)
    {
        if (newElement == null)
        {
            return;
        }

        if (currentElement != null && currentElement != newElement)
        {
            currentElement.Deselect();
        }

        currentElement = newElement;
        currentElement.SetOwningLayer(this);
        currentElement.Select();
    }

    protected virtual void ShiftElement(Vector2 direction)
    {
        if (currentElement == null)
        {
            JumpToElement(startingElement);
            return;
        }

        rwUIElement newElement = currentElement.GetNextElement(direction);

        if (newElement != null && newElement != currentElement)
        {
            JumpToElement(newElement);
            rwAudioMaster.PlayClip(rwCueName.MENU_NAVIGATE);
        }
        else
        {
            currentElement.Input(direction);
        }
    }

    protected virtual bool NotifyPressed()
    {
        if (currentElement == null)
        {
            return false;
        }

        bCancelled = false;
        currentElement.Notify();

        rwAudioMaster.PlayClip(bCancelled ? rwCueName.MENU_DENIED : rwCueName.MENU_ACCEPT);

        return true;
    }

    protected virtual bool BackoutPressed()
    {
        bWantsBackout = true;
        rwAudioMaster.PlayClip(rwCueName.MENU_BACKOUT);

        return true;
    }
    #endregion
}
