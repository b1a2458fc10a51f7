/*
 * Fills the popup's three text fields, then places its RectTransform against the left and bottom
 * edges of its parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class rwPopup : MonoBehaviour
{
    private RectTransform selfTransform;
    public rwUIDropText popupName;
    public rwUIDropText popupBreif;
    public rwUIDropText popupLong;

    public float bottomOffset = 30;
    public float desiredWidth = 149;
    public float desiredHeight = 300;

    public void SetPopupData(string pErrorName, string pErrorBreif, string pErrorLong) 
	{
        selfTransform = this.GetComponent<RectTransform>();

        popupName.ChangeText(pErrorName);
        popupBreif.ChangeText(pErrorBreif);
        popupLong.ChangeText(pErrorLong);

        // desiredWidth serves as both inset and size, so with 149 the popup spans 149 to 298 from
        // the left edge. Vertically it sits 30 up from the bottom and is 300 tall.
        selfTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, desiredWidth, desiredWidth);
        selfTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, bottomOffset, desiredHeight);
    }
}
