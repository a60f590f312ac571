/*
 * Drives matchmaking as a Unity component: it owns a state machine of connect, room, countdown and
 * game states, plus chat and player-list components, and exposes entry points such as creating,
 * joining and leaving rooms. Matchmaker callbacks first update the player list, then are
 * republished as local Message events for the rest of the game. Switching a whole room between
 * public and private, and starting the countdown, both go out from the master client as network
 * messages, and every client, master included, applies them in its own handler. Initialize must
 * run before anything else, because it creates StateMachine, Players and Chat and hooks every
 * handler.
 */
using System;
using System.Collections;

namespace RaldeRa.ArmelloUnity
{
	using RaldeRa.Common;
	using RaldeRa.ArmelloEngine;
	using RaldeRa.UnityCommon;
	using UnityEngine;

	public class MultiplayerController : NetworkBehaviour
	{
		public const int TimeInPublicQueueBeforeKickingPlayer = 30;
		public const int TimeInPrivateCountdown = 5;
		/// <summary>
		/// Compared against the pre-game queue's player count in IsRoomFull, not against the room's
		/// NumPlayers.
		/// </summary>
		public const int RequiredPlayersToStart = 4;
		public const int TimeInPublicQueueBeforeShowingMessage = 20;
		public const int TimePenaltyForQuittingGame = 60;

		/// <summary>
		/// One human is enough in debug builds; every other build needs two.
		/// </summary>
		public static int RequiredMinimumHumanPlayers => UnityEngine.Debug.isDebugBuild ? 1 : 2;

		private const string DebugRoomName = "ARMELLODEBUG";
		public const string RoomCodePrefix = "Code_";
		public const int RoomCodeNumDigits = 4;

		public MatchmakingChat Chat { get; private set; }
		public MatchmakingPlayers Players { get; private set; }
		public StateMachine StateMachine { get; private set; }
		
		/// <summary>
		/// The cast assumes every registered state derives from MatchmakingState; with no current
		/// state yet, this is false.
		/// </summary>
		public bool IsMatchmaking => StateMachine.CurrentState != null && ((MatchmakingState)StateMachine.CurrentState).IsActiveMatchmaking;
		public bool IsTimedOut { get; private set; }
		public bool IsRoomState => StateMachine.CurrentState as AbstractInRoomState != null;
		public bool IsInPlayerSelectionState => StateMachine.IsCurrentState<InPlayerSelectionState>();
		public bool IsInGameState => StateMachine.IsCurrentState<InGameState>();
		public bool IsDebugRoom { get; private set; }
		/// <summary>
		/// The setter raises RoomPublicChanged only on a real change, so assigning the same value
		/// twice sends nothing.
		/// </summary>
		public bool IsPublic
		{
			get => _isPublic;
			private set
			{
				if (_isPublic != value)
				{
					_isPublic = value;
					MultiplayerController.Message.RoomPublicChanged.Send(_isPublic, LogTag.Matchmaking);
				}
			}
		}
		public bool IsInRoom => Matchmaking.Room != null;
		public int NumPlayers => Matchmaking.Room != null ? Matchmaking.Room.NumPlayers : 0;
		/// <summary>
		/// Uses the pre-game queue's player count, not the room's NumPlayers, so a room can be
		/// joined yet not full.
		/// </summary>
		public bool IsRoomFull => IsInRoom && PreGameQueue.Instance.Players.Count >= RequiredPlayersToStart;
		public bool IsCountdownState => StateMachine.IsCurrentState<CountdownState>();
		public float CountdownRemaining => StateMachine.GetState<CountdownState>().CountdownRemaining;

		public bool IsJerkPenalty => JerkPenaltyTimeRemaining > 0;
		/// <summary>
		/// The deadline set by SetJerkTimer, minus the current real time, clamped at zero. Example:
		/// set at 100s, the deadline is 160s; at 130s this gives 30 and IsJerkPenalty is true; at
		/// 170s it gives 0. The field starts at 0, so there is no penalty at launch.
		/// </summary>
		public float JerkPenaltyTimeRemaining => Mathf.Max(0, _jerkPenaltyTime - Time.realtimeSinceStartup);

