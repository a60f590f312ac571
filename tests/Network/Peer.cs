/*
 * Lets a test drive and observe matchmaking, either directly in this instance or from another
 * instance through Instance.Call with the method's name. The first group wraps NetworkMatchmaking:
 * Connect hooks its events once per matchmaking object and writes each one as a string into
 * Events, which Has, Count and Heard search. The second group wraps the MultiplayerController:
 * Start or ListenToController writes its messages into Said, and Do maps an action name to a
 * controller call. Hello is a test message whose arrivals also land in Events.
 */
using System.Collections.Generic;
using System.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa.ArmelloUnity;
using RaldeRa.UnityCommon;

namespace Tests.Network
{
	/// <summary>
	/// The started program's matchmaking as a test drives it, in this instance or, through
	/// Instance.Call, in another one. Events lists what the matchmaking reported.
	/// </summary>
	public static class Peer
	{
		public static readonly List<string> Events = new List<string>();
		/// <summary>
		/// The matchmaking whose events are already hooked; hooking the same object again would
		/// record each event twice and throw off Count.
		/// </summary>
		static NetworkMatchmaking _recorded;

		public static NetworkMatchmaking Matchmaking { get { return NetworkManager.Instance.Matchmaking; } }

		/// <summary>Initialises and connects with the version string (debug or not) and the name.</summary>
		public static void Connect(string name, bool debug)
		{
			NetworkMatchmaking m = Matchmaking;
			// Clearing here means an instance that reconnects only sees events from after the
			// reconnect, which PropertyTests relies on for the master switch.
			Events.Clear();
			if (_recorded != m) Record(m);
			m.Initialize();
			// The version string differs between debug and non-debug clients, and RoomTests shows
			// that a debug client can't find a non-debug client's room by name.
			m.Connect(NetworkManager.Instance.GetNetworkVersionString(debug), name, m.Player.Id);
		}

		static void Record(NetworkMatchmaking m)
		{
			_recorded = m;
			m.DisconnectingWithError += e => Events.Add("DisconnectingWithError " + e);
			m.Disconnected += () => Events.Add("Disconnected");
			m.CreatedRoom += () => Events.Add("CreatedRoom");
			// The room name is read when the event fires, giving entries such as JoinedRoom
			// Code_1234.
			m.JoinedRoom += () => Events.Add("JoinedRoom " + m.Room.Name);
			m.LeftRoom += () => Events.Add("LeftRoom");
			m.CreateRoomFailed += e => Events.Add("CreateRoomFailed " + e);
			m.JoinRoomFailed += e => Events.Add("JoinRoomFailed " + e);
			m.JoinRandomRoomFailed += e => Events.Add("JoinRandomRoomFailed " + e);
			m.RemotePlayerConnected += p => Events.Add("RemotePlayerConnected " + p.Name);
			m.RemotePlayerDisconnected += p => Events.Add("RemotePlayerDisconnected " + p.Name);
			m.MasterPlayerSwitched += (o, n) => Events.Add("MasterPlayerSwitched " + o.Name + " " + n.Name);
			m.PlayerPropertiesChanged += p => Events.Add("PlayerPropertiesChanged " + p.Name);
			m.RoomPropertiesChanged += () => Events.Add("RoomPropertiesChanged");
		}

		public static bool Has(string ev) { return Events.Contains(ev); }
		public static int Count(string ev) { return Events.FindAll(e => e == ev).Count; }
		public static bool IsConnected() { return Matchmaking.IsConnected; }
		/// <summary>
		/// Also waits for a known master player, so a wait on this doesn't end while the room's
		/// master is still unset.
		/// </summary>
		public static bool IsInRoom() { return Matchmaking.IsInRoom && Matchmaking.MasterPlayer != null; }
		public static bool IsMaster() { return Matchmaking.IsMasterClient; }
		public static string RoomName() { return Matchmaking.Room == null ? null : Matchmaking.Room.Name; }
		public static int NumPlayers() { return Matchmaking.Room.NumPlayers; }
		/// <summary>
		/// Sorted by name, so the text doesn't depend on join order.
		/// </summary>
		public static string PlayerNames() { return string.Join(",", Matchmaking.Players.Select(p => p.Name).OrderBy(n => n)); }

