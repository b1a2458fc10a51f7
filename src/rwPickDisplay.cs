/*
 * Shows a list of pick strings as one spawned rwPickText child per entry, under a title taken from
 * the rwUIDropText on the same object. SetPick and RemovePick edit the string list, and then
 * UpdatePicks brings the child count in line with it by spawning, rewriting or destroying
 * children.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwPickDisplay : MonoBehaviour 
{
    private rwUIDropText title;
    public GameObject pickTextPrefab;

    private List<string> picks = new List<string>();
    private List<rwPickText> picksText = new List<rwPickText>();

    private void Awake()
    {
        title = GetComponent<rwUIDropText>();
    }

    protected virtual void UpdatePicks()
    {
        // Growing fills only the new children; children already shown keep their text.
        if(picks.Count > picksText.Count)
        {
            for(int i = picksText.Count; i < picks.Count; ++i)
            {
                GameObject text = GameObject.Instantiate(pickTextPrefab, transform);
                rwPickText txt = text.GetComponent<rwPickText>();
                // A prefab without rwPickText is destroyed and skipped, which leaves the child
                // list shorter than the pick list, so the next update tries to spawn that child
                // again.
                if(!txt)
                {
                    Debug.LogErrorFormat("There is no rwPickText on the prefab object {0}", pickTextPrefab.name);
                    GameObject.Destroy(text);
                    continue;
                }

                picksText.Add(txt);
                txt.SetPick(picks[i]);
            }
        }
        else if(picks.Count == picksText.Count)
        {
            for(int i = 0; i < picksText.Count; ++i)
            {
                picksText[i].SetPick(picks[i]);
            }
        }
        else if(picks.Count < picksText.Count)
        {
            // Trims from the end, destroying each surplus child: 5 children for 3 picks removes
            // the children at 4 and then 3. The children left are rewritten, as a pick removed
            // from the start or middle shifts the rest.
            for(int i = picksText.Count - 1; i >= picks.Count; --i)
            {
                picksText[i].RemovePick();
                picksText.RemoveAt(i);
            }
            for(int i = 0; i < picksText.Count; ++i)
            {
                picksText[i].SetPick(picks[i]);
            }
        }

        AlignPickText();
    }

    protected virtual void AlignPickText()
    {
        for(int i = 0; i < picksText.Count; ++i)
        {
            
        }
    }

    public virtual void SetTitle(string titleText)
    {
        title.ChangeText(titleText);
    }
    public virtual bool SetPick(int pickIdx, string pick)
    {
        // An index may replace an existing pick or append exactly at the end, so the list never
        // has gaps: with 2 picks, index 2 appends and index 3 is refused.
        if(pickIdx > picks.Count)
        {
            return false;
        }

        if(pickIdx == picks.Count)
        {
            picks.Add(pick);
        }
        else
        {
            picks[pickIdx] = pick;
        }

        UpdatePicks();

        return true;
    }
    public virtual bool RemovePick(int indx)
    {
        if(indx < 0 || indx >= picks.Count)
        {
            return false;
        }
        
        picks.RemoveAt(indx);

        UpdatePicks();

        return true;
    }
}
