/*
 * Turns a field eye toward the ball nearest to it, among the balls the score keeper lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class rwFeildEyeLookAtBall : rwRuleTemplate<rwFeildEyeBehavior, rwFeildEye> {
    #region instance variables
    List<rwBall> cachedBalls = new List<rwBall>();
    #endregion

    #region virtual methods
    public override void Interact(rwFeildEyeBehavior behavior, rwFeildEye eye) {
            cachedBalls = rwGameMode.Instance.ScoreKeeper.balls;

        // Only the first entry is checked for null. An empty list leaves the eye untouched for
        // this frame.
        if (cachedBalls.Count > 0 && cachedBalls[0] != null) {
            rwBall closestBall = cachedBalls[0];
            float sqrClosestDist = Vector3.SqrMagnitude(closestBall.transform.position - eye.transform.position);
            float closestDist = Mathf.Sqrt(sqrClosestDist);
            for (int i = 0; i < cachedBalls.Count; i++) {
                float sqrClosedToballidist = Vector3.SqrMagnitude(cachedBalls[i].transform.position - eye.transform.position); 
                float closedToballidist = Mathf.Sqrt(sqrClosedToballidist); 
                if (closestDist > closedToballidist) {
                    closestBall = cachedBalls[i];
                    closestDist = closedToballidist; 
                }

            }


            // Distance is measured from the eye's transform, but direction from eye.origin. The
            // offset is scaled by distance over maxViewDist, so a ball 4 away with a maxViewDist
            // of 8 gives half its offset.
            eye.EyeLookAt((closestBall.transform.position - eye.origin) * closestDist / eye.maxViewDist);
        }
    }
    #endregion
}
