/*
 * The marker drawn on the field under a character (its projector). Every frame it drops straight
 * down from the projector onto the "FieldLayer" ground and, if it has a height indicator, stretches
 * that line from the marker up to the projector. It takes a colour, can be shown or hidden, grows
 * in from nothing with StartIntroScale, and swells briefly on Bounce when the character is hit.
 */
using UnityEngine;

public class rwCharacterReticle : MonoBehaviour
{
    public rwLineHeight heightIndicator;
    public float groundOffset = 0.05f;
    public float maxGroundDistance = 100f;
    public float introScaleDuration = 0.5f;
    public float bounceScale = 1.4f;
    public float bounceDuration = 0.25f;

    protected GameObject projector;
    protected Vector3 baseScale = Vector3.one;
    protected float introTime = -1f;
    protected float bounceTime = -1f;

    void Awake()
    {
        baseScale = transform.localScale;
    }

    public void SetProjector(GameObject newProjector)
    {
        projector = newProjector;
        FollowProjector();
    }

    public void SetColor(Color color)
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; ++i)
        {
            renderers[i].material.color = color;
        }
    }

    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    public void StartIntroScale()
    {
        introTime = 0f;
        UpdateScale();
    }

    public void Bounce()
    {
        bounceTime = 0f;
    }

    void LateUpdate()
    {
        FollowProjector();

        float dt = Time.deltaTime;
        if (introTime >= 0f)
        {
            introTime += dt;
            if (introTime >= introScaleDuration)
            {
                introTime = -1f;
            }
        }
        if (bounceTime >= 0f)
        {
            bounceTime += dt;
            if (bounceTime >= bounceDuration)
            {
                bounceTime = -1f;
            }
        }
        UpdateScale();
    }

    protected void FollowProjector()
    {
        if (!projector)
        {
            return;
        }

        Vector3 origin = projector.transform.position;
        RaycastHit groundHit;
        int layerMask = 1 << LayerMask.NameToLayer("FieldLayer");
        if (Physics.Raycast(new Ray(origin, Vector3.down), out groundHit, maxGroundDistance, layerMask))
        {
            transform.position = groundHit.point + groundHit.normal * groundOffset;
        }
        else
        {
            transform.position = new Vector3(origin.x, transform.position.y, origin.z);
        }

        if (heightIndicator)
        {
            heightIndicator.SetEnds(transform.position, origin);
        }
    }

    protected void UpdateScale()
    {
        float scale = 1f;
        if (introTime >= 0f)
        {
            scale *= (introScaleDuration > 0f) ? Mathf.Clamp01(introTime / introScaleDuration) : 1f;
        }
        if (bounceTime >= 0f && bounceDuration > 0f)
        {
            scale *= 1f + (bounceScale - 1f) * Mathf.Sin(Mathf.PI * Mathf.Clamp01(bounceTime / bounceDuration));
        }
        transform.localScale = baseScale * scale;
    }
}
