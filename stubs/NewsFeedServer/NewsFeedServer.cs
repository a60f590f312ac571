// Stand-in for the news feed's web server: serves, on a loopback port, the version file
// (/newsfeed_version.txt) and the asset bundle (/newsfeed) whose prefab is a blank placeholder.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class NewsFeedServer : IDisposable
{
	const string Bundle = "{\"Assets/Art/UI/Resources/newsfeed.prefab\": {\"type\": \"UnityEngine.GameObject\"}}";

	readonly HttpListener _listener = new HttpListener();

	/// <summary>The version the version file gives.</summary>
	public int Version;

	public int Port { get; private set; }

	/// <summary>Starts serving on 127.0.0.1 at the port given, or at a free one for 0.</summary>
	public NewsFeedServer(int version, int port = 0)
	{
		Version = version;
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = port;
		_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		_listener.Start();
		Task.Run(Serve);
	}

	async Task Serve()
	{
		while (_listener.IsListening)
		{
			HttpListenerContext context;
			try { context = await _listener.GetContextAsync(); }
			catch (Exception) { return; }
			string path = context.Request.Url.AbsolutePath;
			string body = path == "/newsfeed_version.txt" ? Version + "\n" : path == "/newsfeed" ? Bundle : null;
			context.Response.StatusCode = body == null ? 404 : 200;
			byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
			await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	public void Dispose()
	{
		_listener.Close();
	}
}
