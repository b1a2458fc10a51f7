/*
 * Shows a caption picked at random and keeps its option list in saved JSON, under a key built from
 * the object's name and keyIdentifier. The first run saves the inspector options, and later runs
 * draw from the saved copy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class rwRandomString : MonoBehaviour
{
    private Text randomText;
    private rwUIDropText dropText;
    public string keyIdentifier = "random";
    public List<string> randomTextOptions = new List<string>();

    private void Start()
    {
        dropText = GetComponent<rwUIDropText>();
        SetRandomText();
    }

    public virtual void SetRandomText()
    {
        //unique save name for this string
        string saveName = string.Format("{0}{1}", this.name, keyIdentifier);

        string randomString = string.Empty;

        // Objects that share a name and keyIdentifier share one saved list.
        rwJSONObj saveObj = rwJSONUtils.GetJSON(saveName, true);

        if (saveObj == null)
        {
            randomString = randomTextOptions[Random.Range(0, randomTextOptions.Count)];
            saveObj = rwJSONUtils.CreateJSONAt(saveName, true);
            saveObj.SetAsArray("options", randomTextOptions);
            rwJSONUtils.SaveJSON(saveObj);
        }
        else
        {
            // Once the list is saved, the inspector list is no longer read, so edits to it do not
            // show while the saved entry exists.
            randomString = saveObj.GetRandomStringFromArray("options");
        }

        // Falls back to a plain Text on the same object when there is no rwUIDropText; with
        // neither, nothing is shown.
        if (dropText != null)
        {
            dropText.ChangeText(randomString);
        }
        else
        {
            randomText = GetComponent<Text>();

            if (randomText != null)
            {
                randomText.text = randomString;
            }
        }
    }
}
