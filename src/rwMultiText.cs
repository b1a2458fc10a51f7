/*
 * Keeps several Text components showing one string: setting text writes every entry, while reading
 * returns only the first entry's text, so reading needs at least one entry.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class rwMultiText : MonoBehaviour
{
    public List<Text> textList;

    public string text
    {
        get { return textList[0].text; }
        set 
        {
            for(int i = 0; i < textList.Count; i++)
            {
                textList[i].text = value;
            }
        }
    }
}
