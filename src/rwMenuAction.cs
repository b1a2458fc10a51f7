using UnityEngine;
using UnityEngine.SceneManagement;



public class rwMenuAction : MonoBehaviour {

    public rwMenuAction()
    {
    }

    public virtual rwMenuOption Perform()
    {
        return null;
    }
}

public class rwMenuActionLoadLevel : rwMenuAction
{
    public string levelName;
    public rwLoadScene loadScene;

    public override rwMenuOption Perform()
    {
        Debug.Log("should be loading " + levelName);
        if (levelName == string.Empty)
        {
            rwLoadingScreen.LoadScene(loadScene);
        }
        else
        {
            rwLoadingScreen.LoadScene(levelName);
        }
        
        return null;
    }
}

/// <summary>
/// Auto sets to false when quiting to desktop from a unity instance.
/// Allows an action to be attached to the quit. Seems extranous for
/// release build but useful in editor. 
/// </summary>
public class rwMenuActionQuit: rwMenuAction
{
    public override rwMenuOption Perform()
    {
        rwLoadingScreen.QuitGame();
        return null;
    }
}
