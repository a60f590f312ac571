/*
 * Serializable camera shake settings: curves for shake magnitude and field of view, plus frequency
 * and smoothing values.
 */
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	[System.Serializable]
	public class CameraShakeConfig
	{
		public bool OnlyPlayIfCameraFollowing;

		/// <summary>
		/// Both curves ramp over 0–0.1, hold until 0.9, then return. Magnitude goes 0, 0.03, 0;
		/// field of view goes 35, 30, 35.
		/// </summary>
		public AnimationCurve MagnitudeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, 0.030f), new Keyframe(0.9f, 0.030f), new Keyframe(1, 0));
		public AnimationCurve FieldOfViewCurve = new AnimationCurve(new Keyframe(0, 35), new Keyframe(0.1f, 30), new Keyframe(0.9f, 30), new Keyframe(1, 35));

		public float ShakeFrequency = 0.05f;
		public float SmoothingFactor = 0.05f;
	}
}
