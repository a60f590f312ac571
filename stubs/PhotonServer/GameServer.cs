// Stand-in for the Photon game server. Clients (stubs/Photon) connect over TCP and exchange one
// JSON object a line. Rooms are kept by game version and name; actors are numbered from 1 in each
// room; the lowest remaining actor becomes master when the master leaves; room and actor
// properties are opaque values that every member, the setter included, is told of.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PhotonServer
{
	public sealed class GameServer : IDisposable
	{
		// Photon's operation error codes.
		const short GameFull = 32765, GameClosed = 32764, GameIdAlreadyExists = 32766, NoRandomMatchFound = 32760, GameDoesNotExist = 32758;

		readonly TcpListener _listener;
		readonly object _lock = new object();
		readonly Dictionary<(string, string), Room> _rooms = new Dictionary<(string, string), Room>();
		readonly List<Peer> _peers = new List<Peer>();

		public int Port { get; }

		/// <summary>Listens on 127.0.0.1 at the port (0 picks a free one).</summary>
		public GameServer(int port)
		{
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();
			Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
			new Thread(Accept) { IsBackground = true, Name = "GameServer" }.Start();
		}

		public void Dispose()
		{
			_listener.Stop();
			lock (_lock)
			{
				foreach (Peer peer in _peers.ToArray()) peer.Client.Close();
			}
		}

		class Room
		{
			public string Version, Name;
			public bool Open, Visible;
			public int MaxPlayers, NextActor = 1, Master;
			public JObject Props = new JObject();
			public readonly SortedDictionary<int, Peer> Actors = new SortedDictionary<int, Peer>();

			public JObject State()
			{
				return new JObject { ["name"] = Name, ["open"] = Open, ["visible"] = Visible, ["max"] = MaxPlayers, ["props"] = Props };
			}
		}

		class Peer
		{
			public TcpClient Client;
			public StreamWriter Writer;
			public string Version, Name;
			public Room Room;
			public int Actor;
			public JObject Props = new JObject();

			public JObject Info() { return new JObject { ["id"] = Actor, ["name"] = Name, ["props"] = Props }; }

			public void Send(JObject message)
			{
				try { Writer.WriteLine(message.ToString(Formatting.None)); }
				catch (Exception) { Client.Close(); }
			}
		}

		void Accept()
		{
			while (true)
			{
				TcpClient client;
				try { client = _listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				var peer = new Peer { Client = client, Writer = new StreamWriter(client.GetStream()) { AutoFlush = true } };
				lock (_lock) _peers.Add(peer);
				new Thread(() => Serve(peer)) { IsBackground = true, Name = "GameServer peer" }.Start();
			}
		}

		void Serve(Peer peer)
		{
			try
			{
				var reader = new StreamReader(peer.Client.GetStream());
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					JObject op = JObject.Parse(line);
					lock (_lock) Handle(peer, op);
				}
			}
			catch (Exception) { }
			lock (_lock)
			{
				Leave(peer);
				_peers.Remove(peer);
			}
			peer.Client.Close();
		}

		void Handle(Peer peer, JObject op)
		{
			string room = (string)op["room"];
			switch ((string)op["op"])
			{
				case "connect":
					peer.Version = (string)op["version"];
					peer.Name = (string)op["name"];
					peer.Send(Event("connected"));
					break;
				case "create":
					if (room != null && _rooms.ContainsKey((peer.Version, room))) Fail(peer, "create", GameIdAlreadyExists, "A game with the specified id already exist.");
					else Create(peer, room ?? Guid.NewGuid().ToString(), op);
					break;
				case "join":
					Join(peer, "join", room, op);
					break;
				case "joinOrCreate":
					if (_rooms.ContainsKey((peer.Version, room))) Join(peer, "join", room, op);
					else Create(peer, room, op);
					break;
				case "joinRandom":
					// A room with max 0 never matches here, though Join below and Photon both
					// treat max 0 as no player limit.
					Room random = _rooms.Values.FirstOrDefault(r => r.Version == peer.Version && r.Visible && r.Open && r.Actors.Count < r.MaxPlayers);
					if (random == null) Fail(peer, "joinRandom", NoRandomMatchFound, "No match found");
					else Enter(peer, random, op, false);
					break;
				case "leave":
					Leave(peer);
					peer.Send(Event("left"));
					break;
				case "actorProps":
					Peer target;
					if (peer.Room != null && peer.Room.Actors.TryGetValue((int)op["actor"], out target))
					{
						Merge(target.Props, (JObject)op["props"]);
						Broadcast(peer.Room, new JObject { ["ev"] = "actorProps", ["actor"] = target.Actor, ["props"] = op["props"] });
					}
					break;
				case "roomProps":
					if (peer.Room != null) SetRoomProps(peer.Room, op);
					break;
				case "master":
					if (peer.Room != null && peer.Room.Master == peer.Actor && peer.Room.Actors.ContainsKey((int)op["actor"]))
					{
						peer.Room.Master = (int)op["actor"];
						Broadcast(peer.Room, new JObject { ["ev"] = "master", ["actor"] = peer.Room.Master });
					}
					break;
				case "kick":
					Peer kicked;
					if (peer.Room != null && peer.Room.Master == peer.Actor && peer.Room.Actors.TryGetValue((int)op["actor"], out kicked) && kicked != peer)
					{
						// As Photon does, the kicked client's connection is closed.
						Leave(kicked);
						kicked.Client.Close();
					}
					break;
				case "rpc":
					if (peer.Room != null) Rpc(peer, op);
					break;
			}
		}

		void Create(Peer peer, string name, JObject op)
		{
			var room = new Room
			{
				Version = peer.Version,
				Name = name,
				Open = (bool?)op["open"] ?? true,
				Visible = (bool?)op["visible"] ?? true,
				MaxPlayers = (int?)op["max"] ?? 0,
			};
			_rooms[(room.Version, room.Name)] = room;
			Enter(peer, room, op, true);
		}

		void Join(Peer peer, string opName, string name, JObject op)
		{
			Room room;
			if (name == null || !_rooms.TryGetValue((peer.Version, name), out room)) Fail(peer, opName, GameDoesNotExist, "Game does not exist");
			else if (!room.Open) Fail(peer, opName, GameClosed, "Game closed");
			else if (room.MaxPlayers > 0 && room.Actors.Count >= room.MaxPlayers) Fail(peer, opName, GameFull, "Game full");
			else Enter(peer, room, op, false);
		}

		void Enter(Peer peer, Room room, JObject op, bool created)
		{
			peer.Room = room;
			peer.Actor = room.NextActor++;
			peer.Props = (JObject)op["props"] ?? new JObject();
			Broadcast(room, new JObject { ["ev"] = "actorJoin", ["actor"] = peer.Info() });
			room.Actors[peer.Actor] = peer;
			if (room.Actors.Count == 1) room.Master = peer.Actor;
			peer.Send(new JObject
			{
				["ev"] = "joined",
				["created"] = created,
				["room"] = room.State(),
				["actor"] = peer.Actor,
				["master"] = room.Master,
				["actors"] = new JArray(room.Actors.Values.Select(a => a.Info())),
			});
		}

		void Leave(Peer peer)
		{
			Room room = peer.Room;
			if (room == null) return;
			peer.Room = null;
			room.Actors.Remove(peer.Actor);
			if (room.Actors.Count == 0)
			{
				_rooms.Remove((room.Version, room.Name));
				return;
			}
			if (room.Master == peer.Actor) room.Master = room.Actors.Keys.First();
			Broadcast(room, new JObject { ["ev"] = "actorLeave", ["actor"] = peer.Actor, ["master"] = room.Master });
		}

		void SetRoomProps(Room room, JObject op)
		{
			var ev = new JObject { ["ev"] = "roomProps" };
			if (op["props"] is JObject props)
			{
				Merge(room.Props, props);
				ev["props"] = props;
			}
			if (op["open"] != null) ev["open"] = room.Open = (bool)op["open"];
			if (op["visible"] != null) ev["visible"] = room.Visible = (bool)op["visible"];
			if (op["max"] != null) ev["max"] = room.MaxPlayers = (int)op["max"];
			Broadcast(room, ev);
		}

		void Rpc(Peer sender, JObject op)
		{
			var ev = new JObject { ["ev"] = "rpc", ["sender"] = sender.Actor, ["view"] = op["view"], ["method"] = op["method"], ["args"] = op["args"] };
			Room room = sender.Room;
			switch ((string)op["target"])
			{
				case "all": Broadcast(room, ev); break;
				case "others": foreach (Peer p in room.Actors.Values.Where(a => a != sender).ToArray()) p.Send(ev); break;
				case "master": room.Actors[room.Master].Send(ev); break;
				case "actor":
					Peer target;
					if (room.Actors.TryGetValue((int)op["actor"], out target)) target.Send(ev);
					break;
			}
		}

		static void Merge(JObject props, JObject changes)
		{
			foreach (JProperty change in changes.Properties())
			{
				if (change.Value.Type == JTokenType.Null) props.Remove(change.Name);
				else props[change.Name] = change.Value;
			}
		}

		static void Broadcast(Room room, JObject ev)
		{
			foreach (Peer p in room.Actors.Values.ToArray()) p.Send(ev);
		}

		static void Fail(Peer peer, string op, short code, string message)
		{
			peer.Send(new JObject { ["ev"] = "opFailed", ["op"] = op, ["code"] = code, ["msg"] = message });
		}

		static JObject Event(string name) { return new JObject { ["ev"] = name }; }
	}
}
