using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>Controls the particle systems of an effect object.</summary>
	public class ParticleSystemController : MonoBehaviour
	{
		/// <summary>Stops the effect's systems and removes every particle.</summary>
		public void StopAndClear()
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
			{
				system.Stop();
				system.SetParticles(new ParticleSystem.Particle[0], 0);
			}
		}

		public void Play()
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
			{
				system.Play();
			}
		}
	}
}
