using UnityEngine;

public class rwFeildEye : rwBase
{
    //eyeballs are white balls that "look" in a given
    //direction (controlled by a normalized direction vector)
    
    public Vector3 origin;
    public float eyeMaxLookDist;
    public float eyeSlerpSpeed;
    public float maxViewDist;
    private Vector3 lookPosition;

    private rwFeildEyeEmotionalState emotionalState;

    // Use this for initialization
    void Start ()
    {
        this.AddContainedObject(this);

        GetReferences(false);

        board.InitValue(gameObject.name + "eye_max_look_dist",
            eyeMaxLookDist, new rwBlackboard.ValueChanged(MaxLookDistChanged), false);

        board.InitValue(gameObject.name + "eye_slerp_speed",
            eyeSlerpSpeed, new rwBlackboard.ValueChanged(SlerpSpeedChanged), false);

        rwFeildEyeBehavior feb = gameObject.AddComponent<rwFeildEyeBehavior>();
        feb.AssignTarget(this);

        lookPosition = origin = transform.position; //host position is our origin

        emotionalState = GetComponent<rwFeildEyeEmotionalState>();
    }

    protected override void OnDestroyCleanup()
    {
        //remove the callbacks
        if (board)
        {
            board.RemCallback(gameObject.name + "eye_max_look_dist",
                eyeMaxLookDist, new rwBlackboard.ValueChanged(MaxLookDistChanged));

            board.RemCallback(gameObject.name + "eye_slerp_speed",
                eyeSlerpSpeed, new rwBlackboard.ValueChanged(SlerpSpeedChanged));
        }

        //call the base
        base.OnDestroyCleanup();
    }

    public void SlerpSpeedChanged(object value)
    {
        eyeSlerpSpeed = (float)value;
    }

    public void MaxLookDistChanged(object value)
    {
        eyeMaxLookDist = (float)value;
    }

    // Update is called once per frame
    void Update ()
    {
        UpdateLook();
    }

    void UpdateLook()
    {
        //smoothly update the eyeball's current position (remember, this is just a facade - the
        //"eye" or ball is a child of the character its "looking" at)
        transform.position = Vector3.Slerp(transform.position, lookPosition, eyeSlerpSpeed);
    }

    public void EyeLookAt(Vector3 lookVector)
    {
        //ensure the vector is on the xz plane
        lookVector.y = 0.0f;

        //get the scale that we're going to use (and partially normalized lookVector
        if (lookVector.magnitude > 1.0f)
        {
            if (emotionalState)
            {
                emotionalState.BallNearby(lookVector.magnitude);
            }
            lookVector.Normalize();
        }

        lookPosition = origin + (lookVector * eyeMaxLookDist);
    }
}
