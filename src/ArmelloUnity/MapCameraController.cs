using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>The controller on the map camera; in debug mode the camera is left as it is.</summary>
	public class MapCameraController : MonoBehaviour
	{
		public bool IsDebug { get; set; }
	}
}