		/// <summary>
		/// Undoes Initialize's subscriptions, so a destroyed controller's handlers no longer run.
		/// </summary>
		protected override void OnDestroy()
		{
			// The matchmaker events are detached only while a NetworkManager instance still
			// exists; the message-channel removals below run either way.
			if (MonoBehaviourSingleton<NetworkManager>.HasInstance)
			{
				Matchmaking.DisconnectingWithError -= OnDisconnectingWithError;
				Matchmaking.Disconnected -= OnDisconnected;
				Matchmaking.RemotePlayerConnected -= OnRemotePlayerConnected;
				Matchmaking.RemotePlayerDisconnected -= OnRemotePlayerDisconnected;
				Matchmaking.MasterPlayerSwitched -= OnMasterPlayerSwitched;
				Matchmaking.CreatedRoom -= OnCreatedRoom;
				Matchmaking.JoinedRoom -= OnJoinedRoom;
				Matchmaking.LeftRoom -= OnLeftRoom;
				Matchmaking.RoomPropertiesChanged -= OnRoomPropertiesChanged;
				Matchmaking.PlayerPropertiesChanged -= OnPlayerPropertiesChanged;

				if (MatchmakingFollow != null)
				{
					MatchmakingFollow.DisconnectingWithError -= OnDisconnectingWithError;
					MatchmakingFollow.Disconnected -= OnDisconnected;
					MatchmakingFollow.RemotePlayerDisconnected -= OnRemotePlayerDisconnectedFollow;
				}

				if (MatchmakingInvite != null)
				{
					MatchmakingInvite.FriendRequestJoinRoom -= OnFriendRequestJoinRoom;
				}
			}

			NetworkMessages.MatchmakingCountdown.Remove(OnMatchmakingCountdown);
			NetworkMessages.ChangePublic.Remove(OnChangePublic);
			NetworkMessages.Ping.Remove(OnPing);
			NetworkMessages.PingResponse.Remove(OnPingResponse);
			NetworkPlayer.Message.TimedOutChanged.Remove(OnTimedOutChanged);
			base.OnDestroy();
		}

