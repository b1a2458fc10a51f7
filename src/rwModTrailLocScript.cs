/*
 * Places a trail object beside its parent, perpendicular to the line from the main camera to the
 * parent, so the side offset stays consistent on screen. Each frame, the local position is rebuilt
 * from the parent's up vector, that direction, armLengthOffset and verticalOffset.
 */
using UnityEngine;

public class rwModTrailLocScript : MonoBehaviour {

    // Determines how much the trail should be offset from the arming actor
    public float armLengthOffset;

    // Determines how much the trail spiral should be offset on the y axis, from the arming actor
    public float verticalOffset;

	// Update is called once per frame
	void Update ()
    {
        // Determine forward direction vector from parent
        Vector3 playerLocToCamera = -transform.parent.forward;

        // Camera can be offset to either side of the player, so calculate vector from camera to player if the camera exists
        if (rwCamera.MainCamera)
        {
            playerLocToCamera = (transform.parent.position - rwCamera.MainCamera.transform.position).normalized;
        }

        // Find the right vector by crossing the player's up vector by the forward vector
        Vector3 rightVector = Vector3.Cross(transform.parent.up, playerLocToCamera);
        rightVector.Normalize();

        // Find how far we want to be to the right of the player
        rightVector *= armLengthOffset;

        // Find how far we want to be above of the player
        rightVector.y = rightVector.y + verticalOffset;

        // Make trail local location based on previous calculations
        transform.localPosition = rightVector;
	}
}
