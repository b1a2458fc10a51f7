/*
 * Marks a point in the world (its transform plus an offset) that a canvas element follows.
 * ViewportPoint runs that point through the main camera, for the canvas element to place itself
 * on its canvas. HashID tells translators apart.
 */
using UnityEngine;

public class rwWorldToCanvasTranslator : MonoBehaviour
{
    private static int nextHashID = 1;
    private int hashID;

    public Vector3 worldOffset = Vector3.zero;

    public int HashID
    {
        get
        {
            if (hashID == 0)
            {
                hashID = nextHashID++;
            }
            return hashID;
        }
    }

    public Vector3 WorldPosition { get { return transform.position + worldOffset; } }

    // The point in viewport space; z is the distance in front of the camera (negative behind it).
    // With no camera it reads as the middle of the screen.
    public Vector3 ViewportPoint
    {
        get
        {
            Camera cam = rwCamera.MainCamera;
            if (cam == null)
            {
                return new Vector3(0.5f, 0.5f, 1f);
            }
            return cam.WorldToViewportPoint(WorldPosition);
        }
    }
}
