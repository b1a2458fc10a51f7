/*
 * Turns on depth texture rendering for the attached camera once, at start, when enable is true.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableDepthBuffer : MonoBehaviour
{
	public bool enable = true;

	// Use this for initialization
	void Start ()
    {
        Set();
	}

    void Set()
    {
        if(enable)
        {
            this.GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;
        }
    }
}
