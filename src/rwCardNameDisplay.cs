/*
 * Runs a floating name or speech label above a target. It grows with a springy overshoot toward
 * its authored scale, turns about Y, and drifts upward along a curve. After fadeStart it fades out
 * together with its speech bubbles, fires the animator's "end" trigger half a second before
 * maxLifetime, and at the end invokes the completion callback and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwCardNameDisplay : MonoBehaviour
{
	public float rotStart;
	public float rotEnd;

	public float maxLifetime;
	private float lifetime;

	public float fadeStart;

	public float maxDriftUp;
	public float fadeUpLerp;

	// Use this for initialization
	void Start ()
	{
		if (!textMesh)
		{
			textMesh = GetComponent<TextMesh> ();
		}
		if (textMesh && !textMeshRenderer)
		{
			textMeshRenderer = textMesh.GetComponent<Renderer> ();
		}

        cardNameAnimator = gameObject.GetComponent<Animator>();
        hasAnimator = cardNameAnimator != null;

		// The authored scale is captured before the scale is shrunk to 0.1 below, so the grow
		// animation has a target.
		desiredScale = transform.localScale;

		if (backdropTextMesh)
		{
			backdropTextMeshRenderer = backdropTextMesh.GetComponent<Renderer>();
		}

        // Finds the widest bubble and stretches it if the text is wider. For example, text extents
        // of 2 and bubble extents of 1.6 give a multiplier of 1.25, so the scale's x becomes
        // x*1.25 plus additionalMargin.
        SpriteRenderer maxSprite = null;
        for(int i = 0; i < SpeechBubbles.Count; ++i)
        {
            if(maxSprite == null || SpeechBubbles[i].bounds.extents.x > maxSprite.bounds.extents.x)
            {
                maxSprite = SpeechBubbles[i];
            }
        }

        if(maxSprite)
        {
            Bounds textBounds = GetComponent<Renderer>().bounds;
            float multiplier = textBounds.extents.x / maxSprite.bounds.extents.x;

            if (multiplier > 1.0f)
            {
                Vector3 spriteScale = maxSprite.transform.localScale;
                spriteScale.x *= multiplier;
                spriteScale.x += additionalMargin;
                maxSprite.transform.localScale = spriteScale;
            }
        }

        Quaternion localRot = transform.localRotation;
		localRot.eulerAngles = new Vector3 (localRot.eulerAngles.x, rotStart, localRot.eulerAngles.y);
		// Turns the label by rotStart about Y, relative to its current rotation.
		transform.Rotate (new Vector3 (0.0f, rotStart, 0.0f));
		transform.localScale = Vector3.one * 0.1f;
	}

	public float RemainingLifetime
	{
		get
		{
			return maxLifetime - lifetime;
		}
	}

	public void SetTextAndColor(string text, Color color)
	{
		textMesh.text = text;
        originalColor = color;
		textMeshRenderer.material.color = color;

		if(backdropTextMesh != null)
		{
			backdropTextMesh.text = text;
			backdropTextMeshRenderer.material.color = originalBackdropColor;
		}
	}

	public float growAmt;
	private Vector3 growDir = Vector3.one;

	// Update is called once per frame
	void Update ()
	{
		lifetime += rwGameTime.DeltaTime;

		// Scale moves by growDir while growDir accelerates by growAmt. Each time the scale passes
		// desiredScale in the direction of travel, growDir is reversed and halved (1 becomes -0.5,
		// then 0.25), which gives a damped wobble around the target.
		transform.localScale += growDir * rwGameTime.DeltaTime;
		growDir += Vector3.one * growAmt * rwGameTime.DeltaTime;

		if (transform.localScale.x > desiredScale.x && growDir.x > 0)
		{
			growDir *= -0.5f;
		}
		else if (transform.localScale.x < desiredScale.x && growDir.x < 0)
		{
			growDir *= -0.5f;
		}

		if (transform.localRotation.eulerAngles.y != rotEnd && doRotate)
		{
			// While doRotate is set, turns each frame by the gap between rotEnd and the current Y
			// euler angle, scaled by delta time. It stops only when the angles are exactly equal.
			transform.Rotate (new Vector3 (0.0f, -(rotEnd - transform.localRotation.eulerAngles.y) * rwGameTime.DeltaTime, 0.0f));
		}

		if (lifetime > fadeStart)
		{
			Color color = originalColor;
			// Linear fade over the remaining life. For example, with fadeStart 2, maxLifetime 4
			// and lifetime 3, alpha becomes half of the original.
			color.a *= 1.0f - ((lifetime - fadeStart) / (maxLifetime - fadeStart));
			textMeshRenderer.material.color = color;

			// The backdrop follows the text's alpha.
			originalBackdropColor.a = color.a;
			if (backdropTextMeshRenderer != null)
			{
				backdropTextMeshRenderer.material.color = originalBackdropColor;
			}

			for(int i = 0; i < SpeechBubbles.Count; ++i)
            {
				Color bubbleColor = SpeechBubbles[i].color;
                bubbleColor.a *= 1.0f - ((lifetime - fadeStart) / (maxLifetime - fadeStart));
                SpeechBubbles[i].color = bubbleColor;
            }
		}

        // Clearing hasAnimator makes the "end" trigger fire only once.
        if (RemainingLifetime <= 0.5f && hasAnimator)
        {
			cardNameAnimator.SetTrigger("end");
			hasAnimator = false;
        }

		if (RemainingLifetime <= 0.0f)
		{
			// A delegate with a null Target, such as a static method, is not invoked.
			if (speechCompleteCallback != null && speechCompleteCallback.Target != null)
			{
				speechCompleteCallback();
			}

			Destroy (gameObject);
		}

		if (target != null)
		{
			// Follows the target at offset, plus a vertical drift that the curve sets from
			// normalized lifetime (0 to 1).
			transform.position = target.transform.position + offset + Vector3.up * maxDriftUp * floatUpCurve.Evaluate(lifetime / maxLifetime);
		}
    }

    public TextMesh textMesh;
    public Renderer textMeshRenderer;

	public TextMesh backdropTextMesh;
    public Renderer backdropTextMeshRenderer;

    private Animator cardNameAnimator;
    private bool hasAnimator;

	public rwBase target;
    public Vector3 offset;

	public bool doRotate = true;
	private Color originalColor;
    public Color originalBackdropColor;
	public float additionalMargin = 0.1f;
	private Vector3 desiredScale;

	public List<SpriteRenderer> SpeechBubbles;

    public AnimationCurve floatUpCurve;
    public delegate void OnSpeechBubbleComplete();
    public OnSpeechBubbleComplete speechCompleteCallback;
}
