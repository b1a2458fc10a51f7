/*
 * Steps through an ordered list of sub-menu input layers, with one layer active at a time, and
 * slides them all so the active one lines up with this RectTransform. Start detaches every layer,
 * marks the first as startActive, and clears the player manager's persistent player and AI lists.
 * Each Update then does one of three things: backs out, advances once the current layer reports
 * its selection complete, or moves the layers toward the current one. Backing out of the first
 * layer loads the rwLoadScene.MENU scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class rwUICenterCanvasSwap : MonoBehaviour {

    private RectTransform selfRectTransform;
    public List<rwUIInputLayer> subMenus;
    public rwUIDropText subMenuTitle;
    private int currentSubMenuIndex;
    public float subMenuTransitionTime = 1.0f;
    public float snapDistance = 0.1f;

	private void Start ()
    {
		rwPersistanceManager.PlatformServices.SetRichPresence("Mode Select");
        selfRectTransform = GetComponent<RectTransform>();
        for (int i = 0; i<subMenus.Count;i++)
        {
            subMenus[i].DeactivateAndDetach();
        }
        if (subMenus.Count > 0)
        {
            // currentSubMenuIndex is still 0 at this point, so the first layer is the one that
            // starts active.
            subMenus[currentSubMenuIndex].startActive = true;
        }
        rwPersistanceManager.Instance.GetPlayerManager().ClearPersistantPlayerList();
        rwPersistanceManager.Instance.GetPlayerManager().ClearPersistantAIList();
    }
	
	private void Update ()
    {
	    // Guards both an empty list and an out-of-range index before subMenus is indexed.
	    if (currentSubMenuIndex < 0 || currentSubMenuIndex >= subMenus.Count)
        {
            return;
        }

        // dealing with stepping back a menu
	    if (subMenus[currentSubMenuIndex].WantsBackout)
        {
            this.MenuBackOut();
            return;
        }

        // dealing with subMenu change
        if (subMenus[currentSubMenuIndex].IsSelectionComplete && !AllMenusComplete)
        {
            // Input is cut off before detaching, so the finished layer takes no further input.
            subMenus[currentSubMenuIndex].canRecieve = false;
            subMenus[currentSubMenuIndex].DeactivateAndDetach();
            ++currentSubMenuIndex;
            subMenus[currentSubMenuIndex].ActivateAndAttach();
            UpdateSubMenuTitle();
            // Returning here lets repositioning toward the new layer start on the next frame.
            return;
        }

        // dealing with snapping to the next menu layer
        if (Vector2.Distance(subMenus[currentSubMenuIndex].Rect.anchoredPosition, selfRectTransform.anchoredPosition) > snapDistance)
        {
            UpdateSubMenuPositions();
        }
        else if (!subMenus[currentSubMenuIndex].CanReceive() && !rwPersistanceManager.IsSettingsMenuOpen())
        {
        }
	}

    private void UpdateSubMenuPositions()
    {
        // Every layer shifts by the same offset, which preserves their spacing. Each step is the
        // remaining gap times deltaTime/subMenuTransitionTime, so the motion slows as the gap
        // shrinks. Example: a gap of 100, deltaTime 0.02 and a transition time of 1 move 2 units
        // this frame.
        Vector2 worldDifference = selfRectTransform.anchoredPosition - subMenus[currentSubMenuIndex].Rect.anchoredPosition;
        Vector2 lerpOffset = Vector2.zero;
        if (worldDifference.magnitude < snapDistance)
        {
            // Inside snapDistance, the whole remaining gap is closed in one step so the layer
            // lands exactly.
            lerpOffset = worldDifference;
        }
        else
        {
            lerpOffset = worldDifference * (Time.deltaTime / subMenuTransitionTime);
        }

        for (int i = 0; i < subMenus.Count; i++)
        {
            Vector2 childPos = subMenus[i].Rect.anchoredPosition;
            childPos += lerpOffset;
            subMenus[i].Rect.anchoredPosition = childPos;
        }
    }

    protected void UpdateSubMenuTitle()
    {
        subMenus[currentSubMenuIndex].PrepVisibility();
        if (subMenuTitle)
        {
            subMenuTitle.ChangeText(subMenus[currentSubMenuIndex].inputLayerName);
            rwUISineBlink sineBlink = subMenuTitle.GetComponent<rwUISineBlink>();
            if (sineBlink != null)
            {
                // The title blinks for twice the transition time.
                sineBlink.StartSineBlink(subMenuTransitionTime * 2.0f, true);
            }
        }

    }

    public bool AllMenusComplete
    {
        get
        {
            // This is true only on the last layer, and only once that layer reports completion.
            return currentSubMenuIndex == subMenus.Count - 1 && subMenus[currentSubMenuIndex].IsSelectionComplete;
        }
    }

    public void MenuBackOut()
    {
        // The previous layer's completion flag is cleared after re-attaching it. Otherwise Update
        // would see it complete and advance straight back.
        if (currentSubMenuIndex > 0)
        {
            subMenus[currentSubMenuIndex].AcknowledgeBackout();
            subMenus[currentSubMenuIndex].DeactivateAndDetach();
            --currentSubMenuIndex;
            subMenus[currentSubMenuIndex].ActivateAndAttach();
            subMenus[currentSubMenuIndex].SetSelectionComplete(false);
            UpdateSubMenuTitle();
        }
        else
        {
            subMenus[currentSubMenuIndex].AcknowledgeBackout();
            // The backout is acknowledged before the scene load so the layer stops requesting it.
            rwLoadingScreen.LoadScene(rwLoadScene.MENU);
        }
    }
}
