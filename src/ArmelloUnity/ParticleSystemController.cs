using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>Controls the particle systems of an effect object.</summary>
	public class ParticleSystemController : MonoBehaviour
	{
		/// <summary>Removes every particle of the effect's systems.</summary>
		public void StopAndClear()
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
			{
				system.SetParticles(new ParticleSystem.Particle[0], 0);
			}
		}
	}
}
