/*
 * Applies a jump impulse scaled by the player's mass, then an impulse of minus half the current
 * velocity, then plays the jump cue.
 */
using UnityEngine;

public class rwPlayerJumpObjRule : rwRuleTemplate<rwPlayerJumpObj, rwPlayer> {

    public override void Interact(rwPlayerJumpObj pto, rwPlayer p, Vector3 pwr) {
        p.AddForce(pwr * p.PhysicsController.GetMass(),ForceMode.Impulse);
        p.AddForce(-p.PlayerRigidbody.velocity * 0.5f, ForceMode.Impulse);
        rwAudioMaster.PlayClip(rwCueName.BOT_JUMP,p);
    }
}
