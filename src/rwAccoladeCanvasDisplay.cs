/*
 * Lays out one accolade card on a UI canvas. It fills three drop-text labels in white, tints the
 * background with the scheme's first color at half alpha, and places the card in a horizontal
 * slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class rwAccoladeCanvasDisplay : MonoBehaviour
{
    protected RectTransform selfTransform;

    protected Image selfImage;
    
    public rwUIDropText playerName;
    public rwUIDropText accoladeName;
    public rwUIDropText accoladeDesc;

    public float bottomOffset = 30.0f;
    public float desiredWidth = 149.0f;
    public float desiredHeight = 300.0f;
    
    public void SetAccoladeDisplayData(string pName, string aName, string aDesc, rwColorScheme sceme, int renderSegment)
    {
        // Components are fetched here and not earlier, so this must be the first call that uses
        // selfTransform or selfImage.
        selfTransform = GetComponent<RectTransform>();
        selfImage = GetComponent<Image>();

        Color clr = sceme.GetColor(0);
        clr.a = 0.5f;
        selfImage.color = clr;

        playerName.ChangeText(pName);
        playerName.ChangeColor(Color.white);

        accoladeName.ChangeText(aName);
        accoladeName.ChangeColor(Color.white);

        accoladeDesc.ChangeText(aDesc);
        accoladeDesc.ChangeColor(Color.white);

        // Each renderSegment moves the card one card width to the right: with width 149, segment 2
        // starts 298 units from the parent's left edge.
        selfTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, desiredWidth * renderSegment, desiredWidth);
        selfTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, bottomOffset, desiredHeight);
    }
}
