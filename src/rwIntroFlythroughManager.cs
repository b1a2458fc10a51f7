/*
 * Runs a chain of intro cameras before play and then hands control back. BeginIntroFlythrough
 * turns off the game camera, starts the first intro camera, links each camera to the next with the
 * game camera last, and locks all player input. Update then polls the current camera and advances
 * the index when that camera goes inactive. Past the last camera, FlythroughEnd deactivates all
 * intro cameras, lifts the input restrictions and marks the intro complete.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwIntroFlythroughManager : MonoBehaviour {
    public int introCameraIndex;
    rwGameCamera temporarilyDisabledCamera;
    bool bStartedIntro;
    bool bCompletedIntro; 
	
	public List<rwGameIntroCamera> introCameras = new List<rwGameIntroCamera>();

	// Update is called once per frame
	void Update ()
    {
		// Polled only between BeginIntroFlythrough and completion; with an empty camera list,
		// DoFlythroughs reports done on the first frame.
		if (bStartedIntro && !IsComplete() && DoFlythroughs())
        {
            FlythroughEnd();
        }
    }

    protected virtual bool DoFlythroughs()
    {
        bool bDoneFlyingThroughAll = false;

        if (introCameraIndex < introCameras.Count)
        {
            // A camera that reports itself inactive counts as finished, and the previous camera is
            // deactivated explicitly when the index moves on.
            if (!introCameras[introCameraIndex].IsCameraActive())
            {
                ++introCameraIndex;
                if (introCameraIndex < introCameras.Count)
                {
                    // Deactivate old camera
                    introCameras[introCameraIndex - 1].DeactivateCamera();
                }
                else
                {
                    // We're done doing flybys!
                    bDoneFlyingThroughAll = true;
                }
            }
        }
        else
        {
            // We're done doing flybys!
            bDoneFlyingThroughAll = true;
        }

        return bDoneFlyingThroughAll;
    }

    protected virtual void FlythroughEnd()
    {
		for (int i = 0; i < introCameras.Count; ++i)
		{
			introCameras[i].DeactivateCamera ();
		}
        rwPersistantPlayerManager.Instance.SetPlayerInputRestrictions(rwInputRestrictions.NONE);
        bCompletedIntro = true;
    }

    public virtual bool IsComplete()
    {
        return bCompletedIntro;
    }

    public virtual void BeginIntroFlythrough()
    {
        introCameraIndex = 0;
        // The scene's game camera is found by type and becomes the last link of the chain.
        temporarilyDisabledCamera = FindObjectOfType<rwGameCamera>();
        temporarilyDisabledCamera.DeactivateCamera();

        if (introCameraIndex < introCameras.Count)
        {
            introCameras[introCameraIndex].ActivateCamera();
        }

        for (int i = 0; i < introCameras.Count; ++i)
        {
            if (i < introCameras.Count-1)
            {
                introCameras[i].nextCamera = introCameras[i + 1];
            }
            else
            {
                introCameras[i].nextCamera = temporarilyDisabledCamera;
            }
        }

        bStartedIntro = true;
        rwPersistantPlayerManager.Instance.SetPlayerInputRestrictions(rwInputRestrictions.ALL);
    }

    public virtual void Reset()
    {
        introCameraIndex = 0;
        bCompletedIntro = false;
        bStartedIntro = false;

        for (int i = 0; i < introCameras.Count; ++i)
        {
            introCameras[i].ResetIntroCamera();
        }
    }

    /// <summary>
    /// Ends the intro at once and then resets, so afterwards the index, the started flag and the
    /// completion flag are all back to their initial values.
    /// </summary>
    public virtual void Skip()
    {
        FlythroughEnd();
        Reset();
    }
}