		public void Initialize()
		{
			// Every handler hooked here has a matching removal in OnDestroy; add any new
			// subscription to both places.
			Matchmaking.DisconnectingWithError += OnDisconnectingWithError;
			Matchmaking.Disconnected += OnDisconnected;
			Matchmaking.RemotePlayerConnected += OnRemotePlayerConnected;
			Matchmaking.RemotePlayerDisconnected += OnRemotePlayerDisconnected;
			Matchmaking.MasterPlayerSwitched += OnMasterPlayerSwitched;
			Matchmaking.CreatedRoom += OnCreatedRoom;
			Matchmaking.JoinedRoom += OnJoinedRoom;
			Matchmaking.LeftRoom += OnLeftRoom;
			Matchmaking.RoomPropertiesChanged += OnRoomPropertiesChanged;
			Matchmaking.PlayerPropertiesChanged += OnPlayerPropertiesChanged;
			
			// The secondary matchmaker and the invite service are optional, so their events are
			// hooked only when they exist.
			if (MatchmakingFollow != null)
			{
				MatchmakingFollow.DisconnectingWithError += OnDisconnectingWithError;
				MatchmakingFollow.Disconnected += OnDisconnected;
				MatchmakingFollow.RemotePlayerDisconnected += OnRemotePlayerDisconnectedFollow;
			}

			if (MatchmakingInvite != null)
			{
				MatchmakingInvite.FriendRequestJoinRoom += OnFriendRequestJoinRoom;
			}
			
			NetworkMessages.MatchmakingCountdown.Add(OnMatchmakingCountdown);
			NetworkMessages.ChangePublic.Add(OnChangePublic);

			//	Ping related.
			NetworkMessages.Ping.Add(OnPing);
			NetworkMessages.PingResponse.Add(OnPingResponse);
			NetworkPlayer.Message.TimedOutChanged.Add(OnTimedOutChanged);
			
			// The chat and player components must exist before any state is entered, since the
			// handlers above and LeaveRoom use them.
			Chat = gameObject.AddComponent<MatchmakingChat>();
			Players = gameObject.AddComponent<MatchmakingPlayers>();

			StateMachine = gameObject.AddComponent<StateMachine>();
			StateMachine.StateChangeAction = HandleStateChange;
			StateMachine.AddState(gameObject.AddComponent<InitializeState>());
			StateMachine.AddState(gameObject.AddComponent<ConnectState>());
			StateMachine.AddState(gameObject.AddComponent<JoinLobbyState>());
			StateMachine.AddState(gameObject.AddComponent<CreateRoomState>());
			StateMachine.AddState(gameObject.AddComponent<CreatePrivateRoomState>());
			StateMachine.AddState(gameObject.AddComponent<JoinOrCreateRoomState>());
			StateMachine.AddState(gameObject.AddComponent<JoinRoomState>());
			StateMachine.AddState(gameObject.AddComponent<JoinRoomInviteState>());
			StateMachine.AddState(gameObject.AddComponent<JoinRandomRoomState>());
			StateMachine.AddState(gameObject.AddComponent<InRoomState>());
			StateMachine.AddState(gameObject.AddComponent<InviteFriendsState>());
			StateMachine.AddState(gameObject.AddComponent<CountdownState>());
			StateMachine.AddState(gameObject.AddComponent<InPlayerSelectionState>());
			StateMachine.AddState(gameObject.AddComponent<InGameState>());
			StateMachine.AddState(gameObject.AddComponent<DisconnectedState>());
			// DisconnectedState is entered first so it becomes StartState; any other start state
			// means a state was entered before this method ran. That case is logged, and
			// initialization goes on anyway.
			StateMachine.ChangeState<DisconnectedState>();

			if (StateMachine.StartState != StateMachine.GetState<DisconnectedState>())
			{
				Log.Error("Initialize: Matchmaking was entered into before Initialization.  Make sure its bootstrapped");
			}

			StateMachine.ChangeState<InitializeState>();
		}

		public Coroutine StartMatchmaking(bool createRoom = true)
		{
			// StopMatchmaking runs before StartCoroutine, so its StopAllCoroutines cannot cancel
			// the new coroutine.
			StopMatchmaking();
			return StartCoroutine(StartMatchmakingCoroutine(createRoom));
		}

		private IEnumerator StartMatchmakingCoroutine(bool createRoom = true)
		{
			// With createRoom false, the coroutine only makes sure the client is initialized and
			// connected.
			yield return StartCoroutine(WaitForInitializationCoroutine());

			if (createRoom)
			{
				if (NetworkMatchmaking.IsDebug)
				{
					CreatePrivateDebugRoom();
				}
				else
				{
					CreatePrivateRoom();
				}
			}
		}

		public void StopMatchmaking()
		{
			// Leaves both matchmakers' rooms and halts this component's coroutines before
			// resetting to DisconnectedState.
			LeaveRoom();
			IsPublic = false;
			StateMachine.ChangeState<DisconnectedState>();
		}

		private void OnDisconnectingWithError(string error)
		{
			Message.DisconnectingWithError.Send(error, LogTag.Matchmaking);
		}

		private void OnDisconnected()
		{
			// Any drop of either matchmaker's connection tears down all matchmaking state through
			// the same path as a deliberate stop.
			StopMatchmaking();
		}
		
		private void OnRemotePlayerConnected(NetworkPlayer player)
		{
			// The player list is updated before the countdown check and before listeners hear of
			// the new player.
			Players.OnRemotePlayerConnected(player);

			if (IsMatchmaking)
			{
				CheckForCountdown();
			}
            
			Message.PlayerJoined.Send(player, LogTag.Matchmaking);
		}

