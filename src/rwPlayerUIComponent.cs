/*
 * Shows the owning player's card hand on that player's team dias. Update sets the dias up once the
 * team has a dias entry for the player's id. After that it refreshes the count and top card every
 * frame while a card hand exists and the component is active.
 */
using UnityEngine;

public class rwPlayerUIComponent : MonoBehaviour {

    #region instance variables
    protected rwPlayerDias playerDias;
    #endregion

    bool bIsActive = true;

    #region appearance methods
    public virtual void Setup(rwPlayer owningPlayer) {

        playerDias = owningPlayer.team.GetDias(owningPlayer.playerId);
        playerDias.SetPlayerID(owningPlayer.playerId);
        // Team colour 0 is used both as the dias colour and for its material.
        playerDias.SetColor(owningPlayer.team.GetTeamColor(0));
        playerDias.SetMaterial(owningPlayer.team.GetDiasMaterial(owningPlayer.playerId), owningPlayer.team.UseColor, owningPlayer.team.GetTeamColor(0));
    }
    #endregion

    #region accessors
    /// <summary>
    /// Reads the dias's own last count. It throws before Setup has run, since playerDias is still
    /// null then.
    /// </summary>
    public int VisibleCardCount() {
        return playerDias.LastCardCount;
    }
    #endregion

    public bool GetIsActive() {
        return bIsActive;
    }

    public void SetIsActive(bool tf) {
        bIsActive = tf;
    }

    void Update() {
        rwPlayer owningPlayer = GetComponent<rwPlayer>();
        if (!playerDias && owningPlayer.team && owningPlayer.team.diasDict.ContainsKey(owningPlayer.playerId)) {
            Setup(owningPlayer);
        }
        if (playerDias && owningPlayer.GetPersistantPlayer() && owningPlayer.GetPersistantPlayer().cardHand) {
            UpdateUI(owningPlayer);
        }
    }

    public virtual void UpdateUI(rwPlayer owningPlayer, int dir = 1) {
        if (bIsActive) {
            playerDias.SetPlayerCardCount(owningPlayer.GetPersistantPlayer().cardHand.GetCardCount());
            if (owningPlayer.GetPersistantPlayer().cardHand.GetCardCount() == 0) {
                // An empty hand clears the shown card type by passing null.
                playerDias.SetCardType(null, dir);
            }
            else {
                playerDias.SetCardType(owningPlayer.GetPersistantPlayer().cardHand.GetTopCard(), dir);
            }
        }
    }


}
