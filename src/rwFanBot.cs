/*
 * A crowd fan that cheers at random intervals by setting the Animator integer cheerIdx, resets it
 * to 0 after 1.5 seconds, and turns toward a focal point plus its own random offset at a limited
 * turn rate. Team changes trigger a cheer or a sad reaction, and UpdateTeamColor paints the fan in
 * its team's color.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwFanBot : rwBase {
	public List<rwColorSchemeSetter> colorSchemeSetters = new List<rwColorSchemeSetter>();
	private Animator fanimator;
	private int fanTeamIndex = 0;
	private float untilPlayNextAnimation = 0f;
	[Range(5f, 20f)]public float minPlayRandomAnimation = 5f;
	[Range(5f, 20f)] public float maxPlayRandomAnimation = 20f;

	private float untilResetCheerIdx = 0f;
	private float untilResetCheerIdxMax = 1.5f;
	private bool needsCheerIndexReset = false;
	private Vector3 focalPoint = new Vector3(0f, 0f, 0f);
	private Vector3 focalPointOffset;
	[Tooltip("Radians per second base")] public float turnRate = 0.5f;
	[Tooltip("Turn rate for reach indiviudal is modified by a random value in the range of (-thisvalue, thisvalue)")]
	public float turnRateDeviation = 0.1f;
	
private void Start() {
		// Animation speed, aim offset and turn rate are randomised per fan so the crowd does not
		// move in lockstep.
		fanimator = GetComponentInChildren<Animator>();
		fanimator.speed = Random.Range(0.9f, 1.1f);
		focalPointOffset = new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f));
		turnRate += Random.Range(-turnRateDeviation, turnRateDeviation);
	}
	
	private void Update() {
		// While a cheer is playing, only its reset timer counts down. Otherwise the next-cheer
		// timer runs, and because it starts at 0, the first cheer fires on the first Update.
		if(needsCheerIndexReset) {
			untilResetCheerIdx -= DeltaTime;
			if (untilResetCheerIdx <= 0) {
				fanimator.SetInteger("cheerIdx", 0);
				needsCheerIndexReset = false;
			}
		}
		else {
			untilPlayNextAnimation -= DeltaTime;
			if(untilPlayNextAnimation <= 0f) {
				PlayCheer();
				untilPlayNextAnimation = Random.Range(minPlayRandomAnimation, maxPlayRandomAnimation);
			}
		}

		focalPoint.y = transform.position.y;

		Vector3 diff = (focalPoint + focalPointOffset) - transform.position;
		diff = diff.normalized;
		Vector3 newDir = diff;

		// Both vectors are unit length, so this is the angle between them in radians. When it
		// exceeds this frame's allowed turn, the rotation is lerped by that fraction; for example
		// 0.5 rad/s over 0.02 s toward a 0.5 rad gap moves 2% of the way. A fan standing exactly
		// on its target gets a zero diff, and then LookAt is skipped.
		float angularRadDifference = Mathf.Acos(Vector3.Dot(transform.forward, diff));
		if (angularRadDifference > turnRate * DeltaTime && diff.magnitude > 0f) {
			var startQ = transform.rotation;
			var endQ = Quaternion.LookRotation(diff);
			var lerpRot = Quaternion.Lerp(startQ, endQ, turnRate * DeltaTime / angularRadDifference);
			newDir = lerpRot * Vector3.forward;
		}

		if (newDir.magnitude > 0f) {
			transform.LookAt(transform.position + newDir, transform.up);
		}
	}

	protected virtual void PlayCheer() {
		// The integer Random.Range excludes its maximum, so this picks 1 or 2.
		fanimator.SetInteger("cheerIdx", Random.Range(1, 3));
		needsCheerIndexReset = true;
		untilResetCheerIdx = untilResetCheerIdxMax;
	}

	protected virtual void BeSad() {
		fanimator.SetTrigger("beSad");
		needsCheerIndexReset = true;
		untilResetCheerIdx = untilResetCheerIdxMax;
	}

	public void SetFocalPoint(Vector3 gameCenter) {
		focalPoint = gameCenter;
		focalPoint.y = transform.position.y;
	}

	public virtual int GetTeamIdx() {
		return fanTeamIndex;
	}

	public virtual void UpdateTeamColor() {
		Color newColor = rwGameMode.Instance.ScoreKeeper.GetTeamByIndex(fanTeamIndex).GetTeamColor(0);
		for(int i = 0; i< colorSchemeSetters.Count; ++i) {
			colorSchemeSetters[i].SetColor(newColor, 0);
		}
	}

	public virtual void SetPreferredTeam(int teamIdx, bool wasScoringTeam, bool doCheer = true) {
		// doCheer governs the whole if/else. On the same team the fan is sad unless that team
		// scored; on a team switch it always cheers. The team index is updated either way.
		if(doCheer)
		if (fanTeamIndex == teamIdx) {
			if(!wasScoringTeam)
				BeSad();
			else
				PlayCheer();
		}
		else {
			PlayCheer();
		}
		fanTeamIndex = teamIdx;
	}
} // Class
