namespace RaldeRa.UnityCommon
{
   using UnityEngine;

   //Rotates the transform around its forward axis
   internal class ParticleRotate : MonoBehaviour
   {
      private void Awake()
      {
      }

      private void Update()
      {
         // Turns 90 degrees per second about the local z axis, whatever the frame rate.
         transform.Rotate(Vector3.forward * Time.deltaTime * 90);
      }
   }
}
