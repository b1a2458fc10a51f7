/*
 * Launches a physics object with a random force, then keeps it facing a target, which is the
 * active camera by default. While the object rises, maxHeight tracks its peak. Once it falls, it
 * shrinks in proportion to its height over that peak and gets an extra downward push every frame.
 */
using UnityEngine;

public class rwInGameNotification : MonoBehaviour
{
    public GameObject alignTo;

    public float maxHeight;

    public Vector2 yRange = new Vector2(800, 900);
    public Vector2 xRange = new Vector2(-100, 100);
    public Vector2 zRange = new Vector2(-100, 100);

    private void Start()
    {
        // This needs a Rigidbody on the same object. Each range gives the min and max of one force
        // component.
        gameObject.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(xRange.x, xRange.y), Random.Range(yRange.x, yRange.y), Random.Range(zRange.x, zRange.y)));
        if(alignTo == null)
        {
            alignTo = rwCamera.ActiveInstance.gameObject;
        }
    }

    private void Update()
    {
        if(gameObject.transform.position.y >= maxHeight)
        {
            maxHeight = gameObject.transform.position.y;
        }
        else
        {
            Vector3 newScale = gameObject.transform.localScale;
            // Example: a peak of 10 and a height of 4 give scale 0.4. Min caps the scale at 1.
            float maxScale = Mathf.Min(1,gameObject.transform.position.y / maxHeight);
            newScale = Vector3.one * maxScale;

            // A height below zero makes the ratio negative, so the scale is clamped to zero
            // instead of turning the object inside out.
            if (newScale.x <= 0)
            {
                newScale = Vector3.zero;
            }
            gameObject.transform.localScale = newScale;

            gameObject.GetComponent<Rigidbody>().AddForce(new Vector3(0, -5, 0));
        }
        
        gameObject.transform.LookAt(alignTo.transform.position);
    }
}
