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
	/// reports what happens through its events. NetworkMatchmakingCommon raises them.
	/// </summary>
	public abstract class NetworkMatchmaking : MonoBehaviour
	{
		/// <summary>Set when matchmaking starts; debug matchmaking meets in the debug room.</summary>
		public static bool IsDebug { get; set; }

		public abstract event Action<NetworkErrorCode> InitializeFailed;
		public abstract event Action<NetworkErrorCode> ConnectFailed;
		public abstract event Action<NetworkErrorCode> CreateRoomFailed;
		public abstract event Action<NetworkErrorCode> JoinRoomFailed;
		public abstract event Action<NetworkErrorCode> JoinRandomRoomFailed;
		public abstract event Action<string> DisconnectingWithError;
		public abstract event Action Disconnected;
		public abstract event Action CreatedRoom;
		public abstract event Action JoinedRoom;
		public abstract event Action LeftRoom;
		public abstract event Action RoomPropertiesChanged;
		public abstract event Action<NetworkPlayer> RemotePlayerConnected;
		public abstract event Action<NetworkPlayer> RemotePlayerDisconnected;
		public abstract event Action<NetworkPlayer, NetworkPlayer> MasterPlayerSwitched;
		public abstract event Action<NetworkPlayer> PlayerPropertiesChanged;
		public abstract event Action<string> FriendRequestJoinRoom;
		public abstract event Action InviteFriendsFinished;

		public abstract bool IsInitialized { get; }
		public abstract bool IsConnected { get; }
		public abstract bool IsMasterClient { get; }
		public abstract bool IsInRoom { get; }
		public abstract NetworkRoom Room { get; }
		public abstract NetworkPlayer Player { get; }
		public abstract NetworkPlayer MasterPlayer { get; }
		public abstract IEnumerable<NetworkPlayer> Players { get; }
		public abstract NetworkTransmit Transmit { get; }

		/// <summary>The players in the room other than the local one.</summary>
		public IEnumerable<NetworkPlayer> Peers { get { return Players.Where(p => !p.IsLocal); } }

		public abstract bool Initialize();
		public abstract bool Connect(string versionId, string playerName, NetworkPlayerId followPlayerId);
		public abstract void Disconnect();
		public abstract void LeaveRoom();
		public abstract void DisconnectPlayer(NetworkPlayer player);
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

		/// <summary>Reports the error, disconnects, then reports the disconnect.</summary>
		public abstract void DisconnectWithError(string message, params object[] args);

		public NetworkPlayer FindPlayerById(NetworkPlayerId id)
		{
			return Players.FirstOrDefault(p => p.Id == id);
		}

		public NetworkPlayer FindPlayerByFollowId(NetworkPlayerId followId)
		{
			return Players.FirstOrDefault(p => p.FollowId == followId);
		}

		protected virtual void Awake()
		{
		}
	}
}
