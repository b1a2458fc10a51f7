/*
 * Base for UI elements: on Start it runs the overridable OnStart, which caches this object's
 * RectTransform and its parent's. Subclasses place themselves with SetPositionFromNormalized and
 * reorder siblings with SetFront and SetBack, each of which caches the transforms itself if called
 * before Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class rwUIBase : MonoBehaviour
{
    protected RectTransform baseTransform;
    private RectTransform parentTransform;
    protected Transform ParentTransform { get { return parentTransform; } }

    protected bool hasParent;

    public Canvas parentCanvas;
    protected Vector3 canvasNormalizedPos;

    protected virtual void OnStart()
    {
        GetRectTransforms();
    }

    protected void GetRectTransforms()
    {
        baseTransform = GetComponent<RectTransform>();
        SetParent(baseTransform.parent);
    }

	// Use this for initialization
	void Start () 
    {
        OnStart();
	}

    public virtual void SetPositionFromNormalized(Vector3 position)
    {
        if(baseTransform == null)
        {
            GetRectTransforms();
        }

        canvasNormalizedPos = position;
        // Needs rwGameMode.Instance and a CanvasScaler on its game canvas.
        parentCanvas = rwGameMode.Instance.GameCanvas.Canvas;

        CanvasScaler canvasScaler = parentCanvas.GetComponent<CanvasScaler>();
        Vector2 setUIPos = this.baseTransform.anchoredPosition;
        // Normalized values scale by the reference resolution, not the screen size: (0.5, 0.25)
        // with 1920x1080 gives the anchored position (960, 270), and z is unused.
        setUIPos.x = position.x * canvasScaler.referenceResolution.x;
        setUIPos.y = position.y * canvasScaler.referenceResolution.y;

        if(setUIPos != baseTransform.anchoredPosition)
        {
            baseTransform.anchoredPosition = setUIPos;
            baseTransform.localScale = Vector3.one;
        }
    }

    public void SetParent(Transform parentTrans)
    {
        // A null parent leaves the earlier values in place; a parent without a RectTransform sets
        // hasParent to false.
        if(parentTrans)
        {
            parentTransform = parentTrans.GetComponent<RectTransform>();
            hasParent = parentTransform != null;
        }
    }

    public void SetFront()
    {
        // Before Start this runs the full OnStart, so an override's extra work runs here and again
        // when Start fires.
        if(!baseTransform)
        {
            OnStart();
        }

        // The last sibling draws on top in Unity UI, and SetBack's first sibling draws beneath the
        // others.
        baseTransform.SetAsLastSibling();
    }

    public void SetBack()
    {
        if(!baseTransform)
        {
            OnStart();
        }

        baseTransform.SetAsFirstSibling();
    }


}
