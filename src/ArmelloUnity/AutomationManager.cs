using System;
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

		/// <summary>
		/// Starts a scripted flow from the launch arguments: "--private-room NAME" joins or creates
		/// that room, "--multiplayer" opens the queue.
		/// </summary>
		public void Start()
		{
			string[] args = Environment.GetCommandLineArgs();
			int room = Array.IndexOf(args, "--private-room");
			if (room >= 0 && room + 1 < args.Length)
			{
				StartCoroutine(GetComponent<MultiplayerAutomation>().StartPrivateRoom(args[room + 1]));
			}
			else if (Array.IndexOf(args, "--multiplayer") >= 0)
			{
				StartCoroutine(GetComponent<MultiplayerAutomation>().StartMPFromLaunch());
			}
		}
	}
}
