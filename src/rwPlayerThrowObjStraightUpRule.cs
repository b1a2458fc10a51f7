/*
 * Drops the held item with no velocity, then pushes it straight up at throwStrength. The push goes
 * through the physics controller for rwBase objects, and otherwise through a plain Rigidbody.
 */
using UnityEngine;

public class rwPlayerThrowObjStraightUpRule : rwRuleTemplate<rwPlayerThrowObj, rwPlayer> {
    public override void Interact(rwPlayerThrowObj pto, rwPlayer p) {
        GameObject throwGo = p.Drop(Vector3.zero);
        rwBase baseObj = throwGo.GetComponent<rwBase>();
        if (baseObj != null) {
            baseObj.PhysicsController.AddForce(Vector3.up * pto.throwStrength,ForceMode.Force);
        }
        else {
            Rigidbody rgbd= throwGo.GetComponent<Rigidbody>();
            if (rgbd != null) {
                rgbd.AddForce(Vector3.up * pto.throwStrength);
            }
        }
    }
}
