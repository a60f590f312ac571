/*
 * Loads the game and front-end scenes and checks two camera features. The camera manager's
 * encounter and world rendering switches change culling and NGUI event masks and announce world
 * changes. The front-end background blur fades in and out over frames run at a fixed capture rate.
 */
using System.Collections.Generic;
using RaldeRa.ArmelloUnity;
using UnityEngine;
using Xunit;

namespace Tests.Frontend
{
	public class CameraTests
	{
		[Fact]
		public void GameSceneBringsUpCameraManagerWhichSwitchesEncounterAndWorldRendering()
		{
			Scene.Start();
			var world = new List<bool>();
			// The handler is added before the scene loads so that the announcement made on load is
			// recorded; finally removes it from the static message.
			CameraManager.Message.WorldRenderingActiveChanged.Add(world.Add);
			try
			{
				Engine.LoadScene("Game Loading");
				Assert.True(CameraManager.HasInstance);
				CameraManager manager = CameraManager.Instance;
				Camera map = manager.MapCamera, gameUI = manager.MainUICamera;
				UICamera gameNGUI = manager.MainUINGUICamera;
				Assert.Same(map, Camera.main);
				Assert.NotEqual(0, gameUI.cullingMask & Layer.ToMask(Layer.GameUI));
				Assert.NotEqual(0, manager.OverlayUICamera.cullingMask & Layer.ToMask(Layer.OverlayUI));
				Assert.Equal(new[] { true }, world);

				// The map mask is kept so the test can check that turning world rendering back on
				// restores it exactly.
				int encounter = Layer.ToMask(Layer.EncounterUI), worldOnly = Layer.ToMask(Layer.WorldOnlyUI), mapMask = map.cullingMask;
				manager.EncounterRenderingEnabled = true;
				Assert.True(DiceController.Instance.DiceVisible);
				Assert.NotEqual(0, gameUI.cullingMask & encounter);
				Assert.NotEqual(0, gameNGUI.eventReceiverMask & encounter);

				// World rendering off zeroes the map camera's mask and removes the world-only
				// layer from both the UI culling mask and the NGUI event mask.
				manager.WorldRenderingEnabled = false;
				Assert.Equal(0, map.cullingMask);
				Assert.Equal(0, gameUI.cullingMask & worldOnly);
				Assert.Equal(0, gameNGUI.eventReceiverMask & worldOnly);
				manager.WorldRenderingEnabled = true;
				Assert.Equal(mapMask, map.cullingMask);
				Assert.NotEqual(0, gameUI.cullingMask & worldOnly);

				// In the map camera's debug mode nothing changes and nothing is announced.
				manager.MapCameraController.IsDebug = true;
				manager.EncounterRenderingEnabled = false;
				manager.WorldRenderingEnabled = false;
				Assert.True(manager.EncounterRenderingEnabled);
				Assert.Equal(mapMask, map.cullingMask);
				// The three recorded values come from the load, the switch off and the switch back
				// on.
				Assert.Equal(new[] { true, false, true }, world);
			}
			finally
			{
				CameraManager.Message.WorldRenderingActiveChanged.Remove(world.Add);
			}
		}

		[Fact]
		public void FrontendBackgroundBlurFadesInAndOut()
		{
			Scene.Start();
			Engine.LoadScene("Frontend");
			// A capture rate of 10 makes each frame 0.1 s, so six frames land mid-fade and twelve
			// finish it; finally sets it back to 0.
			Time.captureFramerate = 10;
			try
			{
				var effects = FrontendBackgroundCameraPostEffects.Instance;
				Blur blur = effects.Blur;
				Assert.False(blur.enabled);
				effects.EnableBlur();
				Scene.Frames(6);
				Assert.True(blur.enabled);
				Assert.InRange(blur.blurAmount, 0.2f, 0.8f);
				Scene.Frames(6);
				Assert.Equal(1f, blur.blurAmount);

				effects.DisableBlur();
				Scene.Frames(12);
				Assert.Equal(0f, blur.blurAmount);
				Assert.False(blur.enabled);

				// Enabling during a fade out stops it: the blur stays on.
				effects.DisableBlur();
				// Three frames, 0.3 s, leave the fade out only part done when blur is enabled
				// again.
				Scene.Frames(3);
				effects.EnableBlur();
				Scene.Frames(12);
				Assert.True(blur.enabled);
				Assert.Equal(1f, blur.blurAmount);
			}
			finally
			{
				Time.captureFramerate = 0;
			}
		}
	}
}