		/// <summary>
		/// Every room made here holds at most four players, which DescribeRoom reports as max=4.
		/// </summary>
		public static void Create(string name, bool isPublic, bool isOpen) { Matchmaking.CreateRoom(name, 4, isPublic, isOpen); }
		public static void Join(string name) { Matchmaking.JoinRoom(name); }
		public static void JoinOrCreate(string name) { Matchmaking.JoinOrCreateRoom(name, 4, false); }
		public static void JoinRandom() { Matchmaking.JoinRandomRoom(); }
		public static void Leave() { Matchmaking.LeaveRoom(); }

		public static void Disconnect() { Matchmaking.Disconnect(); }
		/// <summary>
		/// First throws if no player in the room has the name.
		/// </summary>
		public static void Kick(string name) { Matchmaking.DisconnectPlayer(Matchmaking.Players.First(p => p.Name == name)); }
		public static void SetRoom(bool isOpen, bool isPublic) { Matchmaking.Room.IsOpen = isOpen; Matchmaking.Room.IsPublic = isPublic; }

		public static void SetPlayer(bool ready, bool joinedPublic, string friendGroup, long followId)
		{
			NetworkPlayer p = Matchmaking.Player;
			p.IsReady = ready;
			p.IsJoinedPublic = joinedPublic;
			p.FriendGroup = friendGroup;
			// The id arrives as a long because tests pass it through Instance.Call as 7L;
			// DescribePlayer casts it back, so both sides compare it as text.
			p.FollowId = (NetworkPlayerId)followId;
		}

		public static string DescribePlayer(string name)
		{
			NetworkPlayer p = Matchmaking.Players.First(x => x.Name == name);
			return string.Format("ready={0} public={1} group={2} follow={3}", p.IsReady, p.IsJoinedPublic, p.FriendGroup, (long)p.FollowId);
		}

		public static string DescribeRoom()
		{
			NetworkRoom r = Matchmaking.Room;
			// A room without QueuedAIPlayers describes as ai= with nothing after it, from the
			// empty default array.
			return string.Format("open={0} public={1} max={2} version={3} ai={4}", r.IsOpen, r.IsPublic, r.MaxPlayers, r.Version, string.Join(",", r.GetProperty<int[]>("QueuedAIPlayers", new int[0])));
		}

		public static MultiplayerController Controller { get { return NetworkManager.Instance.MultiplayerController; } }

		/// <summary>What the controller reported since matchmaking was last started here.</summary>
		public static readonly List<string> Said = new List<string>();
		/// <summary>
		/// Guards ListenToController so the controller's static message handlers are added once for
		/// the whole run, while Said itself is cleared on every call.
		/// </summary>
		static bool _listening;

		/// <summary>Starts matchmaking as the program does, with Random seeded.</summary>
		public static void Start(bool debug, bool createRoom, int seed)
		{
			// Seeding first makes any values matchmaking draws from UnityEngine.Random repeat from
			// run to run.
			UnityEngine.Random.seed = seed;
			ListenToController();
			NetworkMatchmaking.IsDebug = debug;
			Controller.StartMatchmaking(createRoom);
		}

		public static void ListenToController()
		{
			Said.Clear();
			if (!_listening)
			{
				_listening = true;
				MultiplayerController.Message.DisconnectingWithError.Add(e => Said.Add("Error " + e));
				MultiplayerController.Message.MasterClientSwitched.Add(p => Said.Add("MasterClientSwitched " + p.IsLocal));
				MultiplayerController.Message.PlayerLeft.Add(p => Said.Add("PlayerLeft"));
				MultiplayerController.Message.RoomPublicChanged.Add(p => Said.Add("RoomPublicChanged " + p));
				MultiplayerController.Message.TimeoutChanged.Add(t => Said.Add("TimeoutChanged " + t));
			}
		}

