/*
 * A menu option bound to one rwGlobalSettings value. It finds its own label and a separate value
 * display among child drop texts, and colors the label when highlighted. Input is routed by the
 * setting's type: INT and RESOLUTION step on left/right, and BOOL toggles on Notify. The reset and
 * show_controls entries call back into the parent settings menu.
 */
using UnityEngine;

public class rwSettingsOption : rwUIElement
{
    public rwGlobalSettings settingsValue; //what setting does this define?

    protected rwSettingsType settingsDisplayValue;
    protected rwUIDropText ourText;
    private bool hasText;
    protected rwUIDropText displayText;

    private bool isSelected;
    private string cachedText = string.Empty;

    public Color onHighlight;
    public Color onUnhighlight;

    protected override void OnStart()
    {
        base.OnStart();

        // The type is looked up once, so changing settingsValue after Start does not update it.
        settingsDisplayValue = rwSettingsManager.Settings.GetSettingsTypeFor(settingsValue);

        rwUIDropText[] texts = GetComponentsInChildren<rwUIDropText>();

        // The drop text on this object is the label. Any other becomes the value display, and with
        // several, the last one found wins.
        for (int i = 0; i < texts.Length; ++i)
        {
            if(texts[i].gameObject != gameObject)
            {
                displayText = texts[i];
            }
            else
            {
                ourText = texts[i];
                hasText = true;
            }
        }

        // Text assigned before Start, such as by the menu's setup, is cached and applied here.
        if(!string.IsNullOrEmpty(cachedText))
        {
            ourText.ChangeText(cachedText);
        }

        // Unbound options hide their label and are made inactive.
        if(settingsValue == rwGlobalSettings.none)
        {
            ourText.SetTextActive(false);
        }

        if(isSelected)
        {
            ourText.ChangeColor(onHighlight);
        }
        else
        {
            ourText.ChangeColor(onUnhighlight);
        }

        if (settingsValue == rwGlobalSettings.none)
        {
            SetIsActive(false);
        }

        RefreshDisplay();
    }

    public override void Deselect()
    {
        base.Deselect();
        
        if(ourText)
        {
            ourText.ChangeColor(onUnhighlight);
        }

        isSelected = false;
    }

    public override void Select()
    {
        base.Select();
        isSelected = true;
        
        if(ourText)
        {
            ourText.ChangeColor(onHighlight);
        }
    }

    public override void Input(Vector2 dir)
    {
        base.Input(dir);
        // Notify runs first, so horizontal input also toggles BOOL settings and triggers reset or
        // show_controls. For INT and RESOLUTION, any dir.x that is not positive steps by -1.
        Notify();
        switch(settingsDisplayValue)
        {
            case rwSettingsType.INT:
                rwSettingsManager.Settings.AdjustSetting(settingsValue, (dir.x > 0) ? 1.0f : -1.0f);
                RefreshDisplay();
                break;
            case rwSettingsType.RESOLUTION:
                rwSettingsManager.Settings.AdjustResolution((dir.x > 0) ? 1.0f : -1.0f);
                RefreshDisplay();
                break;
        }
    }

    public override void Notify()
    {
        base.Notify();

        switch (settingsDisplayValue)
        {
            case rwSettingsType.BOOL:
                rwSettingsManager.Settings.ToggleSetting(settingsValue);
                break;
        }

        RefreshDisplay();

        // After a reset, the menu refreshes the other options' displays.
        if (settingsValue == rwGlobalSettings.reset_settings)
        {
            GetComponentInParent<rwSettingsMenu>().HandleSettingsReset();
        }
        else if (settingsValue == rwGlobalSettings.show_controls)
        {
            GetComponentInParent<rwSettingsMenu>().ToggleControlsVisibility();
        }
    }

    /// <summary>
    /// Before Start finds the label, reads and writes go to cachedText.
    /// </summary>
    public override string text
    {
        get
        {
            if (hasText)
            {
                return ourText.GetText();
            }

            return cachedText;
        }
        set
        {
            if(hasText)
            {
                ourText.ChangeText(value);
            }
            else
            {
                cachedText = value;
            }
        }
    }

    public void RefreshDisplay()
    {
        // Requires displayText to be found in Start. The shown value comes from the settings
        // manager.
        displayText.ChangeText(rwSettingsManager.Settings.GetDisplayText(settingsValue));
    }
}
