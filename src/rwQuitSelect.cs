/*
 * A menu entry that quits the application when confirmed, first showing a random goodbye card if a
 * card prefab is set. When the entry is not valid, it only shows a random card from showBuildTexts
 * and does not quit.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwQuitSelect : rwUIElement
{
    public GameObject goodbyeScoreCardUpdateObj;

    public List<string> goodbyeTexts;
    public List<string> showBuildTexts;

    public override void Select()
    {
        base.Select();
    }

    public override void Notify()
    {
        base.Notify();
        owningLayer.SetSelectionComplete(true);

        if(isValid)
        {            
            // The quit waits one second, or 1.5 seconds when a goodbye card is shown, through a
            // global timer callback.
            float delay = 1.0f;
            if(goodbyeScoreCardUpdateObj)
            {
                var goodbyeObj = GameObject.Instantiate(goodbyeScoreCardUpdateObj, Vector3.zero, Quaternion.identity);
                // The card is placed at the origin and parented without keeping its world
                // position, so it sits at its anchors under the same parent as this entry.
                goodbyeObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                goodbyeObj.transform.SetParent(transform.parent, false);
                // Integer Random.Range excludes its upper bound, so every entry of goodbyeTexts
                // can be picked.
                goodbyeObj.GetComponentInChildren<rwUIDropText>().ChangeText(goodbyeTexts[Random.Range(0, goodbyeTexts.Count)]);
                delay = 1.5f;
            }

            rwPersistanceManager.Instance.GetTimerManager().AddGlobalTimerCallback(DoTheQuit, delay);
        }
        else
        {
            if(goodbyeScoreCardUpdateObj)
            {
                var goodbyeObj = GameObject.Instantiate(goodbyeScoreCardUpdateObj, Vector3.zero, Quaternion.identity);
                goodbyeObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                goodbyeObj.transform.SetParent(transform.parent, false);
                goodbyeObj.GetComponentInChildren<rwUIDropText>().ChangeText(showBuildTexts[Random.Range(0, showBuildTexts.Count)]);
            }
        }
    }

    public void DoTheQuit(float overdueTime)
    {
        Application.Quit();
    }
}
