/*
 * A menu entry that, when confirmed, marks its menu layer complete and, after selectDelay seconds,
 * loads either the named level or the assigned scene.
 */
using UnityEngine;

public class rwPlaySelect : rwUIElement
{
    public string levelName;

    public rwLoadScene loadScene;

    public float selectDelay = 0.75f;

    private bool bHasBeenPressed = false;

    
    void Update()
    {
        if(bHasBeenPressed)
        {
            // selectDelay itself is counted down and not restored, so the wait is used up by the
            // first confirm.
            selectDelay -= rwGameTime.DeltaTime;
            if(selectDelay <= 0)
            {
                bHasBeenPressed = false;
                // An empty levelName means the loadScene reference is loaded instead.
                if(levelName == string.Empty)
                {
                    rwLoadingScreen.LoadScene(loadScene);
                }
                else
                {
                    rwLoadingScreen.LoadScene(levelName);
                }
            }
        }
    }

    public override void Select()
    {
        base.Select();
    }

    public override void Notify()
    {
        base.Notify();
        bHasBeenPressed = true;
        owningLayer.SetSelectionComplete(true);
    }
}
