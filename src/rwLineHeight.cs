/*
 * A line from the ground up to an object, showing how high it is. SetEnds places the two ends of
 * the line renderer.
 */
using UnityEngine;

public class rwLineHeight : MonoBehaviour
{
    public LineRenderer lineRenderer;

    public void SetEnds(Vector3 bottom, Vector3 top)
    {
        if (lineRenderer == null)
        {
            lineRenderer = GetComponent<LineRenderer>();
        }
        if (lineRenderer)
        {
            lineRenderer.SetPosition(0, bottom);
            lineRenderer.SetPosition(1, top);
        }
    }
}
