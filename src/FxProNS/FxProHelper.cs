/*
 * Serializable bloom settings: a quality level plus tint, threshold, intensity and softness, with
 * inspector sliders bounding each number.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace FxProNS
{
	public enum EffectsQuality { Low, Medium, High, Original}

	[System.Serializable]
	public class BloomHelperParams
	{
		public EffectsQuality Quality;
		public Color BloomTint = Color.white; 
		[Range(0f, 0.99f)]
		public float BloomThreshold = 0.8f;
		[Range(0f, 3f)]
		public float BloomIntensity = 1.5f;
		[Range(0.01f, 3f)]
		public float BloomSoftness = 0.5f;
	}
}
