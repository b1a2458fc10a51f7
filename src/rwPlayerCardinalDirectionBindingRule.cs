/*
 * Moves each player from a binding's input, but movement is snapped to a single axis. A "Binding"
 * visual is attached to every current player while the rule runs and removed when it ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwPlayerCardinalDirectionBindingRule : rwRuleTemplate<rwPlayerBinding, rwPlayer>{

    override public void BeginRule(){
        base.BeginRule();

        List<rwPlayerPersistance> players = rwPersistantPlayerManager.Instance.GetCurrentPlayers();
        for(int i = 0; i < players.Count; i++){
            players[i].AddVisualAttachement("Binding");
        }
    }

    override public void EndRule(){
        base.EndRule();

        List<rwPlayerPersistance> players = rwPersistantPlayerManager.Instance.GetCurrentPlayers();
        for(int i = 0; i < players.Count; i++){
            players[i].RemoveVisualAttachement("Binding");
        }
    }

    override public void Interact(rwPlayerBinding from, rwPlayer to)
    {
        Vector3 moveDir = from.GetMoveDir;
        // Keeps only the larger axis: (0.6, 0, 0.8) becomes (0, 0, 0.8). When both axes are equal
        // in size, x is zeroed.
        if(Mathf.Abs(moveDir.x) > Mathf.Abs(moveDir.z)){
            moveDir.z = 0f;
        } else {
            moveDir.x = 0f;
        }
        to.Move(moveDir, false);
        if (from.GetAimDir.x != 0 || from.GetAimDir.z != 0)
            to.Aim(from.GetAimDir);
    }
}
