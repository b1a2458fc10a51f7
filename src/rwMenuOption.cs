/*
 * One node in a menu graph, holding four neighbour links and an action that runs on press. Each
 * handler returns the option that becomes selected and falls back to itself, so the caller can
 * always assign the result.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class rwMenuOption : MonoBehaviour {
    
    public rwMenuOption left;
    public rwMenuOption right;
    public rwMenuOption up;
    public rwMenuOption down;

    public rwMenuAction action;

    public Text uiComponent;

    public rwMenuOption()
    {
    }

    void Start()
    {
        uiComponent = GetComponent<Text>();
    }

    public virtual rwMenuOption OnPress()
    {
        // A null result from the action keeps the selection here, and a non-null result moves the
        // selection to that option.
        rwMenuOption result = action.Perform();
        if (result == null)
        {
            result = this;
        }
        return result;
    }

    public virtual rwMenuOption OnLeft()
    {
        if (left != null)
        {
            return left;
        }
        return this;
    }

    public virtual rwMenuOption OnRight()
    {
        if (right != null)
        {            
            return right;
        }
        return this;
    }

    public virtual rwMenuOption OnUp()
    {
        if (up != null)
        {
            return up;
        }
        return this;
    }

    public virtual rwMenuOption OnDown()
    {
        if (down != null)
        {
            return down;
        }
        return this;
    }

}