		private void OnRemotePlayerDisconnected(NetworkPlayer player)
		{
			Players.OnRemotePlayerDisconnected(player);

			//	If this the client matchmaker, destroy the secondary connection.
			if (MatchmakingFollow != null && MatchmakingFollow.IsInRoom)
			{
				Trace("OnRemotePlayerDisconnected: player was disconnected from primary matchmaker.  Kicking from secondary: {0}", player);
				NetworkPlayer followPlayer = MatchmakingFollow.FindPlayerByFollowId(player.Id);
				if (followPlayer != null)
				{
					MatchmakingFollow.DisconnectPlayer(followPlayer);
				}
			}

			Message.PlayerLeft.Send(player, LogTag.Matchmaking);
		}

		private void OnMasterPlayerSwitched(NetworkPlayer oldMaster, NetworkPlayer newMaster)
		{
	        Players.OnMasterPlayerSwitched(newMaster);
			
			Message.MasterClientSwitched.Send(newMaster, LogTag.Matchmaking);
		}

		private void OnPlayerPropertiesChanged(NetworkPlayer networkPlayer)
		{
			Players.OnPlayerPropertiesChanged(networkPlayer);

			if (IsMatchmaking)
			{
				CheckForCountdown();
			}

			Message.PlayerChanged.Send(networkPlayer, LogTag.Matchmaking);
		}

		private void OnRoomPropertiesChanged()
		{
			Players.OnRoomPropertiesChanged();

			Message.RoomChanged.Send(LogTag.Matchmaking);
		}

		private void OnRemotePlayerDisconnectedFollow(NetworkPlayer followPlayer)
		{
			//	If this is the secondary matchmaker that somebody got disconnected from, we should just drop them from the primary as well.
			Trace("OnRemotePlayerDisconnectedFollow: player was disconnected from secondary matchmaker.  Kicking from primary: {0}", followPlayer);
			// The reverse of OnRemotePlayerDisconnected: a secondary player's FollowId is looked
			// up as a primary Id. A player already gone from the primary returns null, so nothing
			// more is disconnected.
			if (Matchmaking.IsInRoom)
			{
				NetworkPlayer primaryPlayer = Matchmaking.FindPlayerById(followPlayer.FollowId);
				if (primaryPlayer != null)
				{
					Matchmaking.DisconnectPlayer(primaryPlayer);
				}
			}
		}
		
		public void InviteFriends()
		{
			// Friends can be invited only into a private room; in a public room the call does
			// nothing.
			if (!IsPublic)
			{
				StateMachine.ChangeState<InviteFriendsState>();
			}
		}
	    
		private void LeaveRoom()
		{
			// Resets the flag directly, without raising TimeoutChanged.
			IsTimedOut = false;
			
			Players.LeaveRoom();
			Chat.Clear();
			
			// Also cancels any pending start or invite-join coroutine, which is why callers call
			// LeaveRoom before starting a new one.
			StopAllCoroutines();

			Matchmaking.LeaveRoom();
			
			if (MatchmakingFollow != null)
			{
				MatchmakingFollow.LeaveRoom();
			}
		}

		public void CreatePrivateRoom()
		{
			Trace("CreatePrivateRoom: Creating room");

			LeaveRoom();
			
			IsPublic = false;

			// Unlike the overloads below, this goes through ChangeState rather than calling the
			// state's Enter with an argument.
			StateMachine.ChangeState<CreatePrivateRoomState>();
		}

		public void CreatePublicRoom()
		{
			Trace("CreatePublicRoom: Creating room");

			LeaveRoom();

			IsPublic = true;

			// Passes no room name to CreateRoomState.
			StateMachine.GetState<CreateRoomState>().Enter(null);
		}

		public void CreatePrivateRoom(string roomName)
		{
			Trace("CreatePrivateRoom: Creating room {0}", roomName);

			LeaveRoom();

			IsPublic = false;

			StateMachine.GetState<CreateRoomState>().Enter(roomName);
		}

