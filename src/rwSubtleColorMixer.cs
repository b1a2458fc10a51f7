using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Changes a color within a range of color space and adds a slight
/// bias force when hitting the end of the color space to keep the 
/// color from staying at one end for a long time or showing
/// some pattern with the hitting of one bound
/// </summary>
[RequireComponent(typeof(Image))]
public class rwSubtleColorMixer : MonoBehaviour {

    private Image sourceImg;

    public float maxColorStrength;
    public float minColorStrength;

    private Color currentColor; 
    private Vector3 deltaDir;
    private Vector3 colorVector;
    public float maxDeltaForce; 
    // Use this for initialization
    void Start () {
        sourceImg = GetComponent<Image>();
        MakeSafeColor();
        MakeNewDelta();
        sourceImg.color = currentColor;
	}
	
	// Update is called once per frame
	void Update () {
        ShiftColor();
        sourceImg.color = currentColor;
    }


    void AddDeltaSpice(float maxDeiv)
    {
        deltaDir += new Vector3(Random.Range(-maxDeiv, maxDeiv), Random.Range(-maxDeiv, maxDeiv), Random.Range(-maxDeiv, maxDeiv));
        deltaDir.Normalize();
    }

    void ShiftColor()
    {
        // check for bounds
        // and add nudge of deltaDir to try keeping the color moving along
        // all axis( try to keep offseting end around)
        colorVector += deltaDir*maxDeltaForce*Time.deltaTime;

        if (colorVector.x > 1.0f)
        {
            colorVector.x = 1.0f;
            if (deltaDir.x > 0.0f)
            {
                deltaDir.x = -deltaDir.x;
                AddDeltaSpice(0.01f);
            }
        }
        else if (colorVector.x < 0.0f)
        {
            colorVector.x = 0.0f;
            if (deltaDir.x < 0.0f)
            {
                deltaDir.x = -deltaDir.x;
                AddDeltaSpice(0.01f);
            }
        }

        if (colorVector.y > 1.0f)
        {
            colorVector.y = 1.0f;
            if (deltaDir.y > 0.0f)
            {
                deltaDir.y = -deltaDir.y;
                AddDeltaSpice(0.01f);
            }
        }
        else if (colorVector.y < 0.0f)
        {
            colorVector.y = 0.0f;
            if (deltaDir.y < 0.0f)
            {
                deltaDir.y = -deltaDir.y;
                AddDeltaSpice(0.01f);
            }
        }

        if (colorVector.z > 1.0f)
        {
            colorVector.z = 1.0f;
            if (deltaDir.z > 0.0f)
            {
                deltaDir.z = -deltaDir.z;
                AddDeltaSpice(0.01f);
            }
        }
        else if (colorVector.z < 0.0f)
        {
            colorVector.z = 0.0f;
            if (deltaDir.z < 0.0f)
            {
                deltaDir.z = -deltaDir.z;
                AddDeltaSpice(0.01f);
            }
        }

        if (colorVector.x + colorVector.y + colorVector.z >= maxColorStrength)
        {
            colorVector *= maxColorStrength / (colorVector.x + colorVector.y + colorVector.z);
            // bounce along tangent
            deltaDir = Vector3.Reflect(deltaDir, -colorVector.normalized);
            AddDeltaSpice(0.01f);
        }
        else if (colorVector.x + colorVector.y + colorVector.z <= minColorStrength )
        {
            colorVector = colorVector.normalized * minColorStrength;
            // bounce along tangent
            deltaDir = Vector3.Reflect(deltaDir, -colorVector.normalized);
            AddDeltaSpice(0.01f);
        }

        currentColor.r = Mathf.Abs(colorVector.x);
        currentColor.g = Mathf.Abs(colorVector.y);
        currentColor.b = Mathf.Abs(colorVector.z); 

    }

    void MakeNewDelta()
    {
        deltaDir = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
        deltaDir.Normalize();
    }

    void MakeSafeColor()
    {
        colorVector = new Vector3(Random.Range(0.0f, maxColorStrength), Random.Range(0.0f, maxColorStrength), Random.Range(0.0f, maxColorStrength));

        currentColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        float tStrength = maxColorStrength;
            
        currentColor.r = Random.Range(0.0f, tStrength);
        if (currentColor.r > 1.0f)
        {
            currentColor.r = 1.0f;
        }
        tStrength-= currentColor.r;
        currentColor.g = Random.Range(0.0f, tStrength);
        if (currentColor.g > 1.0f)
        {
            currentColor.g = 1.0f;
        }
        tStrength -= currentColor.g;
        currentColor.b = Random.Range(0.0f, tStrength);
        if (currentColor.b > 1.0f)
        {
            currentColor.b = 1.0f;
        }
    }
}
