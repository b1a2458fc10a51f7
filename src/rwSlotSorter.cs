/*
 * Orders player slots by playerControllerID ascending for use as an IComparer. A null slot counts
 * as smaller than any slot so it sorts first, and two nulls count as equal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class rwSlotSorter : IComparer<rwPlayerSlot> {
    #region IComparable<rwPlayerSlot> Members

    public int Compare(rwPlayerSlot slotX, rwPlayerSlot slotY)
    {
        int iResult = 0;

        if (slotX == null)
        {
            if (slotY == null)
            {
                iResult = 0;
            }
            else
            {
                iResult = -1;
            }
        }
        else
        {
            if (slotY == null)
            {
                iResult = 1;
            }
            else
            {
                iResult = slotX.playerControllerID.CompareTo(slotY.playerControllerID);
            }

        }
        return iResult;
    }

    #endregion
}
