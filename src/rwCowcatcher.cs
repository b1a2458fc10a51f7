/*
 * A held shield that knocks back whatever it hits other than its holder, and also stuns players it
 * hits. It does not turn with aim and forces turn limiting. MovePosition is turned off, so
 * FixedUpdateResolve sets its rigidbody position directly.
 */
using UnityEngine;

public class rwCowcatcher : rwPickup
{
    Animator cowCatcherAnimator;

	void Start ()
	{
        AddContainedObject(this);
        GetReferences();

        bUseMovePositionForRigidbodyResolve = false;

        if (!playerPickupCollider)
        {
            playerPickupCollider = GetComponent<Collider>();
        }
        cowCatcherAnimator = GetComponentInChildren<Animator>();
    }

    void Update () 
	{

       UpdatePickup(DeltaTime);
	}

    public override bool ShouldRotateWithAim()
    {
        return false;
    }

    public override bool CauseTurnLimiting
    {
        get
        {
            return true;
        }
    }

    [Tooltip("How much force to add on impact")]
    public float pushForceScalar = 10.0f;
    [Tooltip("How long to stun players that we collide with")]
    public float playerStunTimer = 0.5f;

    public override void OnPickupCollisionEnter(rwBase other, Collision col)
    {
        base.OnPickupCollisionEnter(other, col);

        if (IsHeld)
        {
            if (!IsHolder(other))
            {
                cowCatcherAnimator.SetTrigger("hit");

                // GetOriginator is used without a null check because it sits inside the IsHeld
                // branch, and pickup sets the originator.
                float speedPercent = GetOriginator().SpeedPercentage;

                // All contact normals are summed and normalized into one direction. The impulse
                // scales with the holder's speed: pushForceScalar 10 at a speed percentage of 0.5
                // gives an impulse of 5.
                Vector3 sumNormals = col.contacts[0].normal;
                for (int i = 1; i < col.contacts.Length; ++i)
                {
                    sumNormals += col.contacts[i].normal;
                }
                other.AddForce(sumNormals.normalized * (pushForceScalar * speedPercent), ForceMode.Impulse);

                if (other.HasContainedType<rwPlayer>())
                {
                    other.GetContainedObject<rwPlayer>().StunPlayer(playerStunTimer, true);
                }

                rwAudioMaster.PlayClip(rwCueName.COLLIDE_COWCATCHER, this);
            }
        }
    }
}
