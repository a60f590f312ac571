/*
 * Represents a Steam lobby member whose properties are stored as lobby member data strings and
 * converted with NetworkTypes using the caller's declared type. A dictionary caches both locally
 * set values and values read from Steam, and reads go to Steam only on a cache miss.
 * OnLobbyDataUpdate empties the cache so that later reads refetch. Only the local player writes;
 * values set while no lobby is assigned stay cached until a nonzero lobby id triggers
 * OnLobbyChanged, which pushes them to Steam.
 */
namespace RaldeRa.ArmelloUnity
{
    using System.Collections.Generic;
    using Steamworks;
  
    public class NetworkPlayerSteam : NetworkPlayer
    {
        public const string PlayerIsDropped = "dropped";

        private string      _name;
        private bool        _isMasterClient;
        private bool        _isLocal;
        private CSteamID    _lobbySteamID;
        private int         _sortOrder;

        private Dictionary<string, object> _propertyCache = new Dictionary<string, object>();

        /// <summary>
        /// Used before any lobby exists: the lobby and the name stay unset, and PlayerSteamID is
        /// the local user's for the local player.
        /// </summary>
        public NetworkPlayerSteam(bool isLocal, int orderInRoom)
        {
            if (isLocal)
                PlayerSteamID = SteamUser.GetSteamID();
            _isLocal = isLocal;
            _sortOrder = orderInRoom;
        }

        /// <summary>
        /// LobbySteamID is assigned while the cache is still empty, so any OnLobbyChanged it
        /// triggers writes nothing. The persona name is fetched once here and never refreshed.
        /// </summary>
        public NetworkPlayerSteam(CSteamID p, CSteamID lobby, bool isLocal, int orderInRoom)
        {
            LobbySteamID = lobby;
            PlayerSteamID = p;
            _isLocal = isLocal;
            _sortOrder = orderInRoom;
            _name = SteamFriends.GetFriendPersonaName(PlayerSteamID);
        }

        public CSteamID     LobbySteamID
        {
            get { return _lobbySteamID; }
            set
            {
                // Only a change to a nonzero id republishes the cache. OnLeaveRoom assigns the
                // zero id, which keeps the cached values for the next lobby.
                if (_lobbySteamID != value)
                {
                    _lobbySteamID = value;
                    if (LobbySteamID.m_SteamID != 0)
                    {
                        OnLobbyChanged();
                    }
                }
            }
        }

        public CSteamID     PlayerSteamID   { get; private set; }
        public override string    Name        { get { return _name; } }

        public override RaldeRa.ArmelloEngine.NetworkPlayerId Id          { get { return (RaldeRa.ArmelloEngine.NetworkPlayerId)PlayerSteamID.m_SteamID; } }
        public override bool        IsLocal     { get { return _isLocal; } }
        public override bool        IsMaster    { get { return _isMasterClient; } }
        public override int         SortOrder   { get { return _sortOrder; } }
        /// <summary>
        /// Writable alias of SortOrder; both use the same field.
        /// </summary>
        public int SteamSortOrder { get { return _sortOrder; } set { _sortOrder = value; } }

        public override void OnRemoteDisconnect()
        {
            base.OnRemoteDisconnect();
            // From here on, property writes for this player are refused as remote.
            _isLocal = false;
            _isMasterClient = false;

        }

        public override void OnLeaveRoom()
        {
            base.OnLeaveRoom();
            LobbySteamID = new CSteamID();
            _isMasterClient = false;

        }

        public void SetMaster(bool isMaster)
        {
            _isMasterClient = isMaster;
        }

        protected override object GetPropertyObject(string key, System.Type type)
        {
            object o;
            // A cached entry is returned even when it holds null, so a key once read as unset
            // stays that way until the cache is cleared.
            if (_propertyCache.TryGetValue(key, out o))
            {
                return o;
            }

            // With no lobby there is nothing to query, and the miss is not cached.
            if (LobbySteamID.m_SteamID == 0)
            {
                return null;
            }

            string s = SteamMatchmaking.GetLobbyMemberData(LobbySteamID, PlayerSteamID, key);

            o = NetworkTypes.DeserializeCustomObjectFromString(s, type);
            _propertyCache[key] = o;
            return o;
        }

        protected override void SetPropertyObject(string key, object value, System.Type type)
        {
            // SetLobbyMemberData writes only the calling user's data, so writes for remote players
            // are logged and dropped.
            if (!IsLocal)
            {
                Log.Error("Attempt to set property on remote player");
                return;
            }

            // The cache is updated even without a lobby, so the value is kept for OnLobbyChanged.
            _propertyCache[key] = value;

            if (LobbySteamID.m_SteamID != 0)
            {
                string s = NetworkTypes.SerializeCustomObjectToString(value, type);
                // A null result is written as an empty string, which Steam also returns for unset
                // keys.
                if (s == null)
                {
                    s = string.Empty;
                }
                SteamMatchmaking.SetLobbyMemberData(LobbySteamID, key, s);
            }
        }
        protected override void ClearProperty(string key)
        {
            SetPropertyObject(key, null, null);
        }

        public void OnLobbyChanged()
        {
            // Each entry is serialized with its runtime type, not the type it was set with.
            foreach (KeyValuePair<string, object> peerProperty in _propertyCache)
            {
                if (peerProperty.Value != null)
                {

                    string s = NetworkTypes.SerializeCustomObjectToString(peerProperty.Value, peerProperty.Value.GetType());
                    if (s == null)
                    {
                        s = string.Empty;
                    }

                    SteamMatchmaking.SetLobbyMemberData(LobbySteamID, peerProperty.Key, s);
                }
                else
                {
                    SteamMatchmaking.SetLobbyMemberData(LobbySteamID, peerProperty.Key, string.Empty);
                }
            }
        }

        public void OnLobbyDataUpdate()
        {
            // Drops every cached value, including locally set ones, so each later read goes to
            // Steam.
            _propertyCache.Clear();
        }
    }


}
