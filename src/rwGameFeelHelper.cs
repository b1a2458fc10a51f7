/*
 * Snaps numbers onto steps above a minimum, capped at a maximum step count, so values move only in
 * fixed increments.
 */
using UnityEngine;

public class rwGameFeelHelper : MonoBehaviour
{
    public static float StepFloat(float value, float min, float stepAmt, int maxSteps, bool roundUp = false)
    {
        float returnValue;
        // Any value below min returns min itself.
        if (value < min)
        {
            returnValue = min;
        }
        else
        {
            float distToMin = value - min;
            int stepCount = 0;
            // roundUp rounds to the nearest step rather than always up; without it, the count is
            // truncated. With value 7.4, min 2 and step 2, the distance is 2.7 steps, which gives
            // 6 truncated or 8 rounded.
            if (roundUp == true)
            {
                stepCount = Mathf.RoundToInt(distToMin / stepAmt);
            }
            else
            {
                stepCount = (int)(distToMin / stepAmt);
            }
            // The result is never above min + stepAmt * maxSteps.
            if (stepCount > maxSteps)
            {
                stepCount = maxSteps;
            }

            returnValue = min + stepAmt * stepCount;
        }
        return returnValue;
    }

    /// <summary>
    /// Same stepping as StepFloat applied to ints, with the int result returned as a float.
    /// </summary>
    public static float StepInt(int value, int min, int stepAmt, int maxSteps, bool roundUp = false)
    {
        int returnValue;
        if (value < min)
        {
            returnValue = min;
        }
        else
        {
            int distToMin = value - min;
            int stepCount = 0;
            if (roundUp == true)
            {
                stepCount = Mathf.RoundToInt((float)distToMin / (float)stepAmt);
            }
            else
            {
                stepCount = (int)((float)distToMin / (float)stepAmt);
            }
            if (stepCount > maxSteps)
            {
                stepCount = maxSteps;
            }

            returnValue = min + stepAmt * stepCount;
        }
        return returnValue;
    }
}
