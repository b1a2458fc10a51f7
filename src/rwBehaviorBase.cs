/*
 * MonoBehaviour root for behaviors that holds only an active flag, read and written through
 * BehaviorActive. Its Start and Update are empty.
 */
using UnityEngine;

public class rwBehaviorBase : MonoBehaviour {

    #region instance vars
    bool behaviorActive = false;
    #endregion

    #region instance properties
    public bool BehaviorActive {
        get {
            return behaviorActive;
        }
        set {
            behaviorActive = value;
        }
    }
    #endregion

    #region mono methods
    void Start() {

    }


    void Update() {

    }
    #endregion


}
