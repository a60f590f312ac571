using System.Collections;
using RaldeRa.UnityCommon;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// The splash scene's screen: once the singletons are up and the splash has shown for
	/// SplashTime seconds, or at once when skipped, the "Frontend" scene is loaded.
	/// </summary>
	public class SplashScreen : MonoBehaviour
	{
		public float SplashTime = 2f;

		private bool _skip;

		public void ForceSkip()
		{
			_skip = true;
		}

		private IEnumerator Start()
		{
			float end = Time.time + SplashTime;
			while (Bootstrap.IsLoading || (!_skip && Time.time < end))
			{
				yield return null;
			}
			MonoBehaviourSingleton<App>.Instance.LoadLevel("Frontend");
		}
	}
}
