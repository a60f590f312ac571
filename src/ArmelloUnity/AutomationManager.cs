using UnityEngine;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	public class AutomationManager : MonoBehaviourSingleton<AutomationManager>
	{
		/// <summary>
		/// Adds both automation tasks to this object so they can find each other with GetComponent.
		/// </summary>
		public override void InitSingletonInstance()
		{
			gameObject.AddComponent<SplashScreenAutomation>();
			gameObject.AddComponent<MultiplayerAutomation>();
		}

		public void Start()
		{
		}
	}
}
