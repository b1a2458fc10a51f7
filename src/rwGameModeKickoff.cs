/*
 * Once loading completes, finds a rwFeildObj and loads its profile. If none exists it logs an
 * error without marking itself triggered, so the base Update retries every frame.
 */
using UnityEngine;

public class rwGameModeKickoff : rwLoadCompleteNotify {

    protected override void OnLoadComplete()
    {
        if(!bHasTriggered)
        {
            Debug.LogFormat("rwGameModeKickoff Is lookign for field objects to trigger");
            rwFeildObj foundObj = FindObjectOfType<rwFeildObj>();

            if (foundObj)
            {
                foundObj.LoadFeildProfile();
                base.OnLoadComplete();
            }
            else
            {
                Debug.LogErrorFormat("rwGameModeKickoff could not find any rwFeildObj to activate");
            }
        }        
    }
}
