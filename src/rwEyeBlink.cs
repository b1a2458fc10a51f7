using UnityEngine;

public class rwEyeBlink : MonoBehaviour
{
    public float maxBlinkPeriod = 0.0f;
    private float currentBlinkTime = 0.0f;
    private bool isClosing = false;

    public Vector3 blinkScale;
    public Vector3 originalScale;
    public float blinkSlerp;
    public float timeScaleMod = 1.0f;

    // Use this for initialization
    void Start ()
    {
        originalScale = transform.localScale;
    }

    public void Blink()
    {
        currentBlinkTime = 0.0f;
        isClosing = true;
    }

    // Update is called once per frame
    void Update ()
    {
        //do the blinky-eye thing
        if (currentBlinkTime <= 0.0f)
        {
            //start the blink
            if (isClosing)
            {
                transform.localScale = Vector3.Slerp(transform.localScale, blinkScale, blinkSlerp);
                if (transform.localScale == blinkScale)
                {
                    isClosing = false;
                }
            }
            //start the unblink
            else
            {
                transform.localScale = Vector3.Slerp(transform.localScale, originalScale, blinkSlerp);
                //if we're done, set the blink time random
                if (transform.localScale == originalScale)
                {
                    isClosing = true;
                    currentBlinkTime = Random.Range(0.1f, maxBlinkPeriod);
                }
            }
        }
        else
        {
            currentBlinkTime -= Time.deltaTime * timeScaleMod;
        }
    }
}
