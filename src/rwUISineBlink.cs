/*
 * Blinks an Image, a Text or a drop text by switching its alpha between 0 and 1 each time a sine
 * wave crosses zero. After each flip the wave speeds up, so the blinks come faster. This runs for
 * the requested time, then continues until visibility matches the requested end state.
 */
using UnityEngine;
using UnityEngine.UI;

public class rwUISineBlink : MonoBehaviour
{
    protected Image imageRef;
    protected Text textRef;
    protected rwUIDropText dropText;

    protected float lastValue;
    protected float duration;
    protected float curTime;
    protected bool isVisible = true;
    protected bool shouldEndVisible = true;

    public float initialSineMod = 1.0f;

    protected float mod = 1.0f;
    public float modStart = 1.0f;
    public float modInc = 1.0f;

    void Start()
    {
        imageRef = GetComponent<Image>();
        textRef = GetComponent<Text>();
        dropText = GetComponent<rwUIDropText>();
    }

    private bool IsInDesiredEndState()
    {
        return isVisible == shouldEndVisible;
    }

    void FixedUpdate()
    {
        // Past the duration, blinking only continues until the end state is reached.
        if (curTime < duration || (curTime > duration && !IsInDesiredEndState()))
        {
            curTime += Time.fixedDeltaTime;
            // Zero crossings fall every 1/(initialSineMod*mod) seconds of the wave's argument. For
            // example, with both at 1, the first crossing is at 1 second, and mod then rises by
            // modInc.
            float val = Mathf.Sin(curTime * Mathf.PI * initialSineMod * mod);

            // A value approximately equal to zero also counts as a crossing.
            if ((val > 0 && lastValue < 0) || (val < 0 && lastValue > 0) || Mathf.Approximately(0.0f, val))
            {
                FlipRenderers();
            }

            lastValue = val;
        }
    }

    protected void FlipRenderers()
    {
        isVisible = !isVisible;

        float destAlpha = (isVisible) ? 1.0f : 0.0f;

        // A drop text takes priority, and the Image and Text are used only without one.
        if(dropText)
        {
            dropText.ChangeAlpha(destAlpha);
        }
        else
        {
            if (imageRef)
            {
                // A fade time of 0 applies the alpha at once.
                imageRef.CrossFadeAlpha(destAlpha, 0.0f, true);
            }

            if (textRef)
            {
                textRef.CrossFadeAlpha(destAlpha, 0.0f, true);
            }
        }

        mod += modInc;
    }

    public void StartSineBlink(float totalTime, bool endVisible = true)
    {
        shouldEndVisible = endVisible;

        // Forcing visible and then flipping starts the blink hidden. mod is reset again because
        // the flip raised it.
        isVisible = true;
        mod = modStart;

        FlipRenderers();

        mod = modStart;

        // With lastValue at 0, the first sample is not read as a sign change.
        lastValue = 0.0f;
        curTime = 0.0f;
        duration = totalTime;
    }
}
