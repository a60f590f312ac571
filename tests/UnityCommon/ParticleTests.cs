/*
 * Checks that ParticleAttractor draws a particle toward a target transform and that ParticleRotate
 * turns the target, over ten frames of real time.
 */
using RaldeRa.UnityCommon;
using UnityEngine;
using Xunit;

namespace Tests.UnityCommon
{
	public class ParticleTests
	{
		[Fact]
		public void AttractorPullsParticlesAndRotateSpinsTheSystem()
		{
			Scene.Start();
			var target = new GameObject("target");
			target.transform.position = new Vector3(10, 0, 0);
			var emitter = new GameObject("emitter");
			ParticleSystem particles = emitter.AddComponent<ParticleSystem>();
			particles.SetParticles(new[] { new ParticleSystem.Particle { position = new Vector3(5, 0, 0) } }, 1);
			emitter.AddComponent<ParticleAttractor>().Transform = target.transform;
			target.AddComponent<ParticleRotate>();
			// Each frame sleeps 5 ms, so frames have elapsed time to move by.
			Scene.Frames(10, 5);
			var moved = new ParticleSystem.Particle[1];
			particles.GetParticles(moved);
			// The particle starts 5 units from the target in world space, so a distance under 5
			// means it moved closer.
			Assert.True(Vector3.Distance(emitter.transform.TransformPoint(moved[0].position), target.transform.position) < 5f);
			Assert.True(target.transform.localEulerAngles.z > 0f);
		}
	}
}
