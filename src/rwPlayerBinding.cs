/*
 * Connects a player's controller to its rwPlayer. Each frame it reads the sticks into a move and
 * an aim direction and hands both to the player's active <rwPlayerBinding,rwPlayer> rule, which
 * moves and aims the player. Jump and dash run the model's actions by index, Throw throws the held
 * item, PlayCard plays the top card of the hand, and Use is sent every frame while held (the
 * jetpack burns fuel that way) with a stop on release. The actions come from SetPlayerActions
 * or, failing that, from the game input layer by player id. While that layer cannot receive, or
 * the player's input is fully restricted, no buttons are acted on and the sticks read as zero.
 */
using UnityEngine;
using Rewired;

public class rwPlayerBinding : MonoBehaviour
{
    [Tooltip("Index into the model's actions used for the Jump button")]
    public int jumpActionIndex = 0;
    [Tooltip("Index into the model's actions used for the Dash button")]
    public int dashActionIndex = 1;

    protected rwPlayer player;
    protected rwPlayerActions playerActions;
    protected Vector3 moveDir = Vector3.zero;
    protected Vector3 aimDir = Vector3.zero;
    protected bool isUsingItem;

    public Vector3 GetMoveDir { get { return moveDir; } }
    public Vector3 GetAimDir { get { return aimDir; } }

    public void SetPlayerActions(rwPlayerActions actions)
    {
        playerActions = actions;
    }

    public void Vibrate(float intensity, float seconds)
    {
        if (playerActions != null && playerActions.Device != null)
        {
            playerActions.Device.SetVibration(0, intensity, seconds);
            playerActions.Device.SetVibration(1, intensity, seconds);
        }
    }

    void Update()
    {
        if (player == null)
        {
            player = GetComponent<rwPlayer>();
        }
        // Until the player has its avatar and rules there is nothing to drive.
        if (player == null || !player.HasGottenReferences() || player.ruleMaster == null || player.avatar == null)
        {
            return;
        }

        UpdateInput();

        rwRuleTemplate<rwPlayerBinding, rwPlayer> bindingRule = player.ruleMaster.GetRuleTemplate<rwPlayerBinding, rwPlayer>();
        if (bindingRule != null)
        {
            bindingRule.Interact(this, player);
        }

        if (CanAct())
        {
            UpdateActions();
        }
        else if (isUsingItem)
        {
            isUsingItem = false;
            player.StopUsingItem();
        }
    }

    protected bool CanAct()
    {
        rwPlayerPersistance persistance = player.GetPersistantPlayer();
        return persistance == null || persistance.GetInputRestrictions() != rwInputRestrictions.ALL;
    }

    protected rwInputLayer GetGameInputLayer()
    {
        if (rwGameMode.Instance && rwGameMode.Instance.ScoreKeeper)
        {
            return rwGameMode.Instance.ScoreKeeper.GameInputLayer;
        }
        return null;
    }

    protected bool HasInput()
    {
        rwInputLayer gameLayer = GetGameInputLayer();
        if (playerActions == null && gameLayer != null)
        {
            playerActions = gameLayer.GetActionsByID(player.playerId);
        }
        if (playerActions == null || playerActions.Device == null)
        {
            return false;
        }
        return gameLayer == null || gameLayer.CanReceive();
    }

    // Fills moveDir and aimDir for this frame.
    protected virtual void UpdateInput()
    {
        if (!HasInput())
        {
            moveDir = Vector3.zero;
            aimDir = Vector3.zero;
            return;
        }

        moveDir = Vector3.ClampMagnitude(new Vector3(playerActions.MoveXAxis, 0f, playerActions.MoveYAxis), 1f);
        aimDir = new Vector3(playerActions.AimXAxis, 0f, playerActions.AimYAxis);
    }

    // Plays the top card of the hand through the hand, and the player's dias shows it.
    protected void PlayTopCard()
    {
        rwPlayerPersistance persistance = player.GetPersistantPlayer();
        rwSlapCard card = (persistance && persistance.cardHand) ? persistance.cardHand.GetTopCard() : null;
        if (card && rwGameMode.Instance && rwGameMode.Instance.ScoreKeeper)
        {
            string cardName = card.cardName.text;
            if (persistance.cardHand.PlaySpecificCard(card.cardId, player, rwGameMode.Instance.ScoreKeeper) &&
                player.team && player.team.diasDict.ContainsKey(player.playerId))
            {
                player.team.GetDias(player.playerId).SetCardPlayed(cardName);
            }
        }
    }

    // Performs the button actions for this frame.
    protected virtual void UpdateActions()
    {
        if (!HasInput())
        {
            if (isUsingItem)
            {
                isUsingItem = false;
                player.StopUsingItem();
            }
            return;
        }

        Player device = playerActions.Device;
        if (device.GetButtonDown("Jump"))
        {
            player.Action(jumpActionIndex);
        }
        if (device.GetButtonDown("Dash"))
        {
            player.Action(dashActionIndex);
        }
        if (device.GetButtonDown("Throw"))
        {
            player.ThrowItem();
        }
        if (device.GetButtonDown("PlayCard"))
        {
            PlayTopCard();
        }
        if (device.GetButton("Use"))
        {
            isUsingItem = true;
            player.UseItem();
        }
        else if (isUsingItem || device.GetButtonUp("Use"))
        {
            isUsingItem = false;
            player.StopUsingItem();
        }
    }
}
