// Stand-in for Steamworks.NET's Steam IDs, friends and lobby matchmaking: lobbies and their data
// are kept in memory in this program. The local user is the Steam ID from the setting STEAM_ID
// (default 1) with the persona name from STEAM_PERSONA_NAME (default the OS user name); a member is
// in a lobby once it has written member data there. Unset keys read as "", as Steam's do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
	public struct CSteamID : IEquatable<CSteamID>
	{
		public ulong m_SteamID;

		public CSteamID(ulong id) { m_SteamID = id; }

		public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
		public override bool Equals(object other) { return other is CSteamID && Equals((CSteamID)other); }
		public override int GetHashCode() { return m_SteamID.GetHashCode(); }
		public override string ToString() { return m_SteamID.ToString(); }
		public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
		public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
	}

	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			ulong id;
			return new CSteamID(ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_ID"), out id) ? id : 1);
		}
	}

	public static class SteamFriends
	{
		public static string GetFriendPersonaName(CSteamID user)
		{
			if (user == SteamUser.GetSteamID())
			{
				return Environment.GetEnvironmentVariable("STEAM_PERSONA_NAME") ?? Environment.UserName;
			}
			return "[unknown]";
		}
	}

	public static class SteamMatchmaking
	{
		class Lobby
		{
			public int MemberLimit;
			public bool Joinable = true;
			public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
			public readonly Dictionary<CSteamID, Dictionary<string, string>> Members = new Dictionary<CSteamID, Dictionary<string, string>>();
		}

		static readonly Dictionary<CSteamID, Lobby> Lobbies = new Dictionary<CSteamID, Lobby>();

		static Lobby Get(CSteamID lobby)
		{
			Lobby l;
			if (!Lobbies.TryGetValue(lobby, out l))
			{
				Lobbies[lobby] = l = new Lobby();
			}
			return l;
		}

		static string Read(Dictionary<string, string> data, string key)
		{
			string value;
			return data != null && data.TryGetValue(key, out value) ? value : string.Empty;
		}

		public static string GetLobbyData(CSteamID lobby, string key) { return Read(Get(lobby).Data, key); }
		/// <summary>
		/// Each setter here makes a lobby for any ID and returns true, while Steam takes these
		/// changes only from the lobby's owner and returns false otherwise.
		/// </summary>
		public static bool SetLobbyData(CSteamID lobby, string key, string value) { Get(lobby).Data[key] = value; return true; }
		public static int GetLobbyDataCount(CSteamID lobby) { return Get(lobby).Data.Count; }

		public static bool GetLobbyDataByIndex(CSteamID lobby, int index, out string key, int keySize, out string value, int valueSize)
		{
			KeyValuePair<string, string> entry = Get(lobby).Data.ElementAtOrDefault(index);
			key = entry.Key ?? string.Empty;
			value = entry.Value ?? string.Empty;
			return entry.Key != null && key.Length < keySize && value.Length < valueSize;
		}

		public static string GetLobbyMemberData(CSteamID lobby, CSteamID user, string key)
		{
			Dictionary<string, string> data;
			Get(lobby).Members.TryGetValue(user, out data);
			return Read(data, key);
		}

		/// <summary>Writes the local user's data in the lobby.</summary>
		public static void SetLobbyMemberData(CSteamID lobby, string key, string value)
		{
			Lobby l = Get(lobby);
			CSteamID user = SteamUser.GetSteamID();
			if (!l.Members.ContainsKey(user))
			{
				l.Members[user] = new Dictionary<string, string>();
			}
			l.Members[user][key] = value;
		}

		public static int GetLobbyMemberLimit(CSteamID lobby) { return Get(lobby).MemberLimit; }
		public static bool SetLobbyMemberLimit(CSteamID lobby, int limit) { Get(lobby).MemberLimit = limit; return true; }
		public static int GetNumLobbyMembers(CSteamID lobby) { return Get(lobby).Members.Count; }
		public static bool SetLobbyJoinable(CSteamID lobby, bool joinable) { Get(lobby).Joinable = joinable; return true; }
	}
}
