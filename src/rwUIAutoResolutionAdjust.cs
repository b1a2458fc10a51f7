/*
 * Takes old and new resolutions in AdjustToResolution, whose body does nothing.
 */
using UnityEngine;

public class rwUIAutoResolutionAdjust : MonoBehaviour
{
    public void AdjustToResolution(Vector2 oldResolution, Vector2 newResolution)
    {
    }
}
