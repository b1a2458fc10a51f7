/*
 * Makes its object follow a target transform, closing chaseSpeed of the remaining distance per
 * second (plus an offset). Without a target it stays where it is.
 */
using UnityEngine;

public class rwChaseTransform : MonoBehaviour
{
    public Transform target;
    public Vector3 offset = Vector3.zero;
    public float chaseSpeed = 10f;

    public void SetTarget(Transform newTarget)
    {
        target = newTarget;
    }

    void LateUpdate()
    {
        if (target)
        {
            transform.position = Vector3.Lerp(transform.position, target.position + offset, Mathf.Clamp01(chaseSpeed * Time.deltaTime));
        }
    }
}
