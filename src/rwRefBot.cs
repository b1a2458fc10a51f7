/*
 * Drives the referee character. Each frame it takes the rotation rwGameMode supplies and steers
 * toward the location it supplies, with capped horizontal and vertical speed plus a sine bob.
 * TossCard queues a card and fires the throw animation, and the card is created later, with a
 * random impulse, when DequeueAndTossCard is called. The ref also points toward a scoring team,
 * shows speech bubbles, and recolours its two text displays while freaking out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rwRefBot : rwCharacter
{
	public float hoverHeight = 6F;
	public float oscillateMax = 1F;
	public float oscillationsPerSecond = 0.25F;
	public float maxMoveSpeed = 1F;
	public float maxVerticalSpeed = 1F;
	public string cardThrowAnimTrigger = "new_rule";
	public string refFreakTrigger = "time_freak";
	public string pointRightTrigger = "red_score";
	public string pointLeftTrigger = "blue_score";
	public TextMesh backTextDisplay;
	public TextMesh textDisplay;
	public float cardVerticalthrowForce = 5F;
	public float maxCardHorizontalForce = 20F;
	public float maxCardTossForceDeviation = 1.25F;
	public float minCardTossForceDeviation = 0.75F;
	public Color regularTextColor = Color.cyan;
	public Color regularTextBackColor = Color.blue;
	public Color freakedTextBackColor = Color.magenta;
	public Color freakedTextColor = Color.red;
	Queue<rwSlapCard> cardsToToss = new Queue<rwSlapCard>();
	public float oscillationPeriod;
	public GameObject speechPrefab;
	public Vector3 speechOffset;
	public List<Transform> cardReleasePoints;
	int releasPointIndex;
	GameObject lastSpeechBubble;
	bool bIsFreakingOut;

	// Use this for initialization
	void Start()
	{
		// Get references
		GetReferences(false);

		// Set display text
		SetDisplayText(string.Empty);
	}

	/// <summary>
	/// Returns the change in a sine bob between this frame and the next, so the summed per-frame
	/// steps trace oscillateMax times the sine. The phase wraps after one period (4 seconds at 0.25
	/// per second), which leaves the sine unchanged.
	/// </summary>
	protected virtual float GetOscillationValue()
	{
		float oscillationValue = oscillateMax * (Mathf.Sin((2.0F * Mathf.PI) * oscillationsPerSecond * (oscillationPeriod + DeltaTime)) - Mathf.Sin((2.0F * Mathf.PI) * oscillationsPerSecond * oscillationPeriod));
		oscillationPeriod += DeltaTime;

		if (oscillationPeriod >= (1F / oscillationsPerSecond))
		{
			oscillationPeriod -= (1F / oscillationsPerSecond);
		}

		return oscillationValue;
	}
	// Update is called once per frame
	void Update()
	{
		Vector3 idealPosition = rwGameMode.Instance.GetRefTargetLocation(transform.position, hoverHeight);
		Vector3 moveDir = (idealPosition - transform.position);

		Quaternion refLookRot = rwGameMode.Instance.GetRefTargetRotation(transform.rotation);

		transform.rotation = refLookRot;

		// The vertical correction is capped at maxVerticalSpeed and applied straight to position:
		// a target 5 units above with a cap of 1 moves the ref up 1 unit per second.
		float vertFactor = moveDir.y;
		float vertFactorMag = Mathf.Abs(vertFactor);
		float vertSign = Mathf.Sign(vertFactor);
		vertFactor = Mathf.Min(vertFactorMag, maxVerticalSpeed) * vertSign;
		moveDir.y = 0;

		// The horizontal velocity change is the smaller of maxMoveSpeed and the remaining flat
		// distance, so the ref slows near its target: 0.4 units away with a cap of 1 gives 0.4.
		float maxForceMag = Mathf.Min(maxMoveSpeed, moveDir.magnitude);
		physicsController.SetMaxVelocityMagNextStep(maxForceMag);
		physicsController.actingRigidbody.AddForce(moveDir.normalized * maxForceMag, ForceMode.VelocityChange);

		transform.position += Vector3.up * GetOscillationValue() + Vector3.up * vertFactor * DeltaTime;
	}

	public bool IsFreaking { get { return bIsFreakingOut; } }
	public virtual void TossCard(rwSlapCard card)
	{
		cardsToToss.Enqueue(card);
		characterAnimator.SetTrigger(cardThrowAnimTrigger);
	}

	public void SetFreakingOut(bool bIsFreaking)
	{
		bIsFreakingOut = bIsFreaking;
		characterAnimator.SetBool(refFreakTrigger, bIsFreaking);

		if (bIsFreakingOut)
		{
			backTextDisplay.color = freakedTextBackColor;
			textDisplay.color = freakedTextColor;
		}
		else
		{
			backTextDisplay.color = regularTextBackColor;
			textDisplay.color = regularTextColor;
		}
	}

    public void SetObjectiveVisible( bool bIsVisible )
    {
        if (!bIsVisible)
        {
            backTextDisplay.gameObject.SetActive( false );
            textDisplay.gameObject.SetActive( false );
        }
        else
        {
            backTextDisplay.gameObject.SetActive( true );
            textDisplay.gameObject.SetActive( true );
        }
    }

	/// <summary>
	/// Does nothing with an empty queue. The card is created at the first entry of
	/// cardReleasePoints, which must hold at least one point.
	/// </summary>
	public virtual void DequeueAndTossCard()
	{
		if (cardsToToss.Count > 0)
		{

			rwSlapCard cardObj = cardsToToss.Dequeue();
			Vector3 releaseLocation = cardReleasePoints[0].position;
			GameObject card = rwGameMode.Instance.ScoreKeeper.CreateCard(cardObj, releaseLocation);
			Rigidbody cardRB = card.GetComponent<Rigidbody>();

			// The flat direction has components from -1 to 1, and a random factor may flip its
			// sign. After y is set, the whole vector is scaled by 0.75 to 1.25 by default, so a
			// vertical force of 5 ends between 3.75 and 6.25.
			Vector3 throwForce = new Vector3(Random.Range(-1.0F, 1.0F), 0.0F, Random.Range(-1.0F, 1.0F));
			throwForce *= Random.Range(-maxCardHorizontalForce, maxCardHorizontalForce);
			throwForce.y = cardVerticalthrowForce;

			cardRB.AddForce(throwForce * Random.Range(minCardTossForceDeviation, maxCardTossForceDeviation), ForceMode.Impulse);
		}
	}

	/// <summary>
	/// Impulses are ignored, and other modes apply only when a physics controller exists.
	/// </summary>
	public override void AddForce(Vector3 force, ForceMode mode)
	{
		if (HasPhysicsController && mode != ForceMode.Impulse)
		{
			PhysicsController.AddForce(force, mode, false);
		}
	}

	public void SetDisplayText(string inDisplayText)
	{
		if (textDisplay)
		{
			textDisplay.text = inDisplayText;
		}
		else
		{
			Debug.LogWarningFormat("Ref Bot has no display text to display: {0}", inDisplayText);
		}

		if (backTextDisplay)
		{
			backTextDisplay.text = inDisplayText;
		}
		else
		{
			Debug.LogWarningFormat("Ref Bot has no back display text to display: {0}", inDisplayText);
		}
	}

	/// <summary>
	/// Hands out release points in turn: with three points the indices go 0, 1, 2, 0. With none, it
	/// returns the ref's own position.
	/// </summary>
	public Vector3 GetCardReleasePoint()
	{
		if (cardReleasePoints.Count == 0)
		{
			Debug.LogWarningFormat("Ref {0} has no card release points", name);
			return transform.position;
		}

		Transform releasePoint = cardReleasePoints[releasPointIndex++];

		if (releasPointIndex >= cardReleasePoints.Count)
		{
			releasPointIndex = 0;
		}

		return releasePoint.position;
	}

	public void PointAtTeam(rwTeam team)
	{
		Vector3 teamFrom = (team.transform.position - Vector3.zero).normalized;
		teamFrom.y = 0;
		teamFrom.Normalize();

		Vector3 refLook = (transform.right);
		refLook.y = 0;
		refLook.Normalize();

		// Compares the team's flat direction from the world origin with the ref's right axis. A
		// negative dot product picks pointRightTrigger, and zero or positive picks
		// pointLeftTrigger.
		if (Vector3.Dot(refLook, teamFrom) < 0)
		{
			characterAnimator.SetTrigger(pointRightTrigger);
		}
		else
		{
			characterAnimator.SetTrigger(pointLeftTrigger);
		}

		SaySomething("Score!", team.GetTeamColor(0));
	}

	public void SaySomething(string text, Color col)
	{
		// A new bubble is made only while lastSpeechBubble compares null. The speech clip plays
		// whenever that holds, even if the pool returned nothing.
		if (lastSpeechBubble == null)
		{
			GameObject speechBubble = rwStaticLoading.InstantiateInPool(rwPoolType.VFX, speechPrefab, transform.position + speechOffset, transform.rotation, null);

			if (speechBubble)
			{
				rwCardNameDisplay cardNameDisplay = speechBubble.GetComponent<rwCardNameDisplay>();
				// Points the bubble's forward away from the main camera, along the line from
				// camera to bubble.
				speechBubble.transform.LookAt(speechBubble.transform.position + (speechBubble.transform.position - Camera.main.transform.position));
				cardNameDisplay.SetTextAndColor(text, col);
				cardNameDisplay.target = this;
				cardNameDisplay.offset = speechOffset;

				lastSpeechBubble = speechBubble;
			}

			rwAudioMaster.PlayClip(rwCueName.SPEAK_REF, this, 0.0F);
		}
	}
}
