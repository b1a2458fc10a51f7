/*
 * Base of canvas elements that follow a world point through a linked rwWorldToCanvasTranslator.
 * Each frame it works out where the point falls on the parent canvas. A point outside the view, or
 * behind the camera, is off screen: its position is then held inside the canvas edges and
 * offScreenDir points from the centre of the screen toward it. Subclasses hook in through OnStart,
 * OnUpdate and OnOffscreenChanged, which is called when the on/off-screen state flips and on the
 * first update after a new link. The element's rect is moved to LocalPos only while
 * shouldUpdateRect is set. A translator that has been destroyed clears the link.
 */
using UnityEngine;

public class rwLinkedCanvasPos : MonoBehaviour
{
    [Tooltip("How far inside the canvas edges an off-screen element is kept")]
    public float edgePadding = 40f;

    protected rwWorldToCanvasTranslator linkedTranslator;
    protected bool hasLink;
    protected bool isOffScreen;
    protected Vector3 offScreenDir = Vector3.zero;
    protected bool shouldUpdateRect = true;
    protected Vector3 localPos = Vector3.zero;
    // Set by a new link so the first update reports the on/off-screen state even if unchanged.
    private bool linkChanged;

    void Start()
    {
        OnStart();
    }

    void Update()
    {
        OnUpdate();
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnUpdate()
    {
        if (!hasLink)
        {
            return;
        }
        if (!linkedTranslator)
        {
            ClearLinkedTranslator();
            return;
        }

        UpdateCanvasPosition();

        if (shouldUpdateRect)
        {
            transform.localPosition = localPos;
        }
    }

    protected virtual void OnOffscreenChanged()
    {
    }

    protected void UpdateCanvasPosition()
    {
        Vector2 canvasSize = GetCanvasSize();
        Vector3 viewport = linkedTranslator.ViewportPoint;
        bool behindCamera = viewport.z < 0f;
        if (behindCamera)
        {
            viewport.x = 1f - viewport.x;
            viewport.y = 1f - viewport.y;
        }

        bool offScreen = behindCamera || viewport.x < 0f || viewport.x > 1f || viewport.y < 0f || viewport.y > 1f;

        Vector3 fromCenter = new Vector3(viewport.x - 0.5f, viewport.y - 0.5f, 0f);
        offScreenDir = fromCenter.sqrMagnitude > 0f ? fromCenter.normalized : Vector3.down;

        Vector3 pos = new Vector3(fromCenter.x * canvasSize.x, fromCenter.y * canvasSize.y, 0f);
        if (offScreen)
        {
            float halfWidth = Mathf.Max(0f, canvasSize.x * 0.5f - edgePadding);
            float halfHeight = Mathf.Max(0f, canvasSize.y * 0.5f - edgePadding);
            pos.x = Mathf.Clamp(pos.x, -halfWidth, halfWidth);
            pos.y = Mathf.Clamp(pos.y, -halfHeight, halfHeight);
        }
        localPos = pos;

        if (offScreen != isOffScreen || linkChanged)
        {
            linkChanged = false;
            isOffScreen = offScreen;
            OnOffscreenChanged();
        }
    }

    protected Vector2 GetCanvasSize()
    {
        RectTransform parentRect = transform.parent as RectTransform;
        if (parentRect != null && parentRect.sizeDelta.x > 0f && parentRect.sizeDelta.y > 0f)
        {
            return parentRect.sizeDelta;
        }
        return new Vector2(Screen.width, Screen.height);
    }

    public bool IsOffscreen { get { return isOffScreen; } }

    public bool HasLinkedTranslator { get { return hasLink; } }

    public rwWorldToCanvasTranslator LinkedTranslator { get { return linkedTranslator; } }

    public Vector3 LocalPos { get { return localPos; } }

    public virtual void SetLinkedTranslator(rwWorldToCanvasTranslator translator)
    {
        linkedTranslator = translator;
        hasLink = translator != null;
        linkChanged = hasLink;
    }

    public virtual void ClearLinkedTranslator()
    {
        linkedTranslator = null;
        hasLink = false;
    }
}