		public static bool Says(string message) { return Said.Contains(message); }
		public static string Prompt() { return FrontendManager.Instance.Prompt.Text; }
		/// <summary>
		/// The class name of the state machine's current state, such as InRoomState or
		/// DisconnectedState.
		/// </summary>
		public static string State() { return Controller.StateMachine.CurrentState.GetType().Name; }
		public static bool InRoom() { return State() == "InRoomState"; }
		public static string RoomCode() { return Controller.GetPrivateRoomCode(); }

		/// <summary>
		/// An unknown action does nothing, and arg is ignored by actions that take no argument.
		/// Ready sets the flag on the matchmaking player instead of going through the controller.
		/// </summary>
		public static void Do(string action, string arg)
		{
			MultiplayerController c = Controller;
			switch (action)
			{
				case "JoinRoom": c.JoinRoom(arg, MultiplayerController.JoinAs.Friend); break;
				case "JoinRoomCode": c.JoinRoomCode(arg, MultiplayerController.JoinAs.Friend); break;
				case "JoinOrCreate": c.JoinOrCreatePrivateRoom(arg); break;
				case "CreatePrivate": c.CreatePrivateRoom(arg); break;
				case "EnterPublic": c.EnterPublic(); break;
				case "LeavePublic": c.LeavePublic(); break;
				case "Jerk": c.SetJerkTimer(); break;
				case "JoinLobby": c.JoinLobby(); break;
				case "Stop": c.StopMatchmaking(); break;
				case "Ready": Matchmaking.Player.IsReady = true; break;
				case "InviteFriends": c.InviteFriends(); break;
				case "JoinRoomInvite": MetaGame.Instance.JoinRoomInvite(arg); break;
			}
		}

		/// <summary>The room, and the queue as the controller keeps it: ready flags and friend groups.</summary>
		public static string DescribeMatch()
		{
			// Shows the controller's and the room's public flags side by side, e.g. Code_1
			// public=True/True master=True queue=ready Code_1,Code_1, where each queue entry is
			// ready and a space before the friend group if that player is ready.
			return string.Format("{0} public={1}/{2} master={3} queue={4}", RoomName(), Controller.IsPublic, Matchmaking.Room.IsPublic, IsMaster(),
				string.Join(",", PreGameQueue.Instance.Players.Select(p => (p.IsReady ? "ready " : "") + p.FriendGroup)));
		}

		public static void Frames(int count) { Scene.Frames(count); }
		public static void SetTimeScale(float scale) { UnityEngine.Time.timeScale = scale; }

		/// <summary>The keep-alive's view of the other player in the room.</summary>
		public static string DescribeKeepAlive()
		{
			NetworkServiceKeepAlive keepAlive = NetworkManager.Instance.GetComponent<NetworkServiceKeepAlive>();
			// First throws when this player is alone in the room.
			NetworkPlayer p = Matchmaking.Players.First(x => !x.IsLocal);
			return string.Format("timedOut={0} alive={1} confirmedMessage={2}", p.IsTimedOut, keepAlive.NumAlive, p.LastConfirmedMessageId);
		}

		/// <summary>A network message of the tests; what arrives is added to Events.</summary>
		public class Hello : NetworkMessage<Hello, string> { }

		/// <summary>
		/// Handlers stay on Hello until they are removed, so each Listen needs a StopListening, as
		/// MessageTests does in its finally block.
		/// </summary>
		public static void Listen() { Hello.Add(Heard); }
		public static void StopListening() { Hello.Remove(Heard); }
		static void Heard(string text) { Events.Add("Hello " + text); }
		/// <summary>
		/// Sorted, so the arrival order between senders doesn't matter; only entries starting with
		/// Hello count.
		/// </summary>
		public static string[] Heard() { return Events.Where(e => e.StartsWith("Hello")).OrderBy(e => e).ToArray(); }

		public static void Say(string how, string text)
		{
			switch (how)
			{
				case "all": Hello.SendToAll(text); break;
				case "others": Hello.SendTo(MessageTarget.Others, text); break;
				case "master": Hello.SendTo(MessageTarget.Master, text); break;
				case "ifMaster": Hello.SendIfMaster(text); break;
			}
		}
	}
}
