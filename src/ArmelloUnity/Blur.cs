using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>A camera's blur effect: 0 leaves the image sharp, 1 is full blur.</summary>
	public class Blur : MonoBehaviour
	{
		private Material _material;

		public float blurAmount { get; set; }

		/// <summary>Copies the image to the destination, blurred by blurAmount while enabled.</summary>
		public void RenderImage(RenderTexture source, RenderTexture destination)
		{
			if (_material == null)
			{
				_material = new Material(Shader.Find("Hidden/Blur"));
			}
			_material.SetFloat("_BlurAmount", enabled ? blurAmount : 0f);
			Graphics.Blit(source, destination, _material);
		}
	}
}
