/*
 * Checks two effect components by stepping frames. A flicker component toggles a light's enabled
 * state. A particle scaling component draws particles scaled and turned with their object's
 * transform, or puts non-uniform scale into the material, while the stored particles keep their
 * own values.
 */
using RaldeRa.ArmelloUnity;
using UnityEngine;
using Xunit;

namespace Tests.Frontend
{
	public class EffectTests
	{
		[Fact]
		public void LightFlickersOnAndOff()
		{
			Scene.Start();
			var torch = new GameObject("torch");
			Light light = torch.AddComponent<Light>();
			torch.AddComponent<LightFlicker>();
			// A fixed random seed makes the flicker repeat from run to run; over 200 frames the
			// test accepts anywhere from 5 to 60 toggles.
			UnityEngine.Random.seed = 7;
			int toggles = 0;
			for (int i = 0; i < 200; i++)
			{
				bool was = light.enabled;
				Scene.Frames(1);
				if (light.enabled != was) toggles++;
			}
			Assert.InRange(toggles, 5, 60);
		}

		[Fact]
		public void ParticlesScaleAndTurnWithTheirObjectWhileDrawn()
		{
			Scene.Start();
			// A camera is added so the particles are drawn; the last test stops the drawing by
			// clearing its culling mask.
			new GameObject("camera").AddComponent<Camera>();
			var parent = new GameObject("parent");
			parent.transform.localScale = Vector3.one * 2;
			parent.transform.rotation = Quaternion.Euler(0, 0, 30);
			var fx = new GameObject("fx");
			// The object stays inactive while it is parented and given components, and is
			// activated only once it is set up.
			fx.SetActive(false);
			fx.transform.SetParent(parent.transform, false);
			ParticleSystem particles = fx.AddComponent<ParticleSystem>();
			ParticleSystemRenderer renderer = fx.AddComponent<ParticleSystemRenderer>();
			ParticleScaling scaling = fx.AddComponent<ParticleScaling>();
			fx.SetActive(true);
			particles.SetParticles(new[] { new ParticleSystem.Particle { size = 1 } }, 1);

			Scene.Frames(1);
			// Worked example: size 1 times parent scale 2 is drawn at 2, and the 30° Z turn is
			// drawn as -30, while the particles read back still hold size 1 and rotation 0.
			Assert.Equal(2f, renderer.drawnParticles[0].size, 3);
			Assert.Equal(-30f, renderer.drawnParticles[0].rotation, 2);
			var after = new ParticleSystem.Particle[1];
			particles.GetParticles(after);
			Assert.Equal(1f, after[0].size, 3);
			Assert.Equal(0f, after[0].rotation, 2);

			// Non-uniform scale goes to the material; sizes are left alone.
			scaling.NonUniformScaling = true;
			parent.transform.localScale = new Vector3(1, 3, 1);
			parent.transform.rotation = Quaternion.identity;
			Scene.Frames(1);
			Assert.Equal(1f, renderer.drawnParticles[0].size, 3);
			// With scale (1, 3, 1), the Y factor 3 appears in the material's _Scaling matrix at
			// [1, 1].
			Assert.Equal(3f, renderer.material.GetMatrix("_Scaling")[1, 1], 3);
		}

		[Fact]
		public void ParticlesNoLongerDrawnKeepTheirOwnSizeAndTurn()
		{
			Scene.Start();
			Camera camera = new GameObject("camera").AddComponent<Camera>();
			var fx = new GameObject("fx");
			fx.SetActive(false);
			fx.transform.localScale = Vector3.one * 4;
			fx.transform.rotation = Quaternion.Euler(0, 0, 60);
			ParticleSystem particles = fx.AddComponent<ParticleSystem>();
			fx.AddComponent<ParticleSystemRenderer>();
			fx.AddComponent<ParticleScaling>();
			fx.SetActive(true);
			particles.SetParticles(new[] { new ParticleSystem.Particle { size = 1, rotation = 10 } }, 1);

			Scene.Frames(1);
			// A zero culling mask stops the camera drawing the particles; two frames later the
			// stored size 1 and rotation 10 are unchanged despite the 4× scale and 60° turn.
			camera.cullingMask = 0;
			Scene.Frames(2);
			var after = new ParticleSystem.Particle[1];
			particles.GetParticles(after);
			Assert.Equal(1f, after[0].size, 3);
			Assert.Equal(10f, after[0].rotation, 2);
		}
	}
}
