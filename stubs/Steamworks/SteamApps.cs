// Stand-in for Steamworks.NET's SteamApps: the game language the Steam client reports, in Steam's
// API language names ("english", "french", ...), from the setting STEAM_LANGUAGE (environment
// variable); "english" when unset.
using System;

namespace Steamworks
{
	public static class SteamApps
	{
		public static string GetCurrentGameLanguage()
		{
			return Environment.GetEnvironmentVariable("STEAM_LANGUAGE") ?? "english";
		}
	}
}
