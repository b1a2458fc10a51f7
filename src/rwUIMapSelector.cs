/*
 * A map entry that, when highlighted, fills the shared preview image and label with its map name,
 * or with placeholder text if it is not valid. On confirm it asks the game manager to set its
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class rwUIMapSelector : rwUIElement
{
    public Image imageRef;
    public Sprite modeSetImage;

    public rwUIDropText modeSetText;

    public string mapName;

    public Color validColor = Color.white;
    public Color invalidColor = Color.black;

    public string invalidMapName = "???";

    public override void Select()
    {
        imageRef.sprite = modeSetImage;

        if(!isValid)
        {
            imageRef.color = invalidColor;
            modeSetText.ChangeText(invalidMapName);
        }
        else
        {
            imageRef.color = validColor;
            modeSetText.ChangeText(mapName.ToUpper());
        }
        base.Select();
    }

    public override void Notify()
    {
        // If the game manager rejects the scene name, the selection is cancelled and the layer
        // stays open; otherwise the layer is marked complete.
        if(!rwPersistantGameManager.Instance.SetGameScene(mapName))
        {
            Debug.LogErrorFormat("{0} is not a valid scene", mapName);
            Cancel();
        }
        else
        {
            base.Notify();
            owningLayer.SetSelectionComplete(true);
        }
    }
}
