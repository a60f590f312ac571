/*
 * Singleton that passes the camera's rendered image through a Blur component. It fades the blur
 * amount in and out with Go tweens that ignore time scale. The blur starts disabled at 0.
 */
using UnityEngine;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	class FrontendBackgroundCameraPostEffects : MonoBehaviourSingleton<FrontendBackgroundCameraPostEffects>
	{
		public Blur Blur { get; private set; }
		public float BlurTime = 1f;

		public override void InitSingletonInstance()
		{
			Blur = GetComponent<Blur>();
			Blur.enabled = false;
			Blur.blurAmount = 0f;
		}

		void OnRenderImage(RenderTexture source, RenderTexture finalDestination)
		{
			Blur.RenderImage(source, finalDestination);
		}

		public void EnableBlur()
		{
			// Stops a running fade out first so its completion cannot switch the blur off.
			Go.killAllTweensWithTarget(Blur);
			Blur.enabled = true;
			Blur.blurAmount = 0f;
			GoTweenConfig tweenConfig = new GoTweenConfig()
				.floatProp("blurAmount", 1f)
				.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);
			// Tweens blurAmount from 0 to 1 over BlurTime seconds, which is 1 by default.
			Go.to(Blur, BlurTime, tweenConfig);
		}

		public void DisableBlur()
		{
			// Stops a running fade in first. The component is switched off only once the fade out
			// completes.
			Go.killAllTweensWithTarget(Blur);
			Go.to(Blur, BlurTime, new GoTweenConfig()
				.floatProp("blurAmount", 0f)
				.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
				.onComplete((t) => Blur.enabled = false));
		}
	}
}
