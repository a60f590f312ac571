/*
 * Maps the game's abstract matchmaking layer onto Photon's PUN client. It configures
 * PhotonNetwork, forwards server actions such as connecting, creating or joining rooms, kicking
 * and switching master, and turns Photon's message callbacks into base-class notifications. Awake
 * makes this GameObject the target of Photon's mono messages and starts in offline mode;
 * Initialize turns offline mode off, and Disconnect turns it back on. The mirrors _room, _master
 * and _playersDictionary are rebuilt from PhotonNetwork state by SyncRoom and SyncPlayerList when
 * callbacks report changes, so Room, MasterPlayer and Players show the last sync. While
 * PrepareForRoom is waiting to leave a room, IsEnteringLobby makes OnJoinedRoom ignore joins.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using RaldeRa.ArmelloEngine;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	public class NetworkMatchmakingPhoton : NetworkMatchmakingCommon
	{
		/// <summary>
		/// Set only by Initialize and never reset in this class.
		/// </summary>
		private bool _isInitialized = false;
		private NetworkTransmitPhoton _transmit = null;
		private PhotonView _photonView = null;
		private NetworkRoomPhoton _room = null;
		private NetworkPlayerPhoton _player = null;
		private NetworkPlayerPhoton _master = null;
		/// <summary>
		/// Version string passed to Connect; OnCreatedRoom stamps it onto a room that this client
		/// creates.
		/// </summary>
		private string _version = "";

		/// <summary>
		/// Set by Connect and cleared by Disconnect. It gates Photon teardown in Disconnect and the
		/// error report in OnDisconnectedFromPhoton.
		/// </summary>
		private bool _WasConnected = false;

		/// <summary>
		/// Keyed by Photon's player object. The local Photon player always maps to the _player
		/// instance.
		/// </summary>
		private Dictionary<PhotonPlayer, NetworkPlayer> _playersDictionary = new Dictionary<PhotonPlayer, NetworkPlayer>();

		public override bool IsInitialized { get { return _isInitialized; } }
		public override bool IsConnected { get { return PhotonNetwork.connected; } }
		public override bool IsMasterClient { get { return PhotonNetwork.isMasterClient; } }
		/// <summary>
		/// Needs both Photon being in a room and the local wrapper having been synced, so it reads
		/// false until SyncRoom has run after a join.
		/// </summary>
		public override bool IsInRoom { get { return PhotonNetwork.inRoom && _room != null; } }

		public override NetworkRoom Room { get { return _room; } }
		public override NetworkPlayer Player { get { return _player; } }
		public override NetworkPlayer MasterPlayer { get { return _master; } }
		/// <summary>
		/// Returns the values of the dictionary held at call time; SyncPlayerList swaps in a new
		/// dictionary rather than editing this one.
		/// </summary>
		public override IEnumerable<NetworkPlayer> Players { get { return _playersDictionary.Values; } }
		public override NetworkTransmit Transmit { get { return _transmit; } }

		protected bool IsEnteringLobby { get; private set; }

		protected override void Awake()
		{
			base.Awake();

			// Configure Photon
			PhotonNetwork.SendMonoMessageTargets = new HashSet<GameObject>();
			// Photon's named callbacks below, such as OnConnectedToPhoton, reach this class
			// because this GameObject is registered as the message target.
			PhotonNetwork.SendMonoMessageTargets.Add(this.gameObject);
			PhotonNetwork.SendMonoMessageTargetType = typeof(PhotonView);
			PhotonNetwork.NetworkStatisticsEnabled = true;
			// Offline until Initialize turns it off.
			PhotonNetwork.offlineMode = true;
			PhotonNetwork.MaxResendsBeforeDisconnect = 10;

			// Setup components
			_photonView = this.gameObject.AddComponent<PhotonView>();
			_photonView.viewID = 1;
			_transmit = this.gameObject.AddComponent<NetworkTransmitPhoton>();
			// Wraps the local Photon player as it exists at Awake; AddPlayer replaces this wrapper
			// if Photon later reports a different local PhotonPlayer.
			_player = new NetworkPlayerPhoton(PhotonNetwork.player);
		}

		public override bool Initialize()
		{
			PhotonNetwork.EnableLobbyStatistics = true;
			// After connecting, the client does not join a lobby on its own.
			PhotonNetwork.autoJoinLobby = false;
			PhotonNetwork.offlineMode = false;
			PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;

			_isInitialized = true;
			// Runs synchronously with no failure path, so OnInitialized fires before true is
			// returned.
			OnInitialized();
			return true;
		}

		public override bool Connect(string versionId, string playerName, NetworkPlayerId followPlayerId)
		{
			PhotonNetwork.NetworkStatisticsReset();
			PhotonNetwork.playerName = playerName;
			SyncPlayerList();
			_player.ClearAllProperties();
			// A follow id is applied only when it is nonzero.
			if ((ulong)followPlayerId != 0)
				_player.FollowId = followPlayerId;
			_version = versionId;
			// Set before the attempt, so a later Disconnect still tears down Photon even if this
			// connection fails.
			_WasConnected = true;

			Debug.Log("[CONNECT] With version string: " + versionId);

			// True only means the request was started; the outcome arrives later through
			// OnConnectedToPhoton or OnFailedToConnectToPhoton.
			if (PhotonNetwork.ConnectUsingSettings(versionId))
			{
				Trace("Connect: PhotonNetwork.ConnectUsingSettings returned ok");
				return true;
			}
			else
			{
				Log.Error("Connect: Problem connecting to server");
				OnConnectFailed(NetworkErrorCode.Failure);
				// On an immediate failure, both the base failure notification and the user-facing
				// disconnect message are issued.
				DisconnectWithError(StringTable.Strings.MP_MSG_CONNECT_FAIL);
			}
			return false;
		}

		public override void Disconnect()
		{
			_player.ClearAllProperties();
			_player.OnLeaveRoom();
			_room = null;
			_master = null;
			SyncPlayerList();

			// Photon is torn down once per Connect; repeated calls only reset local state.
			if (_WasConnected)
			{
				// Cleared before PhotonNetwork.Disconnect so that OnDisconnectedFromPhoton, which
				// checks this flag, does not report our own disconnect as an error.
				_WasConnected = false;

				if (PhotonNetwork.connected)
				{
					PhotonNetwork.SetPlayerCustomProperties(null);
				}

				PhotonNetwork.Disconnect();
				// Returns to the same offline mode that Awake set.
				PhotonNetwork.offlineMode = true;
			}
		}

		public override void LeaveRoom()
		{
			// Cleared here; OnLeftRoom saves and restores it around its own call.
			IsEnteringLobby = false;
			_room = null;
			_master = null;
			_player.OnLeaveRoom();

			// Photon is asked to leave only while it still has a room; local state is reset either
			// way.
			if (PhotonNetwork.room != null)
			{
				Trace("LeaveRoom: Leaving photon room {0}", PhotonNetwork.room.name);
				PhotonNetwork.LeaveRoom();
			}

			SyncPlayerList();
		}

		public override void DisconnectPlayer(NetworkPlayer player)
		{
			// Only Photon-backed players can be kicked; any other type is only logged.
			var p = player as NetworkPlayerPhoton;
			if (p != null)
			{
				PhotonNetwork.CloseConnection(p.PhotonPlayer);
				// Marks the wrapper as disconnected without waiting for Photon's
				// player-disconnected callback.
				p.OnRemoteDisconnect();
			}
			else
			{
				Log.Error("Invalid player to kick: {0}", player);
			}
		}

		#region Photon Callbacks
		// https://developer.photonengine.com/docs/UnityLegacy/last/unity3d-triggerevents
		#region Server Events

		void OnConnectedToPhoton()
		{
			Trace("OnConnectedToPhoton: This client has connected to a server");

			OnConnected();
		}

		void OnConnectionFail(DisconnectCause cause)
		{
			Trace("OnConnectionFail: The connection was interrupted: disconnect cause: {0}", cause.ToString());
			Trace("OnConnectionFail: Photon Network Statistics: {0}", PhotonNetwork.NetworkStatisticsToString());
			DisconnectWithError(StringTable.Strings.MP_MSG_DISCONNECTED);
		}

		void OnFailedToConnectToPhoton(DisconnectCause cause)
		{
			Trace("OnFailedToConnectToPhoton: Failed to connect to server: {0}", cause.ToString());
			// Timeouts get their own message; every other cause reports a generic connection
			// failure.
			if (cause == DisconnectCause.TimeoutDisconnect)
				DisconnectWithError(StringTable.Strings.MP_MSG_TIMED_OUT);
			else
				DisconnectWithError(StringTable.Strings.MP_MSG_CONNECT_FAIL);
		}

		void OnDisconnectedFromPhoton()
		{
			SyncPlayerList();
			// The player list is resynced in every case, but the error is raised only when the app
			// is not quitting and Disconnect has not already cleared _WasConnected.
			if (!App.IsQuitting && _WasConnected)
			{
				Trace("OnDisconnectedFromPhoton: This client has disconnected from the server");
				DisconnectWithError(StringTable.Strings.MP_MSG_DISCONNECTED);
			}
		}
		#endregion Server Events

		#region Server/Client Sync Events

		protected override void OnCreatedRoom()
		{
			Trace("OnCreatedRoom: {0}", PhotonNetwork.room.name);
			// SyncRoom creates the _room wrapper that the version is written into, so it must run
			// first.
			SyncRoom();
			_room.Version = _version;

			base.OnCreatedRoom();
		}

		protected override void OnLeftRoom()
		{
			Trace("OnLeftRoom");
			// Local state is cleared through LeaveRoom. Photon's room is already gone, so only the
			// local reset and SyncPlayerList run; a PrepareForRoom still waiting keeps its flag.
			bool isEnteringLobby = IsEnteringLobby;
			LeaveRoom();
			IsEnteringLobby = isEnteringLobby;
			base.OnLeftRoom();
		}

		protected override void OnJoinedRoom()
		{
			// While PrepareForRoom is waiting, a join triggers neither a sync nor the base
			// notification.
			if (IsEnteringLobby)
				return;

			Trace("OnJoinedRoom: {0}", PhotonNetwork.room.name);
			SyncRoom();
			SyncPlayerList();

			base.OnJoinedRoom();
		}

		void OnPhotonCreateRoomFailed(object[] codeAndMsg)
		{
			Trace("OnPhotonCreateRoomFailed: Code: {0}, Msg: {1}", codeAndMsg[0], codeAndMsg[1]);
			_room = null;

			// The first element holds Photon's error code as a short; only GameIdAlreadyExists
			// gets a specific code.
			var code = (short)codeAndMsg[0];
			if (code == ErrorCode.GameIdAlreadyExists)
			{
				Trace("OnPhotonCreateRoomFailed: Room name already exists");
				OnCreateRoomFailed(NetworkErrorCode.RoomNameAlreadyExists);
			}
			else
			{
				OnCreateRoomFailed(NetworkErrorCode.Failure);
			}
		}

		void OnPhotonJoinRoomFailed(object[] codeAndMsg)
		{
			Trace("OnPhotonJoinRoomFailed: Code: {0}, Msg: {1}", codeAndMsg[0], codeAndMsg[1]);
			_room = null;

			var code = (short)codeAndMsg[0];
			// Only GameDoesNotExist is mapped to a specific code; every other code becomes a
			// generic failure.
			if (code == ErrorCode.GameDoesNotExist)
			{
				Trace("OnPhotonJoinRoomFailed: Room does not exist");
				OnJoinRoomFailed(NetworkErrorCode.RoomDoesNotExist);
			}
			else
			{
				OnJoinRoomFailed(NetworkErrorCode.Failure);
			}
		}

		void OnPhotonRandomJoinFailed(object[] codeAndMsg)
		{
			Trace("OnPhotonRandomJoinFailed: Code: {0}, Msg: {1}", codeAndMsg[0], codeAndMsg[1]);
			_room = null;
			// Every random-join failure is reported as RoomDoesNotExist, whatever the code.
			OnJoinRandomRoomFailed(NetworkErrorCode.RoomDoesNotExist);
		}

		void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
		{
			Trace("OnPhotonCustomRoomPropertiesChanged");
			// Resyncs before notifying so handlers see the current room and master.
			SyncRoom();
			OnRoomPropertiesChanged();
		}

		// When we left the lobby (at the end of OnJoinedLobby() callback it is called automatically).
		void OnLeftLobby()
		{
			Trace("OnLeftLobby: We left the lobby.");
		}

		void OnReceivedRoomList()
		{
			Trace("OnReceivedRoomList: We received a new room list, total rooms: {0}", PhotonNetwork.GetRoomList().Length);
		}

		void OnReceivedRoomListUpdate()
		{
			Trace("OnReceivedRoomListUpdate: We received a room list update, total rooms now: {0}", PhotonNetwork.GetRoomList().Length);
		}

		// Some object was created using network-instantiate (by any player)
		void OnPhotonInstantiate(PhotonMessageInfo info)
		{
			Trace("OnPhotonInstantiate: New object instantiated by {0}", info.sender);
		}

		// This client sees that a new player connected to the same room
		void OnPhotonPlayerConnected(PhotonPlayer player)
		{
			Trace("OnPhotonPlayerConnected: {0}", player.name);
			var p = FindOrAddPlayer(player);
			OnRemotePlayerConnected(p);
		}

		// This client sees that a player disconnected
		void OnPhotonPlayerDisconnected(PhotonPlayer player)
		{
			Trace("OnPhotonPlayerDisconnected: {0}", player.name);
			// A player that was never tracked still gets a wrapper. It is removed only after the
			// notification, so handlers can still find it in Players.
			var p = FindOrAddPlayer(player);
			p.OnRemoteDisconnect();
			OnRemotePlayerDisconnected(p);
			RemovePlayer(player);
		}

		// Our master client disconnected -> a new one was set by photon
		void OnMasterClientSwitched(PhotonPlayer newMaster)
		{
			// Captured before SyncRoom overwrites _master.
			var oldMaster = _master;
			Trace("OnMasterClientSwitched: {0} to {1}", oldMaster, newMaster.name);
			var r = FindOrAddPlayer(newMaster);
			SyncRoom();
			OnMasterPlayerSwitched(oldMaster, r);
		}

		// A player joined or left the room and changed properties
		void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
		{
			// Photon passes the player followed by the changed properties; shorter arrays or a
			// non-PhotonPlayer first element are ignored.
			if (playerAndUpdatedProps.Length >= 2)
			{
				var p = playerAndUpdatedProps[0] as PhotonPlayer;
				if (p != null)
				{
					var r = FindOrAddPlayer(p);
					Trace("OnPhotonPlayerPropertiesChanged: {0}", p.name);
					OnPlayerPropertiesChanged(r);
				}
			}
		}
		#endregion Server/Client Sync Events

		#region PUN Debug Callbacks

		// Used to override Debug Callback
		public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
		{
			Trace("DebugReturn: PUN Peer Listener: {0}: {1}", level, message);
		}

		// Used to override operationResponse callback
		public void OnOperationResponse(ExitGames.Client.Photon.OperationResponse operationResponse)
		{
			Trace("OnOperationResponse: {0}", operationResponse);
		}

		// Used to override status changed callback
		public void OnStatusChanged(ExitGames.Client.Photon.StatusCode statusCode)
		{
			Trace("OnStatusChanged: {0}", statusCode);
		}

		// Used to override lobby stats
		public void OnLobbyStatisticsUpdate()
		{
			var lobbies = PhotonNetwork.LobbyStatistics;
			foreach (var l in lobbies)
			{
				Trace("OnLobbyStatisticsUpdate: Name {0}, Type {1}, RoomCount {2}, PlayerCount {3}", l.Name, l.Type, l.RoomCount, l.PlayerCount);
			}
		}
		#endregion PUN Debug Callbacks

		#endregion Photon Callbacks

		public override string NetworkStatisticsToString()
		{
			return PhotonNetwork.NetworkStatisticsToString();
		}

		public override IEnumerator PrepareForRoom()
		{
			// Runs as a coroutine that yields one frame at a time, first until no room is reported
			// and then until Photon is connected and ready, before clearing the flag.
			IsEnteringLobby = true;

			if (PhotonNetwork.room != null || PhotonNetwork.inRoom)
			{
				PhotonNetwork.LeaveRoom();
				while (PhotonNetwork.room != null || PhotonNetwork.inRoom)
					yield return null;
			}

			// Wait until we are back in lobby and ready
			while (!PhotonNetwork.connectedAndReady)
				yield return null;

			IsEnteringLobby = false;
		}

		#region Local Room/Player Management
		// Use SyncRoom and SyncPlayerList to maintain our local data structures to be consistent with the PhotonClient backend
		private void SyncRoom()
		{
			if (PhotonNetwork.room != null)
			{
				// The wrapper is reused while Photon's room object stays the same and replaced
				// when it changes.
				if (_room == null || _room.PhotonRoom != PhotonNetwork.room)
					_room = new NetworkRoomPhoton(PhotonNetwork.room);
			}
			else
			{
				_room = null;
			}

			if (PhotonNetwork.masterClient != null)
			{
				// This cast holds because AddPlayer only ever stores NetworkPlayerPhoton
				// instances.
				_master = (NetworkPlayerPhoton)FindOrAddPlayer(PhotonNetwork.masterClient);
			}
			else
			{
				_master = null;
			}
		}

		private void SyncPlayerList()
		{
			// Rebuilding into a new dictionary drops players Photon no longer lists but keeps
			// existing wrappers. For example, an old set {A, B} and a Photon list {B, C} give {B
			// with the same wrapper, C with a new one}.
			var oldPlayers = _playersDictionary;
			_playersDictionary = new Dictionary<PhotonPlayer, NetworkPlayer>();
			// Add any new players, and any old ones that remain
			foreach (var pp in PhotonNetwork.playerList)
			{
				NetworkPlayer r;
				if (oldPlayers.TryGetValue(pp, out r))
					_playersDictionary.Add(pp, r);
				else
					AddPlayer(pp);
			}
		}

		public NetworkPlayer FindOrAddPlayer(PhotonPlayer p)
		{
			NetworkPlayer r = null;
			if (_playersDictionary.TryGetValue(p, out r))
				return r;

			return AddPlayer(p);
		}

		public NetworkPlayer AddPlayer(PhotonPlayer p)
		{
			// The local player is always stored as _player, so Player and the list entry are the
			// same object.
			if (p.isLocal)
			{
				if (_player.PhotonPlayer != p)
					_player = new NetworkPlayerPhoton(p);
				// Dictionary.Add throws on a duplicate key, so callers check for the key first or
				// start from an empty dictionary.
				_playersDictionary.Add(p, _player);
				return _player;
			}
			else
			{
				var r = new NetworkPlayerPhoton(p);
				_playersDictionary.Add(p, r);
				return r;
			}
		}

		public void RemovePlayer(PhotonPlayer p)
		{
			_playersDictionary.Remove(p);
		}
		#endregion Local Room/Player Management

		#region Network Info

		public override int GetPing()
		{
			return PhotonNetwork.GetPing();
		}

		#endregion Network Info

		#region Server Actions

		public override bool JoinRoom(string roomName)
		{
			Trace("JoinRoom: Joining room: {0}", roomName);
			return PhotonNetwork.JoinRoom(roomName);
		}

		public override bool JoinRandomRoom()
		{
			Trace("JoinRandomRoom: Joining random room");
			return PhotonNetwork.JoinRandomRoom();
		}

		public override bool JoinOrCreateRoom(string roomName, int maxPlayers, bool isPublic)
		{
			Trace("JoinOrCreateRoom: {0}, {1}, {2}", roomName, maxPlayers, isPublic);

			var options = new RoomOptions();
			options.isVisible = isPublic;
			// The byte cast keeps only the low 8 bits, so 4 stays 4 but 260 becomes 4.
			options.maxPlayers = (byte)maxPlayers;
			// Unlike CreateRoom, this path does not set isOpen.
			return PhotonNetwork.JoinOrCreateRoom(roomName, options, TypedLobby.Default);
		}

		public override bool CreateRoom(string roomName, int maxPlayers, bool isPublic, bool isOpen)
		{
			Trace("CreateRoom: Creating room: roomName={0}, maxPlayers={1}, isPublic={2}, isOpen={3}", roomName, maxPlayers, isPublic, isOpen);

			var options = new RoomOptions();
			options.isVisible = isPublic;
			options.isOpen = isOpen;
			options.maxPlayers = (byte)maxPlayers;
			return PhotonNetwork.CreateRoom(roomName, options, TypedLobby.Default);
		}

		public override bool InviteFriends()
		{
			// Invites and friend status are not supported on this backend: both calls report false
			// or do nothing.
			return false;
		}
		public override void SetFriendsGameStatus(string status)
		{
		}
		public override bool JoinRoomInvite(string roomId)
		{
			return false;
		}

		public override bool SetMasterPlayer(NetworkPlayer player)
		{
			Trace("SetMasterPlayer: changing to player: {0}", player);
			// Only the current master may hand off the role; any other client logs the attempt and
			// gets false.
			if (!IsMasterClient)
			{
				Log.Error("NetworkMatchmakingPhoton.SetMasterPlayer must be called on existing master");
				return false;
			}

			var p = (NetworkPlayerPhoton)player;
			return PhotonNetwork.SetMasterClient(p.PhotonPlayer);
		}
		#endregion Server Actions

		public override string GetPlatformBuildId()
		{
			return "Photon";
		}
		public override string GetPlayerName()
		{
			// Uses the operating-system account name, not the name passed to Connect.
			return Environment.UserName;
		}

	}
}
