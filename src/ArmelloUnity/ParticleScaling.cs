/*
 * Applies the transform's scale and z rotation to particles only for the length of one camera
 * render, then undoes the change. Before the render, it reads the particles, subtracts the
 * object's z rotation and multiplies each size by a scale factor. That factor is the largest axis
 * scale, or 1 when a camera-space scaling matrix is handed to the material for non-uniform mode.
 * After the render, it reverses both changes on the same cached array. The camera and the array
 * are shared between the two callbacks, so the restore acts only for the camera that triggered the
 * adjustment.
 */
namespace RaldeRa.ArmelloUnity
{
   using UnityEngine;
   using UnityEngine.Rendering;

   [ExecuteInEditMode]
   internal class ParticleScaling : MonoBehaviour
   {
      public bool NonUniformScaling   = false;

      private ParticleSystem               _particleSystem;
      private ParticleSystemRenderer       _particleRenderer;
      private Camera                       _renderedCamera;
      private ParticleSystem.Particle[]    _particles;
      private float                        _zRotation;
      private float                        _maxScale;

      private void Awake()
      {
         _particleSystem = GetComponent<ParticleSystem>();
         _particleRenderer = _particleSystem.GetComponent<ParticleSystemRenderer>();
      }

      #region OnWillRenderObject and OnRenderObject logic.
      private void OnWillRenderObject()
      {
         if (!_particleRenderer.enabled)
         {
            return;
         }

         _renderedCamera = Camera.current;

         Quaternion bbRot = transform.rotation;
         // Zeroing x and y keeps only the twist about z. The result is no longer unit length, so
         // it must be renormalised before its Euler angles are read.
         bbRot.x = bbRot.y = 0f;
         NormalizeQuaternion(ref bbRot);
         _zRotation = bbRot.eulerAngles.z;

         _particles = new ParticleSystem.Particle[_particleSystem.particleCount];
         int cnt = _particleSystem.GetParticles(_particles);


         if (NonUniformScaling)
         {
            // In play mode this edits the renderer's own material; in edit mode it edits the
            // shared material.
            Material mat = Application.isPlaying ? _particleRenderer.material : _particleRenderer.sharedMaterial;

            // This wraps an object-space scale about the object's position between the camera
            // transforms, so the shader receives the scale expressed in camera space.
            Matrix4x4 m =
               _renderedCamera.worldToCameraMatrix *
               Matrix4x4.TRS(transform.position, Quaternion.identity, Vector3.one) * // Move to position
               Matrix4x4.TRS(Vector3.zero, Quaternion.identity, transform.lossyScale) * // Object space scaling
               Matrix4x4.TRS(-transform.position, Quaternion.identity, Vector3.one) *
               _renderedCamera.cameraToWorldMatrix;

            mat.SetMatrix("_Scaling", m);

            // The matrix does the scaling here, so particle sizes are left at factor 1.
            _maxScale = 1;
         }
         else
         {
            Vector3 lossyScale = this.transform.lossyScale;
            // For example, a lossy scale of (2, 0.5, 3) gives 3, so a size of 0.1 renders as 0.3.
            _maxScale = Mathf.Max(lossyScale.x, lossyScale.y, lossyScale.z);
         }

         for (int i = 0; i < cnt; i++)
         {
            _particles[i].rotation -= _zRotation;
            _particles[i].size *= _maxScale;
         }

         _particleSystem.SetParticles(_particles, cnt);
      }

      private void OnRenderObject()
      {
         // Renders from other cameras are ignored. Once a matching call has cleared
         // _renderedCamera, a repeat call also returns early.
         if (!_particleRenderer.enabled || Camera.current != _renderedCamera)
         {
            return;
         }

         // This is the reciprocal of the factor applied before rendering, so a factor of 3
         // restores sizes with 1/3.
         float invScale = 1f / _maxScale;

         int cnt = _particles.Length;

         for (int i = 0; i < cnt; i++)
         {
            _particles[i].rotation += _zRotation;
            _particles[i].size *= invScale;
         }

         _particleSystem.SetParticles(_particles, cnt);
         // Clearing the camera closes the adjust-and-restore pair for this render.
         _renderedCamera = null;
      }
      #endregion

      /// <summary>
      /// Divides all four components by the quaternion's length, giving it unit length.
      /// </summary>
      private void NormalizeQuaternion(ref Quaternion q)
      {
         float sum = 0;
         for (int i = 0; i < 4; ++i)
         {
            sum += q[i] * q[i];
         }
         float magnitudeInverse = 1f / Mathf.Sqrt(sum);
         for (int i = 0; i < 4; ++i)
         {
            q[i] *= magnitudeInverse;
         }
      }

      /// <summary>
      /// Reset to compensate for alien parent scales etc.
      /// </summary>
      public void Reset()
      {
         // The local scale becomes the reciprocal of the parent's lossy scale, which brings the
         // world scale back toward one. For example, a parent at (2, 4, 1) gives (0.5, 0.25, 1).
         if (transform.parent != null)
         {
            Vector3 s = transform.parent.lossyScale;
            transform.localScale = new Vector3(1f / s.x, 1f / s.y, 1f / s.z);
         }
         else
         { transform.localScale = Vector3.one; }
      }
   }
}
