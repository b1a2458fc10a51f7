/*
 * Throw rule whose Interact does nothing when a throw is requested.
 */
using UnityEngine;

public class rwPlayerNoThrowRule : rwRuleTemplate<rwPlayerThrowObj, rwPlayer> {
    public override void Interact(rwPlayerThrowObj pto, rwPlayer p) {
    }
}
