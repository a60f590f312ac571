/*
 * Declares two UILabel fields and two anchor GameObjects as public serialized fields for the scene
 * to assign.
 */
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	public class GraphicAudioOptionsController : MonoBehaviour
	{
		public UILabel CurrentResolutionLabel;
		public UILabel CurrentGraphicsQualityLabel;
		public GameObject GraphicOptionsAnchor;
		public GameObject AudioOptionsAnchor;

		private void Awake()
		{
		}
	}
}
