/*
 * Base for a selector that cycles an index through maxPick choices for a player slot, with virtual
 * hooks that subclasses use to pick, rotate, confirm, disable and refresh UI. Left and right steps
 * wrap around at both ends. By default they keep stepping until the parent slot reports its
 * pickers valid.
 */
using UnityEngine;

public class rwPicker : MonoBehaviour {

    public rwPlayerSlot parentSlot;
    protected int currentPickIndex;
    protected int maxPick;
    public float additionalArrowHorizontalOffset;

    private bool hasInitCompleted;
    protected bool HasCompletedInit
    {
        get { return hasInitCompleted; }
    }

    /// <summary>
    /// Wraps the index at both ends for steps of one; with maxPick 4, 3 + 1 gives 0 and 0 - 1 gives
    /// 3.
    /// </summary>
    protected void MovePick(int amt)
    {
        currentPickIndex += amt;
        if (currentPickIndex >= maxPick)
        {
            currentPickIndex = 0;
        }
        if (currentPickIndex < 0)
        {
            currentPickIndex = maxPick-1;
        }
    }
    public int CurrentPickIndex { get { return currentPickIndex; } }
    public int MaxPickIndex{ get { return maxPick; } }

    /// <summary>
    /// Implement to be a little special about type - used for determining if special UI handling is required
    /// uses exisiting rwPickerType
    /// </summary>
    public virtual rwPickerType PickType
    {
        get
        {
            return rwPickerType.GENERIC;
        }
    }

    public virtual void Init()
    {
        hasInitCompleted = true;
    }
    public virtual void Pick()
    {

    }
    
    public virtual void PickLeft(bool testValidity = true)
    {
        // Tries at most maxPick steps, so if no choice is valid the index cycles back to where it
        // began; with testValidity false it stops after one step.
        for (int i = 0; i < maxPick; ++i)
        {

            MovePick(-1);
            if (parentSlot.PickersAreValid() || !testValidity)
            {
                break;
            }
        }   
    
    }

    public virtual void PickRight(bool testValidity = true)
    {
        for (int i = 0; i < maxPick; ++i)
        {

            MovePick(1);
            if (parentSlot.PickersAreValid() || !testValidity)
            {
                break;
            }
        }    
    }

    /// <summary>
    /// Updated any UI element contained on this object, not subchildren.
    /// </summary>
    public virtual void RefreshData()
    {

    }


    public virtual void Rotate(Vector2 amt)
    {
        
    }

    public virtual void Confirmed()
    {

    }

    public virtual void Disable()
    {

    }

    public virtual bool HasAnyValidPicks()
    {
        return true;
    }

    
}
