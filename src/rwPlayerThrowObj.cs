/*
 * A throw action whose strength is kept on the player's blackboard, with Perform passing the throw
 * to the player's rule template.
 */
using UnityEngine;

public class rwPlayerThrowObj : rwPlayerAction {

    public float throwStrength = 10f;

    void Start () {
        actionName = "rwPlayerThrowObj";
    }

    public override void Register()
    {
        base.Register();
        // Set again here, so the blackboard key is "rwPlayerThrowObj_throwStrength" even if Start
        // has not run yet.
        actionName = "rwPlayerThrowObj";
        // Unlike the jump action, this line has no null check, so actingOn and its board must
        // already be set when Register runs.
        actingOn.board.InitValue<float>(actionName + "_throwStrength", throwStrength, ThrowStrengthChanged, true);
    }

    void OnDestroy()
    {
        if(actingOn != null && actingOn.board != null)
        {
            actingOn.board.RemCallback<float>(actionName + "_throwStrength", throwStrength, ThrowStrengthChanged);
        }
    }

    public void ThrowStrengthChanged(System.Object trhow)
    {
        throwStrength = (float)trhow;
    }

    public override void Perform(rwPlayer player) {

        // If the player has no throw template, nothing happens.
        rwRuleTemplate<rwPlayerThrowObj, rwPlayer> throwTemp = player.ruleMaster.GetRuleTemplate<rwPlayerThrowObj, rwPlayer>();

        if(throwTemp != null){
            throwTemp.Interact(this, player);
        }
    }
}
