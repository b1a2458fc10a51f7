/*
 * Turns a dial toward the leading team's side, by an amount that grows with how far that team's
 * share exceeds one half. SetWinPercents sets the desired angle. Each frame, Update accelerates
 * the current angle toward a target, which is the desired angle plus a small random give. The give
 * is rolled again whenever the dial gets close, and every angle is clamped to the min/max range.
 */
using System.Collections.Generic;
using UnityEngine;

public class rwFireAndIceDialPointer : rwTeamVictoryIndicator
{
    public Vector3 turnAxis = Vector3.forward;
    public float maxAxisRot, minAxisRot;
    [Tooltip("If true, the max axis direction is treated as left, and vice versa")]
    public bool leftIsMax = true;

    /// <summary>
    /// desiredAxisRot is the angle the score calls for, targetAxisRot is that angle plus random
    /// give, and currentAxisRot is the angle now shown.
    /// </summary>
    protected float desiredAxisRot, targetAxisRot, currentAxisRot;

    [Tooltip("Accelleration per second the dial can change")]
    public float axisTurnAccel;
    /// <summary>
    /// Signed step added to currentAxisRot once per frame.
    /// </summary>
    protected float axisTurnValue;

    [Tooltip("Decelleration per second the dial can change if we're about to go past")]
    public float axisVelocityMax = 5.0f;

    [Tooltip("How many degrees we can 'bump' up and down")]
    public float axisGive;

    [Tooltip("If we get within this distance of our desired, bump it a bit")]
    public float axisGiveTriggerRange = 0.5f;

    public AnimationCurve percentOffsets;

    Vector3 originalEulerRotation;

    // Use this for initialization
    void Start()
    {
        // Base rotation that turns are added to, so every angle here is an offset from the
        // starting pose.
        originalEulerRotation = transform.rotation.eulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        // Calculate how much we need to move
        float angleDiff = targetAxisRot - currentAxisRot;
        float angleDiffAbs = Mathf.Abs(angleDiff);
        if (currentAxisRot != targetAxisRot)
        {
            // If the step is already larger than the remaining distance, it is cut to exactly that
            // distance so the dial lands on the target: 0.3 degrees left with a step of 2 becomes
            // a step of 0.3.
            if (Mathf.Abs(axisTurnValue) > angleDiffAbs)
            {
                axisTurnValue = angleDiff;
            }
            else
            {
                // Otherwise the step grows by axisTurnAccel per second in the direction of the
                // target.
                axisTurnValue += (angleDiff / angleDiffAbs) * axisTurnAccel * rwGameTime.DeltaTime;
            }

            // Cap how fast we're moving
            if (Mathf.Abs(axisTurnValue) > axisVelocityMax)
            {
                axisTurnValue = axisVelocityMax * (axisTurnValue / Mathf.Abs(axisTurnValue));
            }

            // Do the move
            currentAxisRot += axisTurnValue;
        }

        // Uses the distance measured before this frame's move. Near the target, a new random give
        // is rolled around the same desired angle, so the dial keeps twitching.
        if (angleDiffAbs < axisGiveTriggerRange)
        {
            SetDesiredAxisRot(desiredAxisRot);
        }

        // Cap our range of motion
        if (currentAxisRot > maxAxisRot)
        {
            currentAxisRot = maxAxisRot;
        }
        else if (currentAxisRot < minAxisRot)
        {
            currentAxisRot = minAxisRot;
        }

        Vector3 newEulerAngles = originalEulerRotation + turnAxis * currentAxisRot;
        Quaternion newRot = transform.rotation;
        newRot.eulerAngles = newEulerAngles;

        transform.rotation = newRot;
       
    }

    protected void SetDesiredAxisRot(float desired)
    {
        desiredAxisRot = desired;
        // Give is uniform within plus or minus axisGive and is then clamped: desired 30 with give
        // 5 lands between 25 and 35.
        targetAxisRot = desiredAxisRot + axisGive * Random.Range(-1.0f, 1.0f);
        if (targetAxisRot > maxAxisRot)
        {
            targetAxisRot = maxAxisRot;
        }
        else if (targetAxisRot < minAxisRot)
        {
            targetAxisRot = minAxisRot;
        }
    }

    /// <summary>
    /// Replaces the base dispatch, so PositiveReaction and NegativeReaction are never invoked for
    /// this indicator.
    /// </summary>
    public override void SetWinPercents(List<float> winPercents, int scoringIndex)
    {
        int highestIdx = 0;
        float highestScore = winPercents[0];

        for (int i = 0; i < winPercents.Count; ++i)
        {
            // The strict comparison keeps the first team when shares tie.
            if (winPercents[i] > highestScore)
            {
                highestIdx = i;
                highestScore = winPercents[i];
            }
        }

        // Only the lead above one half moves the dial: a share of 0.9 gives 0.4, while 0.5 or less
        // leaves the dial at zero.
        float desirePercent = Mathf.Max(0.0f, highestScore - 0.5f);

        if (percentOffsets != null)
        {
            desirePercent = percentOffsets.Evaluate(desirePercent);
        }

        // A left-side leader swings toward the max angle when leftIsMax is set: max 90 and a lead
        // of 0.4 give a desired angle of 36 degrees, before any curve remapping.
        if (rwGameMode.Instance.gameField.IsLeftTeam(highestIdx))
        {

            if (leftIsMax)
            {
                SetDesiredAxisRot(maxAxisRot * desirePercent);
            }
            else
            {
                SetDesiredAxisRot(minAxisRot * desirePercent);
            }
        }
        else
        {
            if (leftIsMax)
            {
                SetDesiredAxisRot(minAxisRot * desirePercent);
            }
            else
            {
                SetDesiredAxisRot(maxAxisRot * desirePercent);
            }
        }
    }
}
