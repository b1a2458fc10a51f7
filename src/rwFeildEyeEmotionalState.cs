using UnityEngine;

public class rwFeildEyeEmotionalState : MonoBehaviour {

    public Animator eyeAnimator;
    public string ballNearbyBool;
    public string scoreOnSelfTrigger;
    public float panicDistance;
	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void BallNearby(float distance) {
        eyeAnimator.SetBool(ballNearbyBool, (distance < panicDistance));
    }

    public void ScoredOn() {
        eyeAnimator.SetTrigger(scoreOnSelfTrigger);
    }
}
