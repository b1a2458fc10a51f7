/*
 * Keeps its object turned toward a target (an effect facing the camera, for example).
 */
using UnityEngine;

public class rwAlwaysLookAt : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        if (target)
        {
            transform.LookAt(target.position);
        }
    }
}
