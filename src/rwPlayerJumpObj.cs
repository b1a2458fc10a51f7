/*
 * A jump action that can be used again in the air until its jump count runs out. Jump power and
 * the maximum jump count are stored on the acting player's blackboard, and the change callbacks
 * copy new values into the fields. Perform starts a jump and applies the global jump rule template
 * once. Update then keeps applying the player's own template each frame while CanAct holds, and
 * starts the cooldown once it does not.
 */
using UnityEngine;

public class rwPlayerJumpObj : rwPlayerAction {
    public float jumpPwr = 2000;

    public Vector3 jumpDir = Vector3.zero;

    public int maxJumps = 1;

    /// <summary>
    /// Refilled to maxJumps only in Perform, and lowered by one for each jump that passes CanAct.
    /// </summary>
    private int jumpsRemaining;

    //Stuff for Blackboard Stuff
    rwBlackboard actingBoard;

    // Use this for initialization
    void Start () {
        duration = 0f;
        cooldown = 0.4f;
        actionName = "rwPlayerJumpObj";
    }

    public override void Register()
    {
        base.Register();
        
        if(actingOn != null && actingOn.board != null)
        {
            actingBoard = actingOn.board;
            // The keys are built from actionName, which Start sets to "rwPlayerJumpObj", so this
            // key would be "rwPlayerJumpObjjump_pwr".
            actingBoard.InitValue<float>(actionName + "jump_pwr", jumpPwr, JumpPwrChanged, false);
            actingBoard.InitValue<int>(actionName + "jump_count", maxJumps, JumpCountChanged, false);
        }
    }

    private void OnDestroy()
    {
        if(actingBoard != null && actingOn != null)
        {
            actingBoard.RemCallback<float>(actionName + "jump_pwr", jumpPwr, JumpPwrChanged);
            actingBoard.RemCallback<int>(actionName + "jump_count", maxJumps, JumpCountChanged);
        }
    }

    public void JumpPwrChanged(System.Object jumpPWr)
    {
        jumpPwr = (float)jumpPWr;
    }

    public void JumpCountChanged(System.Object newMaxJumps)
    {
        maxJumps = (int)newMaxJumps;
    }

    public override bool CanAct() {
        bool actResult = base.CanAct();
        // On the ground the base rule decides on its own; in the air the action also needs at
        // least one jump remaining.
        if(actResult && !actingOn.IsTouchingGround()) {
            return jumpsRemaining > 0;
        }

        return actResult;
    }

    void Update()
    {
        DecCounters(rwGameTime.DeltaTime);
        // Keeps applying jumpDir through the player's own rule template for as long as the action
        // can act.
        if (CanAct() && actingOn != null) {
            rwRuleTemplate<rwPlayerJumpObj, rwPlayer> jumpTemp = actingOn.ruleMaster.GetRuleTemplate<rwPlayerJumpObj, rwPlayer>();

            if(jumpTemp != null){
                jumpTemp.Interact(this, actingOn, jumpDir);
            }

        }
        else if(actingOn != null)
        {
            BeginCooldown();
            actingOn = null;
        }
    }

    public override void Perform(rwPlayer player) {

        if(!CanUse()) {
            return;
        }

        actingOn = player;

        // The jump count is refilled only when the player is on the ground and neither the
        // cooldown nor the duration counter is running.
        if(actingOn != null && actingOn.IsTouchingGround() && cooldownCounter <= 0 && durationCounter <= 0) {
            jumpsRemaining = maxJumps;
        }

        BeginAction();
        jumpDir = Vector3.zero;
        // Scales the jump by the game mode's modifier; with the default power of 2000 and a
        // modifier of 1.5, jumpDir becomes (0, 3000, 0).
        jumpDir.y += jumpPwr * rwGameMode.Instance.JumpMod;
        if (CanAct())
        {
            player.IncrementEvent(rwEventType.JUMP);
            player.SetAnimationFlag("jump", true);
            jumpsRemaining--;

            rwRuleTemplate<rwPlayerJumpObj, rwPlayer> jumpTemp = rwGlobal.RuleMaster.GetRuleTemplate<rwPlayerJumpObj, rwPlayer>();

            if(jumpTemp != null)
            {
                jumpTemp.Interact(this, player, jumpDir);
            }
        }
    }
}
