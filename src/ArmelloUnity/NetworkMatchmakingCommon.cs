using System;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// What every matchmaking backend shares: its events and the calls that raise them.
	/// </summary>
	public abstract class NetworkMatchmakingCommon : NetworkMatchmaking
	{
		public override event Action<NetworkErrorCode> InitializeFailed;
		public override event Action<NetworkErrorCode> ConnectFailed;
		public override event Action<NetworkErrorCode> CreateRoomFailed;
		public override event Action<NetworkErrorCode> JoinRoomFailed;
		public override event Action<NetworkErrorCode> JoinRandomRoomFailed;
		public override event Action<string> DisconnectingWithError;
		public override event Action Disconnected;
		public override event Action CreatedRoom;
		public override event Action JoinedRoom;
		public override event Action LeftRoom;
		public override event Action RoomPropertiesChanged;
		public override event Action<NetworkPlayer> RemotePlayerConnected;
		public override event Action<NetworkPlayer> RemotePlayerDisconnected;
		public override event Action<NetworkPlayer, NetworkPlayer> MasterPlayerSwitched;
		public override event Action<NetworkPlayer> PlayerPropertiesChanged;
		public override event Action<string> FriendRequestJoinRoom;
		public override event Action InviteFriendsFinished;

		public override void DisconnectWithError(string message, params object[] args)
		{
			string error = args.Length > 0 ? string.Format(message, args) : message;
			Trace("DisconnectWithError: {0}", error);
			DisconnectingWithError?.Invoke(error);
			Disconnect();
			Disconnected?.Invoke();
		}

		protected void Trace(string format, params object[] args)
		{
			Log.Trace(LogTag.Network, GetType().Name + ": " + format, args);
		}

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
	}
}
