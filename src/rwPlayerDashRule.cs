/*
 * Dashes by raising the player's temporary max speed to MaxSpeed times dashMultiplier (6 and 2
 * give 12), then moving along dashDir.
 */
using UnityEngine;

public class rwPlayerDashRule : rwRuleTemplate<rwPlayerDash, rwPlayer> {
    #region instance variables
    #endregion

    #region instance methods
    #endregion

    #region virtual methods
    public override void Interact(rwPlayerDash pto,rwPlayer p, Vector3 dashDir) {

        p.SetPlayerTempMaxSpeed(p.MaxSpeed * p.dashMultiplier);

        p.Move(dashDir, false);

    }
    #endregion
}