		public void JoinOrCreatePrivateRoom(string roomName)
		{
			Trace("JoinOrCreatePrivateRoom: Connecting to room {0}", roomName);

			LeaveRoom();

			IsPublic = false;

			StateMachine.GetState<JoinOrCreateRoomState>().Enter(roomName);
		}

		public void CreatePrivateDebugRoom()
		{
			Trace("CreatePrivateDebugRoom: Connecting to room {0}", DebugRoomName);

			LeaveRoom();

			IsPublic = false;

			StateMachine.GetState<JoinOrCreateRoomState>().Enter(DebugRoomName);
		}

		public void JoinRoom(string roomName, JoinAs joinAs = JoinAs.Unknown)
		{
			Trace("JoinRoom: Connecting to room {0}", roomName);

			LeaveRoom();

			// IsPublic is not touched here; OnJoinedRoom later copies it from the joined room.
			StateMachine.GetState<JoinRoomState>().Enter(roomName, joinAs);
		}

		public void JoinRoomCode(string roomCode, JoinAs joinAs = JoinAs.Unknown)
		{
			// For example, code "1234" gives room name "Code_1234".
			string roomName = RoomCodePrefix + roomCode;
			
			Trace("JoinRoom: Connecting to room {0}", roomName);
			
			// Nothing happens when already in this code's room.
			if (Matchmaking.Room == null || Matchmaking.Room.Name != roomName)
			{
				LeaveRoom();
				
				StateMachine.GetState<JoinRoomState>().Enter(roomName, joinAs);
			}
		}

		public void JoinRoomInvite(string inviteId, JoinAs joinAs = JoinAs.Unknown)
		{
			Trace("JoinRoomInvite: Joining invite {0}", inviteId);

			LeaveRoom();

			// Started after LeaveRoom, so LeaveRoom's StopAllCoroutines cannot cancel it. Unlike
			// the other joins, it waits for initialization and connection before entering the
			// invite state.
			StartCoroutine(JoinRoomInviteCoroutine(inviteId, joinAs));
		}

		private IEnumerator JoinRoomInviteCoroutine(string inviteId, JoinAs joinAs)
		{
			yield return StartCoroutine(WaitForInitializationCoroutine());
			StateMachine.GetState<JoinRoomInviteState>().Enter(inviteId, joinAs);
		}

		private IEnumerator WaitForInitializationCoroutine()
		{
			// Initialization is waited on only when not yet done; if another state is current,
			// InitializeState is entered first. Completion is then polled once per frame.
			if (!StateMachine.GetState<InitializeState>().IsDone)
			{
				if (!StateMachine.IsCurrentState<InitializeState>())
				{
					StateMachine.ChangeState<InitializeState>();
				}

				while (!StateMachine.GetState<InitializeState>().IsDone)
				{
					yield return null;
				}
			}

			// Any current state other than ConnectState is replaced by ConnectState, even when
			// initialization had already finished.
			if (!StateMachine.IsCurrentState<ConnectState>())
			{
				StateMachine.ChangeState<ConnectState>();
			}

			while (!StateMachine.GetState<ConnectState>().IsDone)
			{
				yield return null;
			}
		}

		public void JoinRandomRoom()
		{
			Trace("JoinRandomRoom: Connecting to room");

			LeaveRoom();

			IsPublic = true;

			StateMachine.GetState<JoinRandomRoomState>().Enter();
		}
		
		public void JoinLobby()
		{
			Trace("JoinLobby: joining the lobby");

			// Stays in the current room state unless actually in a room, unlike the other entry
			// points, which always call LeaveRoom.
			if (Matchmaking.IsInRoom)
			{
				LeaveRoom();
			}

			StateMachine.GetState<JoinLobbyState>().Enter();
		}

