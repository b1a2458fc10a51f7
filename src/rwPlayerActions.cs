using Rewired;

/// <summary>
/// The actions of one Rewired player as the input layers and the player binding read them. Every
/// value is read from the player when asked, so two layers holding actions for the same player
/// see the same input. ID is the Rewired player id.
/// </summary>
public class rwPlayerActions
{
    protected Player device;

    public static rwPlayerActions CreateFromPlayer(Player player)
    {
        rwPlayerActions actions = new rwPlayerActions();
        actions.device = player;
        return actions;
    }

    public int ID
    {
        get { return device.id; }
    }

    public Player Device
    {
        get { return device; }
    }

    // menu actions
    public bool SelectButtonPressed
    {
        get { return device.GetButtonDown("Select"); }
    }

    public bool BackButtonPressed
    {
        get { return device.GetButtonDown("Back"); }
    }

    public float MenuXAxis
    {
        get { return device.GetAxis("Menu_X"); }
    }

    public float MenuYAxis
    {
        get { return device.GetAxis("Menu_Y"); }
    }

    public float MenuXAxisPrev
    {
        get { return device.GetAxisPrev("Menu_X"); }
    }

    public float MenuYAxisPrev
    {
        get { return device.GetAxisPrev("Menu_Y"); }
    }

    // gameplay actions
    public float MoveXAxis
    {
        get { return device.GetAxis("Move_X"); }
    }

    public float MoveYAxis
    {
        get { return device.GetAxis("Move_Y"); }
    }

    public float AimXAxis
    {
        get { return device.GetAxis("Aim_X"); }
    }

    public float AimYAxis
    {
        get { return device.GetAxis("Aim_Y"); }
    }
}
