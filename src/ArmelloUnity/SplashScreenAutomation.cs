/*
 * Checks once a second until the splash screen scene is loaded, then tells its SplashScreen to
 * skip, if one is found.
 */
using UnityEngine;
using System.Collections;

namespace RaldeRa.ArmelloUnity
{
	public class SplashScreenAutomation : AutomationTask
	{
		public static bool IsInSplashScreenScene { get { return Application.loadedLevelName == "Splash Screen"; } }

		public IEnumerator Skip()
		{
			while (!IsInSplashScreenScene)
			{
				yield return new WaitForSeconds(1);
			}

			SplashScreen screen = FindObjectOfType<SplashScreen>();
			if (screen != null)
			{
				screen.ForceSkip();
			}
		}
	}
}