		public void EnterPublic()
		{
			// A player still inside the quit penalty is disconnected with an error message instead
			// of being queued.
			if (IsJerkPenalty)
			{
				DisconnectWithError(StringTable.Strings.MP_MSG_JERK);
				return;
			}
			
			// A master sharing a room with at least one other player makes the whole room public
			// and removes AI players. A lone player, or one who is not master, leaves for a random
			// public room.
			if (IsMasterClient && Matchmaking.Room != null && Matchmaking.Room.NumPlayers > 1)
			{
				Players.DismissAI();

				//	Send the change public to everybody, then wait for it to propagate
				SendChangePublic(isServerPublic: true);
			}
			else
			{
				JoinRandomRoom();
			}
		}

		public void LeavePublic()
		{
			// A master playing with friends turns the whole room private; everyone else leaves for
			// a new private room of their own.
			if (IsMasterClient && Matchmaking.Room != null && Players.IsMatchWithFriends())
			{
				//	Send the change public to everybody, then wait for it to propagate
				SendChangePublic(isServerPublic: false);
			}
			else
			{
				CreatePrivateRoom();
			}
		}

		private void SendChangePublic(bool isServerPublic)
		{
			// SendIfMaster means only the master's request reaches the room; every client, master
			// included, then acts in OnChangePublic.
			NetworkMessages.ChangePublic.SendIfMaster(isServerPublic);
		}

		private void OnChangePublic(bool isServerPublic)
		{
			if (IsMasterClient)
			{
				//	If i'm the master client, update the room, so that others realize.
				Matchmaking.Room.IsPublic = isServerPublic;
			}

			if (IsPublic != isServerPublic)
			{
				if (IsPublic)
				{
					Trace("OnChangePublic: Public room became private {0}", Matchmaking.Room.Name);

					// A player who queued for a public game is not kept in a room that went
					// private: they leave and rejoin a random public room. JoinRandomRoom already
					// sets IsPublic, so the method returns early.
					if (Matchmaking.Player.IsJoinedPublic)
					{
						Trace("OnChangePublic: Public room became private, while still wanting public game {0}", Matchmaking.Room.Name);
						JoinRandomRoom();
						return;
					}
				}
				else
				{
					Trace("OnChangePublic: Private room became public {0}", Matchmaking.Room.Name);
				}

				IsPublic = isServerPublic;
			}
		}

		public void SetJerkTimer()
		{
			// Sets a deadline 60 real-time seconds ahead, which JerkPenaltyTimeRemaining counts
			// down.
			_jerkPenaltyTime = Time.realtimeSinceStartup + TimePenaltyForQuittingGame;
		}

		private void OnCreatedRoom()
		{
			Players.OnCreatedRoom();

			Message.CreatedRoom.Send(LogTag.Matchmaking);
		}

		private void OnJoinedRoom()
		{
			// Taking the flag from the room covers joins that did not set IsPublic, such as
			// JoinRoom and JoinRoomCode.
			IsPublic = Matchmaking.Room.IsPublic;
	        Players.OnJoinedRoom();
			
			Message.JoinedRoom.Send(LogTag.Matchmaking);
		}

		private void OnLeftRoom()
		{
			Players.OnLeftRoom();
			
			Message.LeftRoom.Send(LogTag.Matchmaking);
		}
		
		private void OnFriendRequestJoinRoom(string roomId)
		{
			Message.FriendRequestJoinRoom.Send(roomId, LogTag.Matchmaking);
		}

		protected void HandleStateChange(RaldeRa.UnityCommon.BaseState state)
		{
			// The new state is not included; listeners read it from the controller's properties.
			Message.MatchmakingStateChange.Send(LogTag.Matchmaking);
		}

		/// <summary>
		/// Bypass Matchmaking.
		/// </summary>
		public void BeginMatch()
		{
			// Only logs; no state or room changes here.
			Trace("BeginMatch: Matchmaking queue was converted into a game.");
		}

