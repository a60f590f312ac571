// Stand-in for the Steamworks.NET SteamManager component: whether the Steam client API started.
// There is no Steam client here: the setting STEAM_INITIALIZED=true (environment variable) says it
// did; unset, it did not.
using System;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	public static bool Initialized
	{
		get { return string.Equals(Environment.GetEnvironmentVariable("STEAM_INITIALIZED"), "true", StringComparison.OrdinalIgnoreCase); }
	}
}
