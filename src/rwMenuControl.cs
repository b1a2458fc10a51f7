/*
 * Moves a selection marker over a graph of menu options using a controller's Menu_X and Menu_Y
 * axes and Select button, and can start attract mode after idle time. Each frame it either counts
 * down a repeat delay or, once the delay has run out and player actions are set, reads one input.
 * It then asks the current option for its neighbour or press result and places the marker beside
 * the chosen option. Keys 1 and F3 enter attract mode at any time.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;
using TwitchChatter;


/// <summary>
/// rwMenuControl is a basic control component that allows for controller-based
/// navigation of simple 2d menu over a graph. 
/// Rewired input axis must be defined (or redefined) for Menu_X and Menu_Y.
/// 
/// Requires a UiImage element to be "selectionImage" 
/// </summary>
public class rwMenuControl : MonoBehaviour
{
    private rwPlayerActions playerActions;
    /// <summary>
    /// Counts down from noInputTimer, and input is read only once it reaches zero or below, so a
    /// held stick moves one step per delay period.
    /// </summary>
    private float noInputTimerActual;
    private float timeSinceInput;
    public float noInputTimer = 0.2f;
    public rwMenuOption currentMenuSelection;
    public Image selectionImage;

    public bool doAutoAttract = false;

    public  rwMenuControl()
    {
        
    }

    // Use this for initialization
    void Start () {
        playerActions = null;
        noInputTimerActual = noInputTimer;
	}
	
	// Update is called once per frame
	void Update () {
        
        if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.F3))
        {
            rwGlobal.EnterAttractMode();
        }
        timeSinceInput += Time.deltaTime;
        if (noInputTimerActual <= 0 && playerActions != null)
        {
            
            if (playerActions.Device.GetAxis("Menu_X") < -0.5f)
            {
                currentMenuSelection = currentMenuSelection.OnLeft();
                noInputTimerActual = noInputTimer;
                timeSinceInput = 0.0f;
            }
            else if (playerActions.Device.GetAxis("Menu_X") > 0.5f)
            {
                currentMenuSelection = currentMenuSelection.OnRight();
                noInputTimerActual = noInputTimer;
                timeSinceInput = 0.0f;
            }
            else if (playerActions.Device.GetAxis("Menu_Y") > 0.5f)
            {
                currentMenuSelection = currentMenuSelection.OnUp();
                noInputTimerActual = noInputTimer;
                timeSinceInput = 0.0f;
            }
            else if (playerActions.Device.GetAxis("Menu_Y") < -0.5f)
            {
                currentMenuSelection = currentMenuSelection.OnDown();
                noInputTimerActual = noInputTimer;
                timeSinceInput = 0.0f;
            }
            else if (playerActions.Device.GetButtonDown("Select"))
            {
                currentMenuSelection = currentMenuSelection.OnPress();
                noInputTimerActual = noInputTimer;
                timeSinceInput = 0.0f;
            }

            RectTransform _imageRect = selectionImage.rectTransform;
            RectTransform _optionRect = currentMenuSelection.uiComponent.rectTransform;
            Vector3 _target = _optionRect.anchoredPosition3D;
            // Puts the marker left of the option at the option's x, minus half the option's width,
            // minus the marker's width; for example, an option at 100 with width 200 and a marker
            // 30 wide gives -30.
            _target.x = (_target.x - _optionRect.rect.width*0.5f - _imageRect.rect.width);
            selectionImage.rectTransform.anchoredPosition3D = _target;

        }
        else
        {
            noInputTimerActual -= Time.deltaTime;
        }

        // This timer is reset only when a navigation input is taken, so with doAutoAttract set,
        // attract mode starts after 20 seconds without one.
        if (timeSinceInput >= 20.0f)
        {
            if (doAutoAttract)
            {
                rwGlobal.EnterAttractMode();
            }
            
        }
    }
}
