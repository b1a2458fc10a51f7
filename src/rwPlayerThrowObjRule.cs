/*
 * Throws the held item along the player's normalized aim at throwStrength.
 */
using UnityEngine;

public class rwPlayerThrowObjRule : rwRuleTemplate<rwPlayerThrowObj, rwPlayer> {
    public override void Interact(rwPlayerThrowObj pto, rwPlayer p) {
       p.Drop(p.GetHeldItemAim().normalized * pto.throwStrength);
    }
}
