/*
 * Offers whatever touches this collider, by trigger or by collision, to the rwBlunderbuss in its
 * parents. The object is held only if it carries an rwBombBall. A ball that is ready to detonate
 * is taken only when canPickUpReadyToDetonateBalls is set.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class rwBlunderbusPickupAssist : MonoBehaviour
{
	rwBlunderbuss blunderbussObj;
	public bool canPickUpReadyToDetonateBalls;

	// Use this for initialization
	void Start()
	{
		blunderbussObj = GetComponentInParent<rwBlunderbuss>();
	}

	protected bool AttemptToHold(rwBase baseObj)
	{
		bool bReturnValue = false;
		
		if (baseObj && baseObj.HasContainedType<rwBombBall>())
		{
			rwBombBall ball = baseObj.GetContainedObject<rwBombBall>();

			// The two branches together take every ball when the flag is set, and only balls that
			// are not ready otherwise.
			if (canPickUpReadyToDetonateBalls && ball.IsReadyToDetonate)
			{
				blunderbussObj.HoldBall(ball);
				bReturnValue = true;
			}
			else if (!ball.IsReadyToDetonate)
			{
				blunderbussObj.HoldBall(ball);
				bReturnValue = true;
			}
		}

		return bReturnValue;
	}

	private void OnTriggerEnter(Collider otherCollider)
	{
		AttemptToHold(otherCollider.gameObject.GetComponent<rwBase>());
	}

	private void OnCollisionEnter(Collision col)
	{
		AttemptToHold(col.gameObject.GetComponent<rwBase>());
	}
}
