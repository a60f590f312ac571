/*
 * Adapts a Steam lobby. The name, open flag, public flag and version are lobby data strings
 * converted through NetworkTypes. The member limit and member count come from the matchmaking API.
 * Every read queries Steam; nothing is cached here.
 */
namespace RaldeRa.ArmelloUnity
{
    using System.Collections.Generic;
    using Steamworks;

    public class NetworkRoomSteam : NetworkRoom
    {
        public const string PropertyName    = "name";
        public const string PropertyOpen    = "open";
        public const string PropertyPublic  = "public";
        public const string PropertyVersion = "version";

        public NetworkRoomSteam(CSteamID lobby)
        {
            LobbySteamID = lobby;
        }

        public CSteamID LobbySteamID { get; private set; }

        public override string Name
        {
            get { return GetProperty<string>(PropertyName); }
            set { SetProperty(PropertyName, value); }
        }

        public override int MaxPlayers
        {
            get { return SteamMatchmaking.GetLobbyMemberLimit(LobbySteamID); }
            set { SteamMatchmaking.SetLobbyMemberLimit(LobbySteamID, value); }
        }

        public override int NumPlayers
        {
            get { return SteamMatchmaking.GetNumLobbyMembers(LobbySteamID); }
        }

        public override bool IsOpen
        {
            // Reads only the stored flag; the lobby's joinable state is never read back.
            get { return GetProperty<bool>(PropertyOpen); }
            set
            {
                // The setter updates both the data key and the lobby's joinable state, so the two
                // agree when written through here.
                SetProperty(PropertyOpen, value);
                SteamMatchmaking.SetLobbyJoinable(LobbySteamID, value);
            }
        }

        public override bool IsPublic
        {
            get { return GetProperty<bool>(PropertyPublic); }
            // Only lobby data changes; the lobby's own type is not touched.
            set { SetProperty(PropertyPublic, value); }
        }

        public override string Version
        {
            get { return GetProperty<string>(PropertyVersion); }
            set { SetProperty(PropertyVersion, value); }
        }
        

        
        /// <summary>
        /// Copies all lobby data into a dictionary. Each entry is read with buffer sizes of 100 for
        /// the key and 1000 for the value, and entries Steam fails to return are skipped.
        /// </summary>
        public Dictionary<string,string> GetLobbyData()
        {
            Dictionary<string,string> lobbyData = new Dictionary<string, string>();

            int numKeys = SteamMatchmaking.GetLobbyDataCount(LobbySteamID);
            for (int iKey = 0; iKey < numKeys; iKey++)
            {
                string key;
                string value;
                if (SteamMatchmaking.GetLobbyDataByIndex(LobbySteamID, iKey, out key, 100, out value, 1000))
                {
                    lobbyData.Add(key, value);
                }
            }
            return lobbyData;
        }


        public override bool HasProperty(string key)
        {
            // Because null values are stored as empty strings, a property set to null also counts
            // as absent here.
            string value = SteamMatchmaking.GetLobbyData(LobbySteamID, key);
            // Steam gives an empty string for an unset key.
            return !string.IsNullOrEmpty(value);
        }

        public override object GetPropertyObject(string key, System.Type type)
        {
            // An unset key arrives as an empty string, and converting it is left to NetworkTypes.
            string s = SteamMatchmaking.GetLobbyData(LobbySteamID, key);
            return NetworkTypes.DeserializeCustomObjectFromString(s, type);
        }

        public override void SetPropertyObject(string key, object value, System.Type type)
        {
            string s = NetworkTypes.SerializeCustomObjectToString(value, type);
            // A null serialization becomes an empty string, the same value Steam returns for an
            // unset key.
            if (s == null)
            {
                s = string.Empty;
            }
            SteamMatchmaking.SetLobbyData(LobbySteamID, key, s);
        }

    }
}
