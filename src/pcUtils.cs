/*
 * Static helpers that rebuild an AnimationCurve with key times scaled so the last key lands at 1
 * or at a chosen length, keeping values and tangents.
 */
using UnityEngine;

public class pcUtils : MonoBehaviour
{
	//normalize curve (time 0 -> 1) for framerate independence
	public static AnimationCurve NormalizeCurve(AnimationCurve inCurve)
	{
		AnimationCurve outCurve = new AnimationCurve();
		float endTime = inCurve.keys[inCurve.keys.Length-1].time;
		
		for(int i = 0; i < inCurve.keys.Length; i++)
		{
			// Keys at 0, 2 and 4 become 0, 0.5 and 1.
			Keyframe kf = new Keyframe(inCurve.keys[i].time/endTime, inCurve.keys[i].value, inCurve.keys[i].inTangent, inCurve.keys[i].outTangent);

			outCurve.AddKey(kf);
		}
		
		return outCurve;
	}

	public static AnimationCurve ResizeCurveToLength(AnimationCurve inCurve, float seconds)
	{
		AnimationCurve outCurve = new AnimationCurve();
		float endTime = inCurve.keys[inCurve.keys.Length-1].time;
		
		for(int i = 0; i < inCurve.keys.Length; i++)
		{
			// With seconds = 3, keys at 0, 2 and 4 become 0, 1.5 and 3.
			Keyframe kf = new Keyframe(inCurve.keys[i].time/endTime * seconds, inCurve.keys[i].value, inCurve.keys[i].inTangent, inCurve.keys[i].outTangent);
			outCurve.AddKey(kf);
		}
		
		return outCurve;
	}


	
}
