/*
 * Yields null each frame until the given number of unscaled real seconds have passed, unaffected
 * by timeScale or pausing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RaldeRa.UnityCommon
{
	public static class Coroutines
	{
		public static IEnumerator WaitForRealSeconds(float seconds)
		{
			float start = UnityEngine.Time.realtimeSinceStartup;
			while (UnityEngine.Time.realtimeSinceStartup < start + seconds)
			{
				yield return null;
			}
		}
	}
}
