// Stand-in for the Unity engine: WWW does a real HTTP GET in the background, and a coroutine
// that yields it waits until it is done. Hosts maps a host name to another address (a hosts file
// of this stand-in). An asset bundle is a JSON object from asset path to an asset in the form
// Resources reads; LoadFromCacheOrDownload keeps each url's version in a cache folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		/// <summary>Host name to "address[:port]" used in its place.</summary>
		public static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The folder LoadFromCacheOrDownload keeps downloaded bundles in.</summary>
		public static string CachePath { get; set; } = Path.Combine(Application.persistentDataPath, "BundleCache");

		readonly Task _task;
		byte[] _bytes;
		bool _isBundle;
		AssetBundle _assetBundle;

		public WWW(string url) : this(url, null) { }

		WWW(string url, string cacheFile)
		{
			this.url = url;
			_task = Task.Run(() => Fetch(cacheFile));
		}

		public string url { get; private set; }
		public bool isDone { get { return _task.IsCompleted; } }
		public string error { get; private set; }
		public byte[] bytes { get { return _bytes ?? new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public override bool keepWaiting { get { return !isDone; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (_assetBundle == null && _isBundle && _bytes != null) _assetBundle = AssetBundle.FromBytes(_bytes);
				return _assetBundle;
			}
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string file = Path.Combine(CachePath, Uri.EscapeDataString(url) + "_" + version);
			return new WWW(url, file) { _isBundle = true };
		}

		async Task Fetch(string cacheFile)
		{
			try
			{
				if (cacheFile != null && File.Exists(cacheFile))
				{
					_bytes = File.ReadAllBytes(cacheFile);
					return;
				}
				var uri = new UriBuilder(url);
				string address;
				if (Hosts.TryGetValue(uri.Host, out address))
				{
					string[] parts = address.Split(':');
					uri.Host = parts[0];
					if (parts.Length > 1) uri.Port = int.Parse(parts[1]);
				}
				using (HttpResponseMessage response = await _client.GetAsync(uri.Uri))
				{
					if (!response.IsSuccessStatusCode)
					{
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
						return;
					}
					_bytes = await response.Content.ReadAsByteArrayAsync();
				}
				if (cacheFile != null)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
					File.WriteAllBytes(cacheFile, _bytes);
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public void Dispose() { }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundle : Object
	{
		JObject _assets;

		internal static AssetBundle FromBytes(byte[] bytes)
		{
			return new AssetBundle { _assets = JObject.Parse(System.Text.Encoding.UTF8.GetString(bytes)) };
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			JToken json;
			Object asset = _assets.TryGetValue(name, out json) ? Resources.LoadAsset((JObject)json, Path.GetFileNameWithoutExtension(name)) : null;
			return new AssetBundleRequest { asset = asset != null && type.IsInstanceOfType(asset) ? asset : null };
		}
	}
}
