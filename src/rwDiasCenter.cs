/*
 * Lays out player dias objects in evenly spaced slots along a row 2*halfWidth wide. Each dias is
 * given the nearest free slot as seen through the parent camera's viewport, and is turned to face
 * lookAtLoc. Adds and removes only mark the layout dirty, and Update redoes the placement once.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwDiasCenter : MonoBehaviour
{
    public float halfWidth;
    private float slotWidth;

    public Transform lookAtLoc;

    private List<rwPlayerDias> diases = new List<rwPlayerDias>();

    private bool bIsDirty;

    private Camera mainCamera;

	// Use this for initialization
	void Start ()
    {
        // The camera is taken from the parent, so this object must sit under a Camera.
        mainCamera = transform.parent.GetComponent<Camera>();
	}

    public void AddDias(rwPlayerDias dias)
    {
        if(!diases.Contains(dias))
        {
            diases.Add(dias);
            Debug.LogFormat("Adding dias {0} (Count: {1}", dias.name, diases.Count);
        }

        // Marked dirty even when the dias was already present.
        bIsDirty = true;
    }

    public void RemDias(rwPlayerDias dias)
    {
        if (diases.Contains(dias))
        {
            diases.Remove(dias);
        }

        bIsDirty = true;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if(bIsDirty)
        {
            RepositionDiases();
        }
    }

    public float GetSlotWidth()
    {
        int diasCount = diases.Count;
        // For example, halfWidth 3 with 3 diases gives slots 2 units wide.
        return (halfWidth * 2) / diasCount;
    }

    void RepositionDiases()
    {
        List<Vector3> newLocations = new List<Vector3>();

        for(int i = 0; i < diases.Count; ++i)
        {
            // Slot centers start from -halfWidth in world x; y and z come from this transform.
            // Using the example above, they are -2, 0 and 2.
            newLocations.Add(new Vector3(-halfWidth + GetSlotWidth() * i + 0.5f * GetSlotWidth(), transform.position.y, transform.position.z));
        }

        // Greedy match in list order: each dias takes the closest remaining slot, measured in
        // viewport space with depth ignored. Earlier diases therefore choose first, and the slot
        // is then removed so no two diases share it.
        for (int i = 0; i < diases.Count; ++i)
        {
            int bestIndex = 0;
            Vector3 viewLocation = mainCamera.WorldToViewportPoint(diases[i].GetPlayerSpawnLocation());
            viewLocation.z = 0;
            Vector3 worldLocation = mainCamera.WorldToViewportPoint(newLocations[0]);
            worldLocation.z = 0;
            float bestDist = Vector3.Distance(worldLocation, viewLocation);
            for(int j = 0; j < newLocations.Count; ++j)
            {
                worldLocation = mainCamera.WorldToViewportPoint(newLocations[j]);
                worldLocation.z = 0;
                float testDist = Vector3.Distance(worldLocation, viewLocation);
                if (testDist < bestDist)
                {
                    bestDist = testDist;
                    bestIndex = j;
                }
            }

            Debug.LogFormat("Best index: {0} on dias {1} out of {2}", bestIndex, i, newLocations.Count);
            diases[i].transform.position = newLocations[bestIndex];
            diases[i].transform.LookAt(lookAtLoc);
            newLocations.RemoveAt(bestIndex);

            // Parented here after placement.
            diases[i].transform.SetParent(transform);
        }

        bIsDirty = false;
    }
}
