/*
 * Subclasses implement the connection, room and player operations and call the protected On
 * methods when their network reports something. Those methods raise the public events for
 * listeners such as the multiplayer controller. Failures reach listeners as a NetworkErrorCode
 * through the Failed events. The base adds lookups of room players, a view of the peers, and an
 * ordered disconnect-on-error. IsDebug is static, so every backend shares it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RaldeRa.ArmelloEngine;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// A matchmaking backend: connects, creates and joins rooms, keeps the room's players, and
	/// reports what happens through its events.
	/// </summary>
	public abstract class NetworkMatchmaking : MonoBehaviour
	{
		/// <summary>Set when matchmaking starts; debug matchmaking meets in the debug room.</summary>
		public static bool IsDebug { get; set; }

		public event Action<NetworkErrorCode> InitializeFailed;
		public event Action<NetworkErrorCode> ConnectFailed;
		public event Action<NetworkErrorCode> CreateRoomFailed;
		public event Action<NetworkErrorCode> JoinRoomFailed;
		public event Action<NetworkErrorCode> JoinRandomRoomFailed;
		/// <summary>
		/// Raised with the message before the backend disconnects, so listeners can show the error
		/// while still connected.
		/// </summary>
		public event Action<string> DisconnectingWithError;
		public event Action Disconnected;
		public event Action CreatedRoom;
		public event Action JoinedRoom;
		public event Action LeftRoom;
		public event Action RoomPropertiesChanged;
		public event Action<NetworkPlayer> RemotePlayerConnected;
		public event Action<NetworkPlayer> RemotePlayerDisconnected;
		/// <summary>
		/// Arguments are the old master, then the new one.
		/// </summary>
		public event Action<NetworkPlayer, NetworkPlayer> MasterPlayerSwitched;
		public event Action<NetworkPlayer> PlayerPropertiesChanged;
		public event Action<string> FriendRequestJoinRoom;
		public event Action InviteFriendsFinished;

		public abstract bool IsInitialized { get; }
		public abstract bool IsConnected { get; }
		public abstract bool IsMasterClient { get; }
		public abstract bool IsInRoom { get; }
		public abstract NetworkRoom Room { get; }
		public abstract NetworkPlayer Player { get; }
		public abstract NetworkPlayer MasterPlayer { get; }
		public abstract IEnumerable<NetworkPlayer> Players { get; }
		/// <summary>
		/// NetworkMessaging sends every message through this.
		/// </summary>
		public abstract NetworkTransmit Transmit { get; }

		/// <summary>The players in the room other than the local one.</summary>
		public IEnumerable<NetworkPlayer> Peers { get { return Players.Where(p => !p.IsLocal); } }

		public abstract bool Initialize();
		public abstract bool Connect(string versionId, string playerName, NetworkPlayerId followPlayerId);
		public abstract void Disconnect();
		public abstract void LeaveRoom();
		public abstract void DisconnectPlayer(NetworkPlayer player);
		/// <summary>
		/// Returns an enumerator, so callers can run it as a Unity coroutine.
		/// </summary>
		public abstract IEnumerator PrepareForRoom();
		public abstract bool CreateRoom(string roomName, int maxPlayers, bool isPublic, bool isOpen);
		public abstract bool JoinRoom(string roomName);
		public abstract bool JoinOrCreateRoom(string roomName, int maxPlayers, bool isPublic);
		public abstract bool JoinRandomRoom();
		public abstract bool InviteFriends();
		public abstract void SetFriendsGameStatus(string status);
		public abstract bool JoinRoomInvite(string roomId);
		public abstract bool SetMasterPlayer(NetworkPlayer player);
		public abstract int GetPing();
		public abstract string NetworkStatisticsToString();
		public abstract string GetPlatformBuildId();
		public abstract string GetPlayerName();

		/// <summary>
		/// Players is enumerated on each call; the result is the first match, or null when the id
		/// is not in the room.
		/// </summary>
		public NetworkPlayer FindPlayerById(NetworkPlayerId id)
		{
			return Players.FirstOrDefault(p => p.Id == id);
		}

		public NetworkPlayer FindPlayerByFollowId(NetworkPlayerId followId)
		{
			return Players.FirstOrDefault(p => p.FollowId == followId);
		}

		/// <summary>Reports the error, disconnects, then reports the disconnect.</summary>
		public void DisconnectWithError(string message, params object[] args)
		{
			// Formats only when arguments are given. A message such as "bad {x}" with no arguments
			// passes through unchanged instead of throwing a FormatException.
			string error = args.Length > 0 ? string.Format(message, args) : message;
			Trace("DisconnectWithError: {0}", error);
			DisconnectingWithError?.Invoke(error);
			Disconnect();
			// The base raises Disconnected itself once the backend's Disconnect returns.
			Disconnected?.Invoke();
		}

		protected void Trace(string format, params object[] args)
		{
			// Tagged Network, unlike NetworkBehaviour's Matchmaking tag.
			Log.Trace(LogTag.Network, GetType().Name + ": " + format, args);
		}

		/// <summary>
		/// Only traces; no event is raised.
		/// </summary>
		protected void OnInitialized()
		{
			Trace("Initialized");
		}

		protected void OnConnected()
		{
			Trace("Connected");
		}

		protected void OnConnectFailed(NetworkErrorCode error)
		{
			ConnectFailed?.Invoke(error);
		}

		protected void OnCreateRoomFailed(NetworkErrorCode error)
		{
			CreateRoomFailed?.Invoke(error);
		}

		protected void OnJoinRoomFailed(NetworkErrorCode error)
		{
			JoinRoomFailed?.Invoke(error);
		}

		protected void OnJoinRandomRoomFailed(NetworkErrorCode error)
		{
			JoinRandomRoomFailed?.Invoke(error);
		}

		/// <summary>
		/// Backends may override this; an override must call base, or CreatedRoom is never raised.
		/// </summary>
		protected virtual void OnCreatedRoom()
		{
			CreatedRoom?.Invoke();
		}

		protected virtual void OnJoinedRoom()
		{
			JoinedRoom?.Invoke();
		}

		protected virtual void OnLeftRoom()
		{
			LeftRoom?.Invoke();
		}

		protected void OnRoomPropertiesChanged()
		{
			RoomPropertiesChanged?.Invoke();
		}

		protected void OnRemotePlayerConnected(NetworkPlayer player)
		{
			RemotePlayerConnected?.Invoke(player);
		}

		protected void OnRemotePlayerDisconnected(NetworkPlayer player)
		{
			RemotePlayerDisconnected?.Invoke(player);
		}

		protected void OnMasterPlayerSwitched(NetworkPlayer oldMaster, NetworkPlayer newMaster)
		{
			MasterPlayerSwitched?.Invoke(oldMaster, newMaster);
		}

		protected void OnPlayerPropertiesChanged(NetworkPlayer player)
		{
			PlayerPropertiesChanged?.Invoke(player);
		}

		/// <summary>
		/// Empty virtual method that backends can override.
		/// </summary>
		protected virtual void Awake()
		{
		}
	}
}
