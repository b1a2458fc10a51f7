/*
 * Shows which player is navigating the menus. Start subscribes to the input controller's callback
 * and shows the current index at once; OnDestroy unsubscribes.
 */
using UnityEngine;

[RequireComponent(typeof(rwUIDropText))]
public class rwPlayerNavigatingIndicator : MonoBehaviour {

    private rwUIDropText selfDropText;
    public string formatString = "p{0}";
	// Use this for initialization
	void Start () {
        selfDropText = GetComponent<rwUIDropText>();
        rwPersistanceManager.InputController.playerNavigatingCallback += OnPlayerNavigatingChanged;
        OnPlayerNavigatingChanged(rwPersistanceManager.InputController.LastPlayerNavIndex);
    }

    private void OnDestroy()
    {
        rwPersistanceManager.InputController.playerNavigatingCallback -= OnPlayerNavigatingChanged;
    }

    public void OnPlayerNavigatingChanged(int playerindex)
    {
        // The index is zero-based, so with "p{0}" index 0 shows "p1".
        selfDropText.ChangeText(string.Format(formatString, playerindex + 1));
    }
}
