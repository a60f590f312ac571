/*
 * Each frame, this steers every particle of this object's particle system toward the target
 * Transform. Particle positions are moved into world space. The direction to the target is turned
 * back into local space. Each velocity is then blended toward that direction times Speed.
 */
namespace RaldeRa.UnityCommon
{
   using UnityEngine;

   //Controls the gravable particle system
   internal class ParticleAttractor : MonoBehaviour
   {
      public  Transform Transform;
      public float      Speed = 5;

      private ParticleSystem _particleSystem;

      private void Awake()
      {
         _particleSystem = GetComponent<ParticleSystem>();
      }

      //Follow the target position
      private void Update()
      {
         ParticleSystem.Particle[] particles = new ParticleSystem.Particle[_particleSystem.particleCount];
         _particleSystem.GetParticles(particles);

         float gravityFactor = Vector3.Distance(transform.position, Transform.position);
         for (int i = 0, count = _particleSystem.particleCount; i < count; i++)
         {
            // Stored particle positions are treated as local to this transform.
            Vector3 p = transform.TransformPoint(particles[i].position);
            Vector3 v = Transform.position - p; //calc velocity

            // f is 1 at the target and 0 at the emitter's own distance from it, so nearer
            // particles turn harder. For example, a particle halfway there gets 0.5, blended at
            // 0.5 × deltaTime.
            float f = 1 - (v.magnitude / gravityFactor);
            v.Normalize();
            v = transform.InverseTransformVector(v);
            particles[i].velocity = Vector3.Lerp(particles[i].velocity, v * Speed, f * Time.deltaTime);
         }
         _particleSystem.SetParticles(particles, particles.Length);
      }
   }
}
