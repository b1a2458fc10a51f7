/*
 * Counts down a player's stun each frame and unstuns the player when it runs out. SetUpStunManager
 * must set the player before any stun starts.
 */
using UnityEngine;

public class rwStunManager : MonoBehaviour {

    #region instance members

    rwPlayer stunee;
    bool isAirStun = false;

    float stunTime = 0f;
    bool activeThisFrame = false;
    #endregion

    #region stuntime update
    void Update() {
        // The first Update after StartStun only sets this flag, so the frame the stun starts does
        // not count down.
        if (!activeThisFrame) {
            activeThisFrame = true;
            return;
        }

        /*
         * if no stun time, do nothing
         * 
         * Every frame, decrease stuntime until we reach 0.
         * When stun counter hits 0, resume player control
         * */
        if (stunTime > 0f) {
            stunTime -= stunee.DeltaTime;
            if (stunTime <= 0f) {
                if (isAirStun && !stunee.IsTouchingGround()) {
                    // An air stun that runs out while the player is airborne is extended by two
                    // frames' time, so it ends only once the player touches ground.
                    stunTime = stunee.DeltaTime * 2f;
                }
                else {
                    stunee.UnstunPlayer();
                    stunTime = 0f;
                }

            }
        }
    }
    #endregion

    #region instance method


    public void SetUpStunManager(rwPlayer baseObj) {
        stunee = baseObj;
    }


    public void StartStun(float inStunTime, bool airStun = false) {
        // Stuns stack: 0.4 s left plus StartStun(2) gives 2.4 s. The air flag follows the latest
        // call.
        stunTime += inStunTime;
        isAirStun = airStun;
        activeThisFrame = false;
    }

    public bool IsStunned() {
        return stunTime > 0f;
    }
    #endregion
}
