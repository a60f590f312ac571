// Stand-in for the Photon client library: the connection to the stand-in game server
// (stubs/PhotonServer), one JSON object a line over TCP, and how property and RPC values travel.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>Values travel with their type, so a value reads back as the type it was set with.</summary>
internal static class PhotonCodec
{
	public static JToken Encode(object value)
	{
		if (value == null) return JValue.CreateNull();
		return new JObject { ["t"] = value.GetType().AssemblyQualifiedName, ["v"] = JToken.FromObject(value) };
	}

	public static object Decode(JToken token)
	{
		if (token == null || token.Type == JTokenType.Null) return null;
		return token["v"].ToObject(Type.GetType((string)token["t"], true));
	}

	public static JObject Encode(Hashtable properties)
	{
		var json = new JObject();
		foreach (var entry in properties) json[entry.Key.ToString()] = Encode(entry.Value);
		return json;
	}

	public static Hashtable Decode(JObject json)
	{
		var properties = new Hashtable();
		if (json == null) return properties;
		foreach (JProperty p in json.Properties()) properties[p.Name] = Decode(p.Value);
		return properties;
	}
}

/// <summary>Connects on a background thread and queues what the server sends; the queue is
/// handed to the game on the main thread, a frame at a time.</summary>
internal sealed class PhotonConnection
{
	const int ConnectTimeoutMs = 5000;

	readonly TcpClient _tcp = new TcpClient();
	readonly ConcurrentQueue<JObject> _incoming = new ConcurrentQueue<JObject>();
	StreamWriter _writer;
	bool _closed;
	DateTime _connectSent;

	public int OpsSent, EventsReceived, RoundTripMs;

	public PhotonConnection(string host, int port, JObject hello)
	{
		new Thread(() => Run(host, port, hello)) { IsBackground = true, Name = "Photon connection" }.Start();
	}

	public bool TryReceive(out JObject message) { return _incoming.TryDequeue(out message); }

	public void Send(JObject op)
	{
		lock (this)
		{
			if (_writer == null || _closed) return;
			OpsSent++;
			try { _writer.WriteLine(op.ToString(Formatting.None)); }
			catch (IOException) { }
		}
	}

	/// <summary>Closes without reporting a loss: what was queued is dropped, and the given message
	/// is the last one handed out.</summary>
	public void Close(JObject last)
	{
		lock (this)
		{
			_closed = true;
			_incoming.Clear();
			_incoming.Enqueue(last);
		}
		_tcp.Close();
	}

	void Queue(JObject message)
	{
		lock (this)
		{
			if (_closed) return;
			if ((string)message["ev"] == "connected") RoundTripMs = (int)(DateTime.UtcNow - _connectSent).TotalMilliseconds;
			EventsReceived++;
			_incoming.Enqueue(message);
		}
	}

	void Run(string host, int port, JObject hello)
	{
		try
		{
			if (!_tcp.ConnectAsync(host, port).Wait(ConnectTimeoutMs))
			{
				Queue(new JObject { ["ev"] = "connectFailed", ["cause"] = (int)DisconnectCause.TimeoutDisconnect });
				return;
			}
		}
		catch (Exception)
		{
			Queue(new JObject { ["ev"] = "connectFailed", ["cause"] = (int)DisconnectCause.ExceptionOnConnect });
			return;
		}
		try
		{
			NetworkStream stream = _tcp.GetStream();
			lock (this) _writer = new StreamWriter(stream) { AutoFlush = true };
			_connectSent = DateTime.UtcNow;
			Send(hello);
			var reader = new StreamReader(stream);
			string line;
			while ((line = reader.ReadLine()) != null) Queue(JObject.Parse(line));
		}
		catch (Exception) { }
		Queue(new JObject { ["ev"] = "lost" });
	}
}
