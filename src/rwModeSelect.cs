/*
 * A game-mode entry for the selection menu. On start it hides its dais object and picks colour
 * scheme 0 or 1 according to validity. When highlighted, it shows the dais and fills the shared
 * image and texts from the rwGameMode on the mode prefab, or with ??? when not valid; deselecting
 * hides the dais again. Confirming hands the prefab to the game manager, and the layer is
 * completed only if the game manager accepts it.
 */
using UnityEngine;
using UnityEngine.UI;

public class rwModeSelect : rwUIElement
{
    public GameObject gameModePrefab;

    public Image imageRef;
    public GameObject modeDiasObject;

    public Sprite modeSetImage;

    public rwUIDropText modeSetDescription;
    public rwUIDropText modeSetType;

    public Color validColor = Color.white;
    public Color invalidColor = Color.black;

    protected override void OnStart()
    {
        base.OnStart();

        var colors = GetComponent<rwUISetToColorScheme>();

        if(modeDiasObject)
        {
            modeDiasObject.SetActive(false);
        }

        // Scheme index 0 is used for valid entries and 1 for invalid ones.
        if(colors != null)
        {
            if(isValid)
            {
                colors.UpdateColorSchemeIndex(0);
            }
            else
            {
                colors.UpdateColorSchemeIndex(1);
            }
        }
    }

    public override void Select()
    {
        // Each display reference is optional and checked before use, so a menu can leave any of
        // them unset.
        if(imageRef)
        {
            imageRef.sprite = modeSetImage;
        }
        
        if(modeDiasObject)
        {
            modeDiasObject.SetActive(true);
        }

        if(!isValid)
        {
            if(imageRef)
            {
                imageRef.color = invalidColor;
            }

            if(modeSetDescription)
            {
                modeSetDescription.ChangeText("???");
            }

            if(modeSetType)
            {
                modeSetType.ChangeText("???");
            }
        }
        else
        {
            if(imageRef)
            {
                imageRef.color = validColor;
            }

            if(modeSetDescription)
            {
                // The description and type are read from the rwGameMode on gameModePrefab, so a
                // valid entry needs that component on its prefab.
                rwGameMode gameMode = gameModePrefab.GetComponent<rwGameMode>();
                modeSetDescription.ChangeText(gameMode.modeDescription.ToUpper());
            }

            if(modeSetType)
            {
                rwGameMode gameMode = gameModePrefab.GetComponent<rwGameMode>();
                modeSetType.ChangeText(gameMode.GetModeType().ToUpper());
            }
        }

        base.Select();
    }

    public override void Deselect()
    {
        if(modeDiasObject)
        {
            modeDiasObject.SetActive(false);
        }

        base.Deselect();
    }

    public override void Notify()
    {
        // On rejection Cancel runs instead of the base confirm, so the layer is not marked
        // complete.
        if(!rwPersistantGameManager.Instance.SetGameMode(gameModePrefab))
        {
            Cancel();
        }
        else
        {
            base.Notify();
            owningLayer.SetSelectionComplete(true);
        }
    }
}
