/*
 * Keeps one object from a list of corner techs switched on and publishes its name on the
 * blackboard under "feild_corner_tech", so a later write to that key switches corners through the
 * callback. On start it turns on the preset ActiveCornerTech, or else the first entry in the list.
 * DisableCorners turns every entry off and blocks later activation. GetRandomPointBetweenCorners
 * picks a random point inside the box spanned by the active object and its children.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwCornerManager : rwBase
{
    public List<GameObject> CornerTechs;
    public GameObject ActiveCornerTech;
    private bool cornersEnabled = true;

    protected override void OnStart()
    {
        GetReferences(false);

        string activeCorner = string.Empty;

        if(cornersEnabled)
        {
            //if there's an active corner set, activate it
            if (ActiveCornerTech)
            {
                ActivateCornerTech(ActiveCornerTech.name);
                activeCorner = ActiveCornerTech.name;
            }
            //otherwise grab the first one (super uber convenience, but probably doesn't hurt)
            else if (CornerTechs.Count > 0)
            {
                ActivateCornerTech(CornerTechs[0].name);
                activeCorner = CornerTechs[0].name;
            }
        }

        // The key starts with the name activated above, or with an empty name if corners are
        // disabled or the list is empty. Each later write to the key runs CornerTechCallback.
        board.InitValue("feild_corner_tech",
            activeCorner, new rwBlackboard.ValueChanged(CornerTechCallback), false);
    }

    void CornerTechCallback(object cornerTechName)
    {
        // The blackboard value arrives as object and is cast to string, so a value of another type
        // would throw InvalidCastException here.
        ActivateCornerTech((string)cornerTechName);
    }

    protected override void OnDestroyCleanup()
    {
        board.RemCallback("feild_corner_tech", 
            ActiveCornerTech.name, new rwBlackboard.ValueChanged(CornerTechCallback));
        base.OnDestroyCleanup();
    }

    /// <summary>
    /// Disables the corner techs
    /// </summary>
    public void DisableCorners()
    {
        cornersEnabled = false;

        for(int i = 0; i < CornerTechs.Count; ++i)
        {
            CornerTechs[i].SetActive(false);
        }
    }

    public void ActivateCornerTech(string cornerName)
    {
        // After DisableCorners has run, every activation request is ignored, including requests
        // that come from the blackboard.
        if (cornersEnabled == false) return;

        for(int i = 0; i < CornerTechs.Count; ++i)
        {
            // Matching is by GameObject name. Every entry with a different name is switched off,
            // so only the matching entries remain active.
            if(CornerTechs[i].name == cornerName)
            {
                CornerTechs[i].SetActive(true);
                ActiveCornerTech = CornerTechs[i];
            }
            else
            {
                CornerTechs[i].SetActive(false);
            }
        }

        // If no entry matched, the loop switched off the previous active corner too. This turns it
        // back on and logs the miss, so an unknown name leaves the earlier corner showing.
        if(ActiveCornerTech && !ActiveCornerTech.activeSelf)
        {
            ActiveCornerTech.SetActive(true);
            Debug.LogErrorFormat("Could not find {0} in the Corner tech list", cornerName);
        }
    }

    public Vector3 GetRandomPointBetweenCorners()
    {
        if(!ActiveCornerTech)
        {
            Debug.LogWarningFormat("No active corner tech - returning <0,0,0>");
            return Vector3.zero;
        }

        // The box starts as a single point at the parent's position and grows to enclose the world
        // position of each child.
        Vector3 returnPos = ActiveCornerTech.transform.position;
        Vector3 maxBounds = returnPos;
        Vector3 minBounds = returnPos;

        for(int i = 0; i < ActiveCornerTech.transform.childCount; ++i)
        {
            Vector3 cornerPos = ActiveCornerTech.transform.GetChild(i).position;

            // The else-if is enough because min never exceeds max, so a coordinate can only push
            // out one side of an axis.
            if(cornerPos.x > maxBounds.x)
            {
                maxBounds.x = cornerPos.x;
            }
            else if(cornerPos.x < minBounds.x)
            {
                minBounds.x = cornerPos.x;
            }

            if (cornerPos.y > maxBounds.y)
            {
                maxBounds.y = cornerPos.y;
            }
            else if (cornerPos.y < minBounds.y)
            {
                minBounds.y = cornerPos.y;
            }
            if (cornerPos.z > maxBounds.z)
            {
                maxBounds.z = cornerPos.z;
            }
            else if (cornerPos.z < minBounds.z)
            {
                minBounds.z = cornerPos.z;
            }
        }

        // Each axis is drawn on its own and uniformly. For example, min x -5, max x 5 and a random
        // 0.25 give -5 + 10 * 0.25 = -2.5. With no children the box has no size and the parent's
        // position is returned.
        returnPos.x = minBounds.x + (maxBounds.x - minBounds.x) * 
            UnityEngine.Random.Range(0.0f, 1.0f);
        returnPos.y = minBounds.y + (maxBounds.y - minBounds.y) * 
            UnityEngine.Random.Range(0.0f, 1.0f);
        returnPos.z = minBounds.z + (maxBounds.z - minBounds.z) * 
            UnityEngine.Random.Range(0.0f, 1.0f);

        return returnPos;
    }
}
