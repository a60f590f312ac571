// Stand-in for the Photon client library: the static PhotonNetwork API over a connection to the
// stand-in game server. The server's address is the setting PHOTON_SERVER ("host:port", default
// 127.0.0.1:5055). Operations return at once; their outcome and everything the server reports
// reach the game on a later frame as callbacks by name (OnJoinedRoom, ...) to every
// MonoBehaviour of the SendMonoMessageTargets, after the client's view has been brought up to date.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Operations change _state at once and send one JSON object. Replies take effect only when
/// Dispatch drains the connection's queue on a frame, so the room, its players and _masterId are
/// set from the joined message and later events before each callback runs. _state decides which
/// operations are allowed. Leaving, losing or closing the connection clears the room and sets the
/// local player's ID back to -1.
/// </summary>
public static class PhotonNetwork
{
	public const string ServerSetting = "PHOTON_SERVER";
	const string DefaultServer = "127.0.0.1:5055";

	enum State { Disconnected, Connecting, Ready, Joining, Joined, Leaving }

	static State _state;
	static PhotonConnection _connection;
	static PhotonHandler _handler;
	static Room _room;
	static int _masterId;
	static readonly SortedDictionary<int, PhotonPlayer> _players = new SortedDictionary<int, PhotonPlayer>();

	public static HashSet<GameObject> SendMonoMessageTargets { get; set; }
	public static Type SendMonoMessageTargetType { get; set; } = typeof(MonoBehaviour);
	/// <summary>
	/// This flag is only stored; operations and events are counted whether or not it is set.
	/// </summary>
	public static bool NetworkStatisticsEnabled { get; set; }
	/// <summary>
	/// Setting this only stores the flag. In PUN, true makes the client run without a server, and
	/// creating a room there makes a local one.
	/// </summary>
	public static bool offlineMode { get; set; }
	public static int MaxResendsBeforeDisconnect { get; set; }
	public static bool EnableLobbyStatistics { get; set; }
	public static bool autoJoinLobby { get; set; } = true;
	public static PhotonLogLevel logLevel { get; set; }

	/// <summary>Lobby statistics come only from a joined lobby, which this client never joins.</summary>
	public static List<TypedLobbyInfo> LobbyStatistics { get; } = new List<TypedLobbyInfo>();

	public static PhotonPlayer player { get; } = new PhotonPlayer(true, -1, "");
	public static string playerName { get { return player.name; } set { player.name = value; } }

	public static bool connected { get { return _state >= State.Ready; } }
	public static bool connectedAndReady { get { return _state == State.Ready || _state == State.Joined; } }
	public static bool inRoom { get { return _state == State.Joined; } }
	public static Room room { get { return _room; } }
	public static bool isMasterClient { get { return inRoom && masterClient == player; } }

	public static PhotonPlayer masterClient
	{
		get
		{
			PhotonPlayer master;
			return _room != null && _players.TryGetValue(_masterId, out master) ? master : null;
		}
	}

