// Stand-in for the Photon client library: players, rooms, room options, lobbies, causes and codes.
using System;
using ExitGames.Client.Photon;

public enum PhotonLogLevel { ErrorsOnly, Informational, Full }

public enum DisconnectCause { ExceptionOnConnect, TimeoutDisconnect, DisconnectByServer }

public enum PhotonTargets { Others, MasterClient, AllViaServer }

/// <summary>Error codes of failed operations, as the server sends them.</summary>
public static class ErrorCode
{
	public const short GameIdAlreadyExists = 32766;
	public const short GameDoesNotExist = 32758;
}

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonMessageInfo
{
	public PhotonPlayer sender { get; internal set; }
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

public class TypedLobbyInfo : TypedLobby
{
	public string Name;
	public int Type;
	public int RoomCount;
	public int PlayerCount;
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public byte maxPlayers;
}

/// <summary>A player in the room, or the local player. The local player is the same object for
/// the whole session; its ID is its actor number in the room, -1 outside one.</summary>
public class PhotonPlayer
{
	public readonly bool isLocal;

	internal PhotonPlayer(bool isLocal, int id, string name)
	{
		this.isLocal = isLocal;
		ID = id;
		this.name = name;
	}

	public int ID { get; internal set; }
	public string name { get; set; }
	public Hashtable customProperties { get; } = new Hashtable();
	public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }

	/// <summary>Merges the properties at once (null removes a key); in a room the server then
	/// tells every member, this client included.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		PhotonNetwork.Merge(customProperties, propertiesToSet);
		if (PhotonNetwork.inRoom)
		{
			PhotonNetwork.Send("actorProps", new Newtonsoft.Json.Linq.JObject { ["actor"] = ID, ["props"] = PhotonCodec.Encode(propertiesToSet) });
		}
	}

	public override string ToString() { return string.Format("#{0:00} '{1}'", ID, name); }
}

/// <summary>The room this client is in. Setters change the local copy at once and tell the
/// server, which tells every member.</summary>
public class Room
{
	bool _open, _visible;
	int _maxPlayers;

	internal Room(string name) { this.name = name; }

	public string name { get; }
	public Hashtable customProperties { get; } = new Hashtable();
	public int playerCount { get { return PhotonNetwork.playerList.Length; } }

	public bool open { get { return _open; } set { _open = value; SendState("open", value); } }
	public bool visible { get { return _visible; } set { _visible = value; SendState("visible", value); } }
	public int maxPlayers { get { return _maxPlayers; } set { _maxPlayers = value; SendState("max", value); } }

	internal void SetState(bool open, bool visible, int maxPlayers)
	{
		_open = open;
		_visible = visible;
		_maxPlayers = maxPlayers;
	}

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		PhotonNetwork.Merge(customProperties, propertiesToSet);
		if (PhotonNetwork.room == this)
		{
			PhotonNetwork.Send("roomProps", new Newtonsoft.Json.Linq.JObject { ["props"] = PhotonCodec.Encode(propertiesToSet) });
		}
	}

	void SendState(string key, Newtonsoft.Json.Linq.JToken value)
	{
		if (PhotonNetwork.room == this)
		{
			PhotonNetwork.Send("roomProps", new Newtonsoft.Json.Linq.JObject { [key] = value });
		}
	}

	public override string ToString() { return string.Format("Room: '{0}' visible: {1} open: {2} max: {3} count: {4}", name, visible, open, maxPlayers, playerCount); }
}
