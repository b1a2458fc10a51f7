/*
 * Plays keyframed local-transform animations on its object: each inspector effect is a list of
 * position, scale, rotation and duration keys that the object moves through in straight-line steps
 * and then back to its rest pose. Start captures the rest pose and appends it to every effect.
 * StartEffect only queues an index, and Update starts the queued effect on a later frame and
 * advances it step by step. At most one effect can wait in the queue, and a new request is refused
 * while one is waiting.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class rwEffectMovement : MonoBehaviour
{

    /// <summary>
    /// One effect's keyframes; the lists may differ in length, and a step index past a list's end
    /// reuses that list's last entry.
    /// </summary>
    [System.Serializable]
    public class rwEffectTest
    {
        /// <summary>
        /// Longest of the four lists, counted after Start appends the rest pose; Update ends
        /// playback once the step index reaches it.
        /// </summary>
        public int maxList = 0;
        public List<Vector3> positionsList = new List<Vector3>();
        public List<Vector3> scalesList = new List<Vector3>();
        public List<Vector3> rotationsList = new List<Vector3>();
        public List<float> durationList = new List<float>();

        public void CalulateMaxList()
        {
            maxList = positionsList.Count;
            if (scalesList.Count > maxList)
            {
                maxList = scalesList.Count;
            }
            if (rotationsList.Count > maxList)
            {
                maxList = rotationsList.Count;
            }
            if (rotationsList.Count > maxList)
            {
                maxList = rotationsList.Count;
            }
            if (durationList.Count > maxList)
            {
                maxList = durationList.Count;
            }
        }
    }

    /* Inspector */
    public float originalDuration = 0.5f;
    public List<rwEffectTest> effects = new List<rwEffectTest>();

    private Vector3 originalPosition;
    private Vector3 originalScale;
    private Vector3 originalRotation;

    /* C_Effect */
    private bool isPlayEffect = false;

    private rwEffectTest currentEffect = null;
    private float currentEffectTime = 0f;
    private int effectListIndex = 0;

    private Vector3 currentPosition;
    private Vector3 currentScale;
    private Vector3 currentRotation;
    private float currentDuration = 0f;

    private Vector3 targetPos;
    private Vector3 targetScale;
    private Vector3 targetRot;

    /// <summary>
    /// Holds effect indices requested by StartEffect until Update is free to play them; StartEffect
    /// keeps it at no more than one entry.
    /// </summary>
    private Queue<int> effectsToPlay = new Queue<int>();
#region Monobehavior Callbacks

    // Use this for initialization
    void Start()
    {
        // The pose at Start is the rest pose: each effect begins from it and, through the keys
        // appended below, ends on it.
        originalPosition = this.transform.localPosition;
        originalScale = this.transform.localScale;
        originalRotation = this.transform.localRotation.eulerAngles;

        currentEffect = null;
        currentDuration = 0f;

        for (int effect = 0; effect < effects.Count; effect++)
        {
            // Appending the rest pose makes it the last key of every list, so positions {A, B}
            // become {A, B, rest}.
            effects[effect].positionsList.Add(originalPosition);
            effects[effect].rotationsList.Add(originalRotation);
            effects[effect].scalesList.Add(originalScale);
            effects[effect].durationList.Add(originalDuration);

            effects[effect].CalulateMaxList();
        }
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Tries to play effect identified by effectIndex.
    /// Returns if effect could be played.
    /// </summary>
    /// <param name="effectIndex">Effect index.</param>
    public bool StartEffect(int effectIndex)
    {
        // Accepted only when nothing is already waiting; an effect that is still playing does not
        // block the request, and Update picks it up once playback ends.
        if (effectIndex < effects.Count && effectsToPlay.Count == 0)
        {
            effectsToPlay.Enqueue(effectIndex);
            return true;
        }
        else
        {
            Debug.LogError("Could not play effect of index: " + effectIndex);
            return false;
        }
    }
    #endregion

    #region Private Functions

    /// <summary>
    /// Starts the effect with given effect index.
    /// </summary>
    /// <param name="effectIndex">Effect index.</param>
    void PlayEffect(int effectIndex)
    {
        effectListIndex = 0;
        currentEffectTime = 0f;
        isPlayEffect = true;
        currentEffect = effects[effectIndex];
        currentPosition = originalPosition;

        SetTargetLocations(0);

        isPlayEffect = true;
    }

    void SetTargetLocations(int stepIndex)
    {
        // Step 0 starts from the rest pose, and later steps start at the previous step's target,
        // so the motion is continuous: positions {A, B, rest} give rest to A, A to B, then B to
        // rest.
        if (stepIndex == 0)
        {
            currentScale = originalScale;
            currentRotation = originalRotation;
            currentDuration = originalDuration;
        }
        else
        {
            currentPosition = targetPos;
            currentRotation = targetRot;
            currentScale = targetScale;
        }

        // Clamping by each list's own length lets shorter lists hold their last value, so a scale
        // list holding only the appended rest scale keeps that scale on every step.
        targetPos = currentEffect.positionsList[Mathf.Min(stepIndex, currentEffect.positionsList.Count - 1)];
        targetRot = currentEffect.rotationsList[Mathf.Min(stepIndex, currentEffect.rotationsList.Count - 1)];
        targetScale = currentEffect.scalesList[Mathf.Min(stepIndex, currentEffect.scalesList.Count - 1)];
        currentDuration = currentEffect.durationList[Mathf.Min(stepIndex, currentEffect.durationList.Count - 1)];
    }
    #endregion
    void Update()
    {
        if (!isPlayEffect && effectsToPlay.Count > 0)
        {
            PlayEffect(effectsToPlay.Dequeue());
        }
        else if (isPlayEffect)
        {
            currentEffectTime += Time.deltaTime;
            // Progress is the elapsed fraction of the current step: with a 0.5 s duration and 0.25
            // s elapsed, the object sits halfway between start and target.
            this.transform.localPosition = currentPosition + (targetPos - currentPosition) * (currentEffectTime / currentDuration);
            this.transform.localScale = currentScale + (targetScale - currentScale) * (currentEffectTime / currentDuration);

            // Rotation is blended per Euler component rather than through quaternion
            // interpolation, so a step from 350 to 10 degrees turns through 340 degrees, not 20.
            Quaternion effectRot = Quaternion.identity;
            effectRot.eulerAngles = currentRotation + (targetRot - currentRotation) * (currentEffectTime / currentDuration);
            this.transform.localRotation = effectRot;

            // The step ends on the duration key for the current step index, and any time past it
            // is dropped when the timer restarts at zero.
            if (currentEffectTime > currentEffect.durationList[Mathf.Min(effectListIndex, currentEffect.durationList.Count - 1)])
            {
                currentEffectTime = 0f;

                effectListIndex++;

                // Once the index reaches maxList, the object stays at its last pose and the next
                // Update may start a queued effect.
                if (effectListIndex >= currentEffect.maxList)
                {
                    isPlayEffect = false;
                    effectListIndex = 0;
                }
                else
                {
                    SetTargetLocations(effectListIndex);
                }
            }
        }
    }
}
