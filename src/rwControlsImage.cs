/*
 * Every frame, while a valid game mode exists, copies that mode's controls sprite onto this
 * object's required Image.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class rwControlsImage : MonoBehaviour
{
	// Update is called once per frame
	void Update ()
    {
        if(rwPersistantGameManager.Instance.HasValidGameMode())
        {
		    GetComponent<Image>().sprite = rwPersistantGameManager.Instance.GetGameModeControlsSprite();
        }
    }
}
