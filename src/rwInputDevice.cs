using Rewired;

/// <summary>
/// One Rewired player as the input controller sees it: it has a device when a gamepad is assigned
/// to it, or the keyboard when the controller accepts the keyboard.
/// </summary>
public class rwInputDevice
{
    protected Player device;
    public bool acceptsKeyboard;
    // whether the player had a gamepad when the controller last looked, to spot a new connection
    public bool hadGamepad;

    public rwInputDevice(Player player, bool bAcceptsKeyboard)
    {
        device = player;
        acceptsKeyboard = bAcceptsKeyboard;
        hadGamepad = IsGamepad();
    }

    public bool HasDevice()
    {
        return IsGamepad() || (device != null && acceptsKeyboard && device.controllers.hasKeyboard);
    }

    public bool IsGamepad()
    {
        return device != null && device.controllers.joystickCount > 0;
    }

    public Player GetDevice()
    {
        return device;
    }
}
