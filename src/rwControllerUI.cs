/*
 * On Start, colors each listed label: unused labels get unusedColor and the text "[nothing]", and
 * used labels only get usedColor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class rwControllerUI : MonoBehaviour
{
    public List<Text> usedText;
    public List<Text> unusedText;
    public Color usedColor;
    public Color unusedColor;
    

	// Use this for initialization
	void Start ()
    {
	    for(int i = 0; i < unusedText.Count; ++i)
        {
            unusedText[i].color = unusedColor;
            unusedText[i].text = "[nothing]";
        }

        for (int i = 0; i < usedText.Count; ++i)
        {
            usedText[i].color = usedColor;
        }
	}
}