	/// <summary>Every player in the room, the local one included; outside a room just the local one.</summary>
	public static PhotonPlayer[] playerList { get { return _room == null ? new[] { player } : _players.Values.ToArray(); } }

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (_state != State.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'.");
			return false;
		}
		offlineMode = false;
		if (_handler == null)
		{
			var handlerObject = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(handlerObject);
			_handler = handlerObject.AddComponent<PhotonHandler>();
		}
		// PUN reads the server address from its PhotonServerSettings asset; here it comes from the
		// environment setting, split at the colon into host and port.
		string[] address = (Environment.GetEnvironmentVariable(ServerSetting) ?? DefaultServer).Split(':');
		_state = State.Connecting;
		_connection = new PhotonConnection(address[0], int.Parse(address[1]), new JObject { ["op"] = "connect", ["version"] = gameVersion, ["name"] = player.name });
		return true;
	}

	/// <summary>Disconnects at once; OnDisconnectedFromPhoton follows on a later frame.</summary>
	public static void Disconnect()
	{
		if (_connection == null || _state == State.Disconnected) return;
		_connection.Close(new JObject { ["ev"] = "disconnected" });
		_state = State.Disconnected;
		ClearRoom();
	}

	public static void NetworkStatisticsReset()
	{
		if (_connection != null) _connection.OpsSent = _connection.EventsReceived = 0;
	}

	public static string NetworkStatisticsToString()
	{
		return _connection == null ? "not connected" : string.Format("operations sent: {0}, events received: {1}", _connection.OpsSent, _connection.EventsReceived);
	}

	/// <summary>
	/// The value is measured once, from sending the connect operation to the connected reply, where
	/// PUN reports a round-trip time kept up to date while connected.
	/// </summary>
	public static int GetPing() { return _connection == null ? 0 : _connection.RoundTripMs; }

	/// <summary>The room list comes only from a joined lobby, which this client never joins.</summary>
	public static Room[] GetRoomList() { return new Room[0]; }

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return RoomOperation("create", roomName, roomOptions);
	}

	public static bool JoinRoom(string roomName)
	{
		return RoomOperation("join", roomName, null);
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return RoomOperation("joinOrCreate", roomName, roomOptions);
	}

	public static bool JoinRandomRoom()
	{
		return RoomOperation("joinRandom", null, null);
	}

	public static bool LeaveRoom()
	{
		if (_state != State.Joined) return false;
		_state = State.Leaving;
		Send("leave", new JObject());
		return true;
	}

	/// <summary>The master client can remove another player from the room.</summary>
	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (!isMasterClient || kickPlayer == null || kickPlayer.isLocal) return false;
		Send("kick", new JObject { ["actor"] = kickPlayer.ID });
		return true;
	}

	/// <summary>The master client can hand its role to another player in the room.</summary>
	public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		if (!isMasterClient || masterClientPlayer == null) return false;
		Send("master", new JObject { ["actor"] = masterClientPlayer.ID });
		return true;
	}

	/// <summary>A null hashtable clears every custom property of the local player.</summary>
	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		if (customProperties == null)
		{
			customProperties = new Hashtable();
			foreach (object key in player.customProperties.Keys) customProperties[key] = null;
		}
		player.SetCustomProperties(customProperties);
	}

	static bool RoomOperation(string op, string roomName, RoomOptions options)
	{
		if (_state != State.Ready)
		{
			Debug.LogError(op + " failed: the client is not connected and ready for a room operation (" + _state + ").");
			return false;
		}
		var json = new JObject { ["room"] = roomName, ["props"] = PhotonCodec.Encode(player.customProperties) };
		if (options != null)
		{
			json["open"] = options.isOpen;
			json["visible"] = options.isVisible;
			json["max"] = (int)options.maxPlayers;
		}
		_state = State.Joining;
		Send(op, json);
		return true;
	}

	internal static void Send(string op, JObject json)
	{
		json["op"] = op;
		if (_connection != null && _state != State.Disconnected) _connection.Send(json);
	}

	internal static void RPC(PhotonView view, string methodName, string target, PhotonPlayer targetPlayer, object[] parameters)
	{
		if (!inRoom)
		{
			Debug.LogError("RPC " + methodName + " can only be sent in a room.");
			return;
		}
		Send("rpc", new JObject
		{
			["target"] = target,
			["actor"] = targetPlayer != null ? targetPlayer.ID : 0,
			["view"] = view.viewID,
			["method"] = methodName,
			["args"] = new JArray(parameters.Select(PhotonCodec.Encode)),
		});
	}

	internal static void Merge(Hashtable properties, Hashtable changes)
	{
		foreach (var change in changes)
		{
			if (change.Value == null) properties.Remove(change.Key);
			else properties[change.Key] = change.Value;
		}
	}

	/// <summary>Hands what the server sent to the game; PhotonHandler calls this every frame.</summary>
	internal static void Dispatch()
	{
		PhotonConnection connection = _connection;
		JObject message;
		while (connection == _connection && connection != null && connection.TryReceive(out message))
		{
			Handle(message);
		}
	}

	static void Handle(JObject message)
	{
		switch ((string)message["ev"])
		{
			case "connected":
				_state = State.Ready;
				SendMonoMessage("OnConnectedToPhoton");
				break;
			case "connectFailed":
				_state = State.Disconnected;
				SendMonoMessage("OnFailedToConnectToPhoton", (DisconnectCause)(int)message["cause"]);
				SendMonoMessage("OnDisconnectedFromPhoton");
				break;
			case "lost":
				_state = State.Disconnected;
				ClearRoom();
				SendMonoMessage("OnConnectionFail", DisconnectCause.DisconnectByServer);
				SendMonoMessage("OnDisconnectedFromPhoton");
				break;
			case "disconnected":
				SendMonoMessage("OnDisconnectedFromPhoton");
				break;
			case "joined":
				EnterRoom(message);
				if ((bool)message["created"]) SendMonoMessage("OnCreatedRoom");
				SendMonoMessage("OnJoinedRoom");
				break;
			case "opFailed":
				_state = State.Ready;
				string callback = (string)message["op"] == "create" ? "OnPhotonCreateRoomFailed" : (string)message["op"] == "join" ? "OnPhotonJoinRoomFailed" : "OnPhotonRandomJoinFailed";
				SendMonoMessage(callback, (short)message["code"], (string)message["msg"]);
				break;
			case "left":
				_state = State.Ready;
				ClearRoom();
				SendMonoMessage("OnLeftRoom");
				break;
			case "actorJoin":
				if (_room == null) break;
				PhotonPlayer joined = AddPlayer((JObject)message["actor"]);
				SendMonoMessage("OnPhotonPlayerConnected", joined);
				break;
			case "actorLeave":
				PhotonPlayer left;
				if (_room == null || !_players.TryGetValue((int)message["actor"], out left)) break;
				// As Photon does, the new master is in place before the leaving player is removed.
				SwitchMaster((int)message["master"]);
				_players.Remove(left.ID);
				SendMonoMessage("OnPhotonPlayerDisconnected", left);
				break;
			case "master":
				if (_room != null) SwitchMaster((int)message["actor"]);
				break;
			case "actorProps":
				PhotonPlayer changed;
				if (_room == null || !_players.TryGetValue((int)message["actor"], out changed)) break;
				Hashtable props = PhotonCodec.Decode((JObject)message["props"]);
				Merge(changed.customProperties, props);
				SendMonoMessage("OnPhotonPlayerPropertiesChanged", changed, props);
				break;
			case "roomProps":
				if (_room == null) break;
				Hashtable roomProps = PhotonCodec.Decode((JObject)message["props"]);
				Merge(_room.customProperties, roomProps);
				_room.SetState((bool?)message["open"] ?? _room.open, (bool?)message["visible"] ?? _room.visible, (int?)message["max"] ?? _room.maxPlayers);
				SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", roomProps);
				break;
			case "rpc":
				if (_room != null) ExecuteRpc(message);
				break;
		}
	}

	static void EnterRoom(JObject message)
	{
		_state = State.Joined;
		JObject state = (JObject)message["room"];
		_room = new Room((string)state["name"]);
		_room.SetState((bool)state["open"], (bool)state["visible"], (int)state["max"]);
		Merge(_room.customProperties, PhotonCodec.Decode((JObject)state["props"]));
		player.ID = (int)message["actor"];
		_players.Clear();
		foreach (JObject actor in message["actors"]) AddPlayer(actor);
		_masterId = (int)message["master"];
	}

	static PhotonPlayer AddPlayer(JObject actor)
	{
		int id = (int)actor["id"];
		PhotonPlayer p = id == player.ID ? player : new PhotonPlayer(false, id, (string)actor["name"]);
		if (!p.isLocal) Merge(p.customProperties, PhotonCodec.Decode((JObject)actor["props"]));
		_players[id] = p;
		return p;
	}

	static void SwitchMaster(int masterId)
	{
		if (masterId == _masterId) return;
		_masterId = masterId;
		SendMonoMessage("OnMasterClientSwitched", masterClient);
	}

	static void ClearRoom()
	{
		_room = null;
		_players.Clear();
		player.ID = -1;
	}

	static void ExecuteRpc(JObject message)
	{
		PhotonView view = UnityEngine.Object.FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.viewID == (int)message["view"]);
		PhotonPlayer sender;
		_players.TryGetValue((int)message["sender"], out sender);
		if (view == null) return;
		object[] args = message["args"].Select(PhotonCodec.Decode).ToArray();
		string methodName = (string)message["method"];
		foreach (MonoBehaviour behaviour in view.GetComponents<MonoBehaviour>())
		{
			MethodInfo method = behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.Name == methodName && m.IsDefined(typeof(PunRPC), true));
			if (method == null) continue;
			object[] callArgs = args;
			ParameterInfo[] parameters = method.GetParameters();
			if (parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(PhotonMessageInfo))
			{
				callArgs = args.Concat(new object[] { new PhotonMessageInfo { sender = sender } }).ToArray();
			}
			method.Invoke(behaviour, callArgs);
		}
	}

	/// <summary>Calls the method by name on every MonoBehaviour of the targets: one argument is
	/// passed as itself, several as one object[].</summary>
	static void SendMonoMessage(string methodName, params object[] parameters)
	{
		object argument = parameters.Length == 0 ? null : parameters.Length == 1 ? parameters[0] : parameters;
		IEnumerable<GameObject> targets = SendMonoMessageTargets ??
			(IEnumerable<GameObject>)UnityEngine.Object.FindObjectsOfType(SendMonoMessageTargetType).Select(o => ((Component)o).gameObject);
		foreach (GameObject target in targets.ToArray())
		{
			if (target != null) target.SendMessage(methodName, argument);
		}
	}
}