		public void UndoMatch()
		{
			Trace("UndoMatch: Leaving match and returning to existing room in matchmaking.");

			// Returns to the room state, reopens the room, restores its public flag from the local
			// flag, and clears this player's ready flag before destroying the game.
			StateMachine.ChangeState<InRoomState>();
			Matchmaking.Room.IsOpen = true;
			Matchmaking.Room.IsPublic = IsPublic;
			Matchmaking.Player.IsReady = false;
			MonoBehaviourSingleton<MetaGame>.Instance.DestroyGame();
		}

		private void CheckForCountdown()
		{
			// Only the master starts a countdown, and only while matchmaking, not already counting
			// down, and with a full room. Example: a public room reaching 4 queued players starts
			// 30s at once; a full private room starts 5s only once all players are ready.
			if (!IsMatchmaking)
			{
				//	Don't care if i'm not matchmaking anymore.
				return;
			}

			if (!IsMasterClient)
			{
				//	Leave it to the client.
				return;
			}

			if (IsCountdownState)
			{
				return;
			}

			if (IsRoomFull)
			{
				if (IsPublic)
				{
					SendMatchmakingCountdown(TimeInPublicQueueBeforeKickingPlayer);
				}
				else
				{
					bool isReady = Players.IsAllPlayersReady();
					if (isReady)
					{
						SendMatchmakingCountdown(TimeInPrivateCountdown);
					}
				}
			}
		}

		public void SendMatchmakingCountdown(int time)
		{
			// Checked here as well, since this method is public and can be called without going
			// through CheckForCountdown.
			if (!IsCountdownState)
			{
				NetworkMessages.MatchmakingCountdown.SendIfMaster(time);
			}
		}

		private void OnMatchmakingCountdown(int time)
		{
			Trace("HandleMatchmakingCountdown: Received in room {0}", Matchmaking.Room.Name);

			//	If I haven't already started counting down, do so.
			StateMachine.GetState<CountdownState>().Enter(time);
		}

		public void DisconnectWithError(string message, params object[] args)
		{
			// The primary matchmaker disconnects with the error message; the secondary is
			// disconnected plainly.
			Matchmaking.DisconnectWithError(message, args);
			if (MatchmakingFollow != null)
			{
				MatchmakingFollow.Disconnect();
			}
			
			StateMachine.ChangeState<DisconnectedState>();
		}

		public string GetPrivateRoomCode()
		{
			// Only private rooms named with the prefix have a code; "Code_1234" gives "1234".
			// Public rooms and other names give null.
			if (!IsPublic && Matchmaking.Room.Name.StartsWith(RoomCodePrefix))
			{
				return Matchmaking.Room.Name.Replace(RoomCodePrefix, string.Empty);
			}
			else
			{
				return null;
			}
		}

		public void SetFriendsStatus(string msg)
		{
			// Status updates are dropped when no invite service exists.
			if (MatchmakingInvite != null)
			{
				MatchmakingInvite.SetFriendsGameStatus(msg);
			}
		}

		public string GetPlayerName()
		{
			// The invite service's name is preferred when it exists; otherwise the matchmaker's
			// name is used.
			if (MatchmakingInvite != null)
			{
				return MatchmakingInvite.GetPlayerName();
			}
			else
			{
				return Matchmaking.GetPlayerName();
			}
		}

		/// <summary>
		/// Local event types, raised through Send, for the UI and other game systems.
		/// </summary>
		public class Message
		{
			public class CreatedRoom : IMessage<CreatedRoom> { }
			public class JoinedRoom : IMessage<JoinedRoom> { }
			public class LeftRoom : IMessage<LeftRoom> { }
			public class PlayerJoined : IMessage<PlayerJoined, NetworkPlayer> { }
			public class PlayerLeft : IMessage<PlayerLeft, NetworkPlayer> { }
			public class MasterClientSwitched : IMessage<MasterClientSwitched, NetworkPlayer> { }
			public class PlayerChanged : IMessage<PlayerChanged, NetworkPlayer> { }
			public class RoomChanged : IMessage<RoomChanged> { }
			public class RoomPublicChanged : IMessage<RoomPublicChanged, bool> { }
			public class TimeoutChanged : IMessage<TimeoutChanged, bool> { }

