/*
 * Shows the back hint either as a gamepad image or as keyboard text, and swaps between them
 * whenever the input controller reports which device was last used. It subscribes in Start and
 * starts on the gamepad view, then unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class rwUIBackIndicator : MonoBehaviour
{
    public Image gamepadIndicator;
    public rwUIDropText keyboardIndicator;

    void Start()
    {
        AddCallbacks();
        ActivateGamepadIndicator();
    }

    void OnDestroy()
    {
        // Unsubscribing stops the input controller's delegates from calling handlers on a
        // destroyed object.
        RemoveCallbacks();
    }

    void AddCallbacks()
    {
        Debug.Log("Add uiBackIndicator callbacks");
        rwPersistanceManager.InputController.keyboardUsedCallback += ActivateKeyboardIndicator;
        rwPersistanceManager.InputController.gamepadUsedCallback += ActivateGamepadIndicator;
    }

    void RemoveCallbacks()
    {
        Debug.Log("Remvoing uiBackIndicator callbacks");
        rwPersistanceManager.InputController.keyboardUsedCallback -= ActivateKeyboardIndicator;
        rwPersistanceManager.InputController.gamepadUsedCallback -= ActivateGamepadIndicator;
    }

    /// <summary>
    /// Each activator turns one indicator on and the other off, so only one is shown at a time.
    /// </summary>
    public void ActivateGamepadIndicator()
    {
        keyboardIndicator.SetTextActive(false);
        gamepadIndicator.enabled =  true;
    }

    public void ActivateKeyboardIndicator()
    {
        gamepadIndicator.enabled = false;
        keyboardIndicator.SetTextActive(true);
    }
}
