/*
 * The open part of the arena that items can be dropped onto. GetRandomSurfaceSpawnLocation picks
 * a random point inside this object's collider bounds, kept in from the edges by the prefab's own
 * half-size, and casts down onto this object's layer to find the surface point and its normal.
 * When no cast lands it falls back to the top centre of the bounds with an upward normal.
 */
using UnityEngine;

public class rwSpawnSurface : MonoBehaviour
{
    public int maxAttempts = 10;

    public Vector3 GetRandomSurfaceSpawnLocation(GameObject prefab, out Vector3 normal)
    {
        normal = Vector3.up;

        Collider surfaceCollider = GetComponent<Collider>();
        if (surfaceCollider == null)
        {
            return transform.position;
        }
        Bounds bounds = surfaceCollider.bounds;

        Vector3 prefabExtents = Vector3.zero;
        if (prefab != null)
        {
            Collider prefabCollider = prefab.GetComponentInChildren<Collider>();
            if (prefabCollider != null)
            {
                prefabExtents = prefabCollider.bounds.extents;
            }
        }
        float marginX = Mathf.Min(prefabExtents.x, bounds.extents.x);
        float marginZ = Mathf.Min(prefabExtents.z, bounds.extents.z);

        int layerMask = 1 << gameObject.layer;
        float castHeight = bounds.size.y + 1f;
        for (int i = 0; i < maxAttempts; ++i)
        {
            Vector3 origin = new Vector3(
                Random.Range(bounds.min.x + marginX, bounds.max.x - marginX),
                bounds.max.y + 1f,
                Random.Range(bounds.min.z + marginZ, bounds.max.z - marginZ));

            RaycastHit hit;
            if (Physics.Raycast(new Ray(origin, Vector3.down), out hit, castHeight + 1f, layerMask))
            {
                normal = hit.normal;
                return hit.point;
            }
        }

        return new Vector3(bounds.center.x, bounds.max.y, bounds.center.z);
    }
}