			public class MatchmakingMatchBegun : IMessage<MatchmakingMatchBegun> { }
			public class MatchmakingStateChange : IMessage<MatchmakingStateChange> { }
			public class CountdownStart : IMessage<CountdownStart> { }
			public class CountdownTick : IMessage<CountdownTick> { }
			public class CountdownStop : IMessage<CountdownStop> { }
			public class CountdownKicked : IMessage<CountdownKicked> { }
			public class DisconnectingWithError : IMessage<DisconnectingWithError, string> { }
			public class FriendRequestJoinRoom : IMessage<FriendRequestJoinRoom, string> { }
		}

		/// <summary>
		/// Message types sent over the network to other players in the room, each added and removed
		/// as a handler pair in Initialize and OnDestroy.
		/// </summary>
		protected class NetworkMessages
		{
			public class MatchmakingCountdown : NetworkMessage<MatchmakingCountdown, int> { }
			public class ChangePublic : NetworkMessage<ChangePublic, bool> { }

			public class Ping : NetworkMessage<Ping, NetworkPlayerId, float> { }
			public class PingResponse : NetworkMessage<PingResponse, NetworkPlayerId, float> { }
		}

		private bool _isPublic;
		/// <summary>
		/// Real-time deadline in seconds since startup; zero until SetJerkTimer runs.
		/// </summary>
		private float _jerkPenaltyTime;
		/// <summary>
		/// Passed through to JoinRoomState and JoinRoomInviteState.
		/// </summary>
		public enum JoinAs
		{
			Friend,
			Unknown
		}
		
		//===== Ping
		public void BroadcastPing()
		{
			float realtimeNow = Time.realtimeSinceStartup;
			
			// Sends this player's own id and clock reading; only this client's clock is compared
			// later, so the other clients' clocks need not agree.
			NetworkMessages.Ping.SendTo(MessageTarget.Others, Matchmaking.Player.Id, realtimeNow);
		}
		
		/// <summary>
		/// Echoes the originator's own timestamp back to the originator alone. Pings from ids not
		/// found in the matchmaker are ignored.
		/// </summary>
		private void OnPing(NetworkPlayerId originatorId, float originatorTime)
		{
			NetworkPlayer originatorPlayer = Matchmaking.FindPlayerById(originatorId);
			if (originatorPlayer == null)
			{
				return;
			}
			
			Log.Trace(LogTag.Matchmaking, "HandlePing {0} remote time {1}", originatorPlayer, originatorTime);
			NetworkMessages.PingResponse.SendTo(originatorId, Matchmaking.Player.Id, originatorTime);
		}
		
		private void OnPingResponse(NetworkPlayerId responderId, float originatorTime)
		{
			NetworkPlayer responderPlayer = Matchmaking.FindPlayerById(responderId);
			if (responderPlayer == null)
			{
				return;
			}

			float realtimeNow = Time.realtimeSinceStartup;
			// The round trip on the originator's clock. Example: sent at 12.30s and answered at
			// 12.38s gives 0.08s, logged as 80ms.
			float pingTime = realtimeNow - originatorTime;
			Log.Trace(LogTag.Matchmaking, "HandlePingResponse {0} ping {1}ms", responderPlayer, pingTime * 1000.0f);
		}
		
		private void OnTimedOutChanged(NetworkPlayer changedPlayer)
		{
			// Recomputes the flag over all players rather than using changedPlayer, so it stays
			// true while any player is still timed out.
			bool isTimedOut = false;
			foreach (NetworkPlayer player in Matchmaking.Players)
			{
				if (player.IsTimedOut)
				{
					isTimedOut = true;
					break;
				}
			}

			if (IsTimedOut != isTimedOut)
			{
				IsTimedOut = isTimedOut;
				// Raised only when the combined flag flips, and, unlike the other sends, without a
				// log tag.
				Message.TimeoutChanged.Send(IsTimedOut);
			}
		}
	}
}
