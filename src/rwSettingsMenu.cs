/*
 * Runs a settings menu as a UI input layer. On start, it binds child option elements first to
 * globalSettings, then to the game manager's additional settings, and links them into a wrapping
 * up/down list that ends in a reset entry. Up/down moves the selection, and other directions go to
 * the selected option. While attached, it detaches every other input layer and reattaches them
 * when it is removed. Each update eases the ScrollRect so the selected element stays near screen
 * center.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class rwSettingsMenu : rwUIInputLayer
{
    protected rwSettingsOption[] options;
    protected int optionsIdx;

    public ScrollRect scrollRect;
    public Image controls;

    public List<rwGlobalSettings> globalSettings = new List<rwGlobalSettings>();
    public Color mainColor = Color.white;
    public Color highlightColor = Color.green;

    protected override void OnStart()
    {
        SetupOptions(rwPersistantGameManager.Instance.GetAdditionalSettings());
        // Options must be bound before base.OnStart runs, so the first option is the starting
        // selection.
        startingElement = options[0];
        startingElement.Select();

        scrollRect = GetComponentInChildren<ScrollRect>();
        settingsAnim = GetComponent<Animator>();

        base.OnStart();
    }

    protected void SetControlsVisible(bool val)
    {
        if(controls != null)
        {
            controls.gameObject.SetActive(val);
        }
    }

    protected bool AreControlsVisible()
    {
        bool result = false;
        if(controls != null)
        {
            result = controls.gameObject.activeSelf;
        }

        return result;
    }

    /// <summary>
    /// Option i gets globalSettings[i], then the additional settings in order, and the remaining
    /// options get none. optionIdx ends on the last bound option. For example, 4 children with 1
    /// global and 1 additional setting bind options 0 and 1, and option 2 becomes the reset entry.
    /// </summary>
    protected void SetupOptions(List<rwGlobalSettings> additionalSettings)
    {
        options = GetComponentsInChildren<rwSettingsOption>();

        int optionIdx = 0;

        for (int i = 0; i < options.Length; ++i)
        {
            options[i].name = string.Format("OPT_{0}", i);
            options[i].onHighlight = highlightColor;
            options[i].onUnhighlight = mainColor;

            if (i < globalSettings.Count)
            {
                options[i].settingsValue = globalSettings[i];
                optionIdx = i;
            }
            else if (additionalSettings != null && i - globalSettings.Count < additionalSettings.Count)
            {
                options[i].settingsValue = additionalSettings[i - globalSettings.Count];
                optionIdx = i;
            }
            else
            {
                options[i].settingsValue = rwGlobalSettings.none;
            }

            if (i < options.Length - 1)
            {
                options[i].elementDOWN = options[i + 1];
            }

            if (i > 0)
            {
                options[i].elementUP = options[i - 1];
            }

            options[i].text = rwGlobalSettingsConfig.GetDescriptionText(options[i].settingsValue);
            // The name is replaced by the description text.
            options[i].name = options[i].text;
        }

        // The option after the last bound setting becomes reset. This needs at least one spare
        // child after the bound ones, or indexing goes out of range.
        options[optionIdx].elementDOWN = options[++optionIdx];
        options[optionIdx].elementUP = options[optionIdx - 1];
        options[optionIdx].settingsValue = rwGlobalSettings.reset_settings;
        options[optionIdx].text = rwGlobalSettingsConfig.GetDescriptionText(options[optionIdx].settingsValue);

        // Closes the loop between the first option and reset, so options after reset cannot be
        // reached with up/down.
        options[0].elementUP = options[optionIdx];
        options[optionIdx].elementDOWN = options[0];
    }

    protected override void JumpToElement(rwUIElement newElement)
    {
        // Any navigation hides the controls image.
        if (AreControlsVisible())
        {
            SetControlsVisible(false);
        }

        base.JumpToElement(newElement);
    }

    protected override void ShiftElement(Vector2 direction)
    {
        if (AreControlsVisible())
        {
            SetControlsVisible(false);
        }

        if (direction == Vector2.up || direction == Vector2.down)
        {
            if (currentElement)
            {
                rwUIElement newElement = currentElement.GetNextElement(direction);

                // With no neighbor in that direction, the current element is selected again.
                if (newElement == null)
                {
                    currentElement.Select();
                }
                else if (newElement != currentElement)
                {
                    currentElement.Deselect();
                    newElement.Select();
                    currentElement = newElement;
                    currentElement.SetOwningLayer(this);
                    // The navigate sound plays only on an actual move.
                    rwAudioMaster.PlayClip(rwCueName.MENU_NAVIGATE, null, 0.0f);
                }
            }
        }
        else
        {
            // Left/right input goes to the option itself, which adjusts its value.
            if(currentElement)
            {
                currentElement.Input(direction);
            }
        }
    }

    protected override bool BackoutPressed()
    {
        base.BackoutPressed();

        // Destroys the menu directly when the persistence manager does not close it. The press
        // always reports as handled.
        if (!rwPersistanceManager.CloseSettingsMenu())
        {
            Destroy(gameObject);
        }

        return true;
    }

    public void ToggleControlsVisibility()
    {
        SetControlsVisible(!AreControlsVisible());
    }

    public void RestoreInputLayers()
    {
        for (int i = 0; i < interruptedLayers.Count; ++i)
        {
            if (interruptedLayers[i] != null)
            {
                rwInputController.Instance.AttachLayer(interruptedLayers[i]);
            }
        }

        interruptedLayers.Clear();
    }

    public override void NotifyAttached()
    {
        // Every other non-null attached layer is recorded and detached while this menu owns input.
        // RestoreInputLayers reattaches them in recorded order.
        for (int i = rwInputController.Instance.attachedLayers.Count - 1; i >= 0; --i)
        {
            if (rwInputController.Instance.attachedLayers[i] != this && rwInputController.Instance.attachedLayers[i] != null)
            {
                interruptedLayers.Add(rwInputController.Instance.attachedLayers[i]);
                Debug.LogFormat("Interrupting input layer {0}", rwInputController.Instance.attachedLayers[i].name);
                rwInputController.Instance.RemoveLayer(rwInputController.Instance.attachedLayers[i]);
            }
        }

        base.NotifyAttached();
    }

    public override void NotifyRemoved()
    {
        // Other layers are restored before the base removal logic runs.
        RestoreInputLayers();

        base.NotifyRemoved();
    }

    public void HandleSettingsReset()
    {
        for (int i = 0; i < options.Length; ++i)
        {
            // Refreshes every value display after a reset, except the reset entry itself.
            if (options[i].settingsValue != rwGlobalSettings.reset_settings)
            {
                options[i].RefreshDisplay();
            }
        }
    }

    public void Close()
    {
        // isClosing stops OnUpdate for the rest of the menu's life. The object is destroyed 0.21
        // seconds after the Close trigger.
        isClosing = true;
        settingsAnim.SetTrigger("Close");
        StartCoroutine(CloseCoroutine());
    }

    public IEnumerator CloseCoroutine()
    {
        yield return new WaitForSeconds(0.21f);
        Destroy(gameObject);
    }

    protected override void OnUpdate()
    {
        if(isClosing)
        {
            return;
        }

        base.OnUpdate();

        // The selected element's vertical offset from screen center, as a fraction of screen
        // height. For example, y=900 on a 1080 screen gives (540-900)/1080 ≈ -0.333, which is past
        // the 0.24 limit, so a scroll of +0.333 is queued.
        float diff = (Screen.height * 0.5f - currentElement.Rect.position.y) / Screen.height;

        // A new target is latched only when no scroll is running.
        if(Mathf.Abs(diff) > scrollDiffMax && !hasNewTarget)
        {
            hasNewTarget = true;
            lastScrollDiff = -diff;
        }

        if(lastScrollDiff != 0.0f)
        {
            // Each frame moves scrollAmt of the remaining distance. For example, 0.2 of 0.333
            // moves 0.067 and leaves 0.267. scrollAmt then grows by 0.1 per second within the
            // range 0.2 to 0.6.
            float amt = lastScrollDiff * scrollAmt;
            scrollRect.verticalNormalizedPosition += amt;
            lastScrollDiff -= amt;

            scrollAmt = Mathf.Clamp(scrollAmt + scrollAccelleration * Time.deltaTime, scrollMinAmt, scrollMaxAmt);
            scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition, 0.0f, 1.0f);

            // Snaps the last bit once under 0.005 and resets for the next target.
            if (Mathf.Abs(lastScrollDiff) < 0.005f)
            {
                scrollRect.verticalNormalizedPosition += lastScrollDiff;
                lastScrollDiff = 0.0f;
                hasNewTarget = false;
                scrollAmt = scrollMinAmt;
            }
        }
    }

    protected override void CheckKeyboardNavigation()
    {
        // Escape switches input to keyboard and backs out of the menu.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            rwPersistanceManager.InputController.SetKeyboardActive();

            if(BackoutPressed())
            {
            }
        }
    }

    private float lastScrollDiff;
    private bool hasNewTarget;
    private bool isClosing;

    public List<rwInputLayer> interruptedLayers = new List<rwInputLayer>();

    /// <summary>
    /// Scroll tuning: the offset that triggers a scroll, the step's growth per second, and its
    /// minimum, maximum and current fraction.
    /// </summary>
    private float scrollDiffMax = 0.24f;
    private float scrollAccelleration = 0.1f;
    private float scrollMinAmt = 0.2f;
    private float scrollMaxAmt = 0.6f;
    private float scrollAmt = 0.2f;

    private Animator settingsAnim;
}
