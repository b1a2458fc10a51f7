/*
 * Owns the Rewired players, one rwInputDevice each, and the input layers attached to them. An
 * attached layer is initialised with the current devices and then told it is attached; a gamepad
 * connecting or about to disconnect is handed to every attached layer. It also keeps the time
 * since any player last gave input (for attract mode), which kind of device was used last, and
 * which player is navigating the menus.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class rwInputController : MonoBehaviour
{
    #region delegates
    /// <summary>
    /// Fired only when the last-used device kind flips, not on every input. A run of keyboard
    /// presses calls the keyboard callback once.
    /// </summary>
    public delegate void OnDeviceTypeUsed();
    public OnDeviceTypeUsed keyboardUsedCallback;
    public OnDeviceTypeUsed gamepadUsedCallback;
    public delegate void OnPlayerNavigating(int playerIndex);
    public OnPlayerNavigating playerNavigatingCallback;
    #endregion

    /// <summary>
    /// Set in Awake with no check for an existing instance, so the last controller to wake is the
    /// one Instance returns.
    /// </summary>
    private static rwInputController instance;
    public static rwInputController Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Destroyed layers can stay in this list until a device is added or removed, when those passes
    /// drop them.
    /// </summary>
    public List<rwInputLayer> attachedLayers = new List<rwInputLayer>();
    /// <summary>
    /// Built once in Awake with one entry per Rewired player, in the same order as
    /// ReInput.players.Players.
    /// </summary>
    protected List<rwInputDevice> devices = new List<rwInputDevice>();

    /// <summary>
    /// An axis counts as input only when its absolute value is strictly greater than this, so
    /// exactly 0.2 does not count.
    /// </summary>
    public float axisDeadZone = 0.2f;

    /// <summary>
    /// Starts false, so the devices built in Awake ignore the keyboard until SetAcceptsKeyboard
    /// turns it on.
    /// </summary>
    protected bool acceptsKeyboard;
    /// <summary>
    /// Starts false, so the first gamepad input fires no callback, while the first keyboard input
    /// does.
    /// </summary>
    protected bool isKeyboardActive;
    protected int lastPlayerNavIndex;
    /// <summary>
    /// Starts at zero, so the attract timer counts from when the controller wakes.
    /// </summary>
    protected float timeSinceInput;

    // the actions that count as a player giving input
    private static readonly string[] activityButtons = { "Select", "Back", "Jump", "Dash", "Throw", "Use" };
    private static readonly string[] activityAxes = { "Menu_X", "Menu_Y", "Move_X", "Move_Y", "Aim_X", "Aim_Y" };

    void Awake()
    {
        instance = this;

        devices.Clear();
        IList<Player> players = ReInput.players.Players;
        for (int i = 0; i < players.Count; ++i)
        {
            devices.Add(new rwInputDevice(players[i], acceptsKeyboard));
        }

        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
    }

    void OnDestroy()
    {
        ReInput.ControllerConnectedEvent -= OnControllerConnected;
        ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
    }

    void Update()
    {
        // Unscaled time keeps the idle count running while the game is paused with a time scale of
        // zero.
        timeSinceInput += Time.unscaledDeltaTime;

        // Each active device sets the kind in turn, so the last one in the same frame wins. If
        // player 0 uses the keyboard and player 1 a gamepad, the gamepad ends up active.
        for (int i = 0; i < devices.Count; ++i)
        {
            // HasDevice comes first, so a player with no gamepad and no accepted keyboard is never
            // polled.
            if (devices[i].HasDevice() && HasActivity(devices[i].GetDevice()))
            {
                timeSinceInput = 0.0f;

                if (devices[i].IsGamepad())
                {
                    SetGamepadActive();
                }
                else
                {
                    SetKeyboardActive();
                }
            }
        }
    }

    /// <summary>
    /// Returns on the first held button or moved axis. GetButton is true for as long as a button is
    /// held, so holding one keeps the idle time at zero.
    /// </summary>
    private bool HasActivity(Player player)
    {
        for (int i = 0; i < activityButtons.Length; ++i)
        {
            if (player.GetButton(activityButtons[i]))
            {
                return true;
            }
        }

        for (int i = 0; i < activityAxes.Length; ++i)
        {
            if (Mathf.Abs(player.GetAxis(activityAxes[i])) > axisDeadZone)
            {
                return true;
            }
        }

        return false;
    }

    #region layers
    public void AttachLayer(rwInputLayer layer)
    {
        // Null and duplicate layers are ignored, so InitLayer and NotifyAttached run only once for
        // each attached layer.
        if (layer == null || attachedLayers.Contains(layer))
        {
            return;
        }

        attachedLayers.Add(layer);
        // InitLayer runs first so the layer already has the device list when it is told it is
        // attached.
        layer.InitLayer(devices);
        layer.NotifyAttached();
    }

    public void RemoveLayer(rwInputLayer layer)
    {
        // NotifyRemoved is called only when the layer was attached.
        if (attachedLayers.Remove(layer))
        {
            layer.NotifyRemoved();
        }
    }
    #endregion

    #region devices
    public void SetAcceptsKeyboard(bool bAccepts)
    {
        acceptsKeyboard = bAccepts;

        for (int i = 0; i < devices.Count; ++i)
        {
            // Only the stored flags change, and no layer is told, so a layer picks up the change
            // only through later device events.
            devices[i].acceptsKeyboard = bAccepts;
        }
    }

    private void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        // Rewired has assigned the new controller by now: look for the players that just got one
        for (int i = 0; i < devices.Count; ++i)
        {
            bool isGamepad = devices[i].IsGamepad();
            // Only a change from no gamepad to a gamepad counts. Because every device's flag is
            // updated below, a second connection event adds nobody twice.
            if (isGamepad && !devices[i].hadGamepad)
            {
                Debug.LogFormat("Controller connected to player {0}", devices[i].GetDevice().id);
                AddDeviceToLayers(devices[i].GetDevice());
            }
            devices[i].hadGamepad = isGamepad;
        }
    }

    private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
    {
        // Keyboard and mouse disconnects are ignored. Only joysticks change a player's gamepad
        // state.
        if (args.controllerType != ControllerType.Joystick)
        {
            return;
        }

        // the controller is still assigned here, so the layers can still match it to its player
        for (int i = 0; i < devices.Count; ++i)
        {
            Player player = devices[i].GetDevice();
            // Acts only when the player is losing its last joystick. A player holding two keeps
            // its layer slots when one goes.
            if (HasJoystick(player, args.controllerId) && player.controllers.joystickCount <= 1)
            {
                Debug.LogFormat("Controller disconnecting from player {0}", player.id);
                RemoveDeviceFromLayers(devices[i]);
                // Resetting the flag lets OnControllerConnected treat a reconnect as a new
                // gamepad.
                devices[i].hadGamepad = false;
            }
        }
    }

    private bool HasJoystick(Player player, int joystickId)
    {
        IList<Joystick> joysticks = player.controllers.Joysticks;
        for (int i = 0; i < joysticks.Count; ++i)
        {
            if (joysticks[i].id == joystickId)
            {
                return true;
            }
        }
        return false;
    }

    private void AddDeviceToLayers(Player player)
    {
        // Iterates a copy, because null layers are removed from attachedLayers inside the loop.
        List<rwInputLayer> layers = new List<rwInputLayer>(attachedLayers);
        for (int i = 0; i < layers.Count; ++i)
        {
            if (layers[i] == null)
            {
                attachedLayers.Remove(layers[i]);
                continue;
            }

            // a layer taking the keyboard may already hold this player
            if (layers[i].GetActionsByID(player.id) == null)
            {
                // The current action count is passed as the index, so the player's actions are
                // appended at the end of the layer's list.
                layers[i].DeviceAdded(player, layers[i].actions.Count);
            }
        }
    }

    private void RemoveDeviceFromLayers(rwInputDevice device)
    {
        Player player = device.GetDevice();
        // The player keeps the keyboard only if keyboard input is accepted and it still has a
        // keyboard assigned.
        bool keepsKeyboard = device.acceptsKeyboard && player.controllers.hasKeyboard;

        List<rwInputLayer> layers = new List<rwInputLayer>(attachedLayers);
        for (int i = 0; i < layers.Count; ++i)
        {
            if (layers[i] == null)
            {
                attachedLayers.Remove(layers[i]);
                continue;
            }

            int index = layers[i].actions.FindIndex(a => a.Device == player);
            // Skips layers that hold no actions for this player. Keyboard-accepting layers are
            // also skipped when the player keeps the keyboard, so it stays in them.
            if (index < 0 || (keepsKeyboard && layers[i].bAcceptKeyboard))
            {
                continue;
            }

            layers[i].DeviceRemoved(player, index);
        }
    }
    #endregion

    #region last used
    public void SetKeyboardActive()
    {
        if (!isKeyboardActive)
        {
            isKeyboardActive = true;
            if (keyboardUsedCallback != null)
            {
                keyboardUsedCallback();
            }
        }
    }

    public void SetGamepadActive()
    {
        if (isKeyboardActive)
        {
            isKeyboardActive = false;
            if (gamepadUsedCallback != null)
            {
                gamepadUsedCallback();
            }
        }
    }

    public int LastPlayerNavIndex
    {
        get { return lastPlayerNavIndex; }
    }

    public void SetNavigatingPlayer(int playerIndex)
    {
        // The callback fires only when the navigating player changes, not each time the same
        // player navigates.
        if (lastPlayerNavIndex != playerIndex)
        {
            lastPlayerNavIndex = playerIndex;
            if (playerNavigatingCallback != null)
            {
                playerNavigatingCallback(playerIndex);
            }
        }
    }

    // true once no player has given input for the given seconds
    public bool HasClearedAttractTimer(float seconds)
    {
        return timeSinceInput >= seconds;
    }

    public bool HasActivatedInputRecently(float seconds)
    {
        // The opposite of HasClearedAttractTimer for the same seconds. With 3 idle seconds, a
        // limit of 5 gives true here and false there.
        return timeSinceInput < seconds;
    }
    #endregion
}
