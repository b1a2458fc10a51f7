/*
 * Passes flavor text, its colour and a background colour override on to the score wipe's UI
 * components.
 */
using UnityEngine;

public class rwScoreWipe : MonoBehaviour
{
    public rwUIDropText flavorText;
    public rwUISetToColorScheme bgColor;

    public void SetFlavorText(string inFlavorText)
    {
        flavorText.ChangeText(inFlavorText);
    }

    public void SetFlavorTextColor(Color col)
    {
        flavorText.ChangeColor(col);
    }

    public void SetBGColor(Color col)
    {
        bgColor.SetOverrideColor(col);
    }
}
