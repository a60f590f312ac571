// Stand-in for the Unity engine: a particle system that holds its particles and moves each by its
// velocity every frame. Nothing is rendered.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float rotation { get; set; }
			public float size { get; set; }
		}

		Particle[] _particles = new Particle[0];

		public int particleCount { get { return _particles.Length; } }
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, _particles.Length);
			Array.Copy(_particles, particles, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			_particles = new Particle[size];
			Array.Copy(particles, _particles, size);
		}

		internal void Simulate(float deltaTime)
		{
			for (int i = 0; i < _particles.Length; i++) _particles[i].position += _particles[i].velocity * deltaTime;
		}
	}
}
