// Stand-in for the Unity engine: Resources over a folder of the project's own data.
// A text file (.csv, .txt, .bytes, .json) loads as a TextAsset. A file "<name>.asset.json" is an
// asset: {"type": "<full class name>", "fields": {...}}; a component class becomes an inactive
// prefab object holding that component, any other class an instance; fields are filled from
// "fields", where a string given for an asset-typed field is the path of another resource.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>The data folder; by default "Resources" beside the program.</summary>
		public static string Root { get; set; } = Environment.GetEnvironmentVariable("RESOURCES_ROOT") ?? Path.Combine(AppContext.BaseDirectory, "Resources");

		const string AssetSuffix = ".asset.json";
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			path = path.Replace('\\', '/').Trim('/');
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
			{
				if (!string.Equals(AssetName(file), name, StringComparison.OrdinalIgnoreCase)) continue;
				Object o = LoadFile(file);
				if (o != null && Matches(o, type)) return Pick(o, type);
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static Object[] LoadAll(string path, Type type)
		{
			string dir = Path.Combine(Root, path.Replace('\\', '/').Trim('/'));
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Select(LoadFile).Where(o => o != null && Matches(o, type)).Select(o => Pick(o, type)).ToArray();
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		/// <summary>
		/// The load runs at once, and the request is already done because isDone starts true.
		/// Unity's LoadAsync loads in the background and finishes later.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }

		/// <summary>
		/// Nothing is unloaded, the cache keeps every loaded asset, and the returned operation is
		/// already done. Unity frees the assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		static string AssetName(string file)
		{
			string f = Path.GetFileName(file);
			return f.EndsWith(AssetSuffix, StringComparison.OrdinalIgnoreCase) ? f.Substring(0, f.Length - AssetSuffix.Length) : Path.GetFileNameWithoutExtension(f);
		}

		static bool Matches(Object o, Type type)
		{
			return type.IsInstanceOfType(o) || (o is GameObject go && go.GetComponent(type) != null);
		}

		static Object Pick(Object o, Type type)
		{
			return type.IsInstanceOfType(o) ? o : ((GameObject)o).GetComponent(type);
		}

		static Object LoadFile(string file)
		{
			Object o;
			if (_cache.TryGetValue(file, out o) && o != null) return o;
			if (file.EndsWith(AssetSuffix, StringComparison.OrdinalIgnoreCase)) o = LoadAsset(file);
			else o = new TextAsset(File.ReadAllText(file)) { name = AssetName(file) };
			_cache[file] = o;
			return o;
		}

		static Object LoadAsset(string file)
		{
			return LoadAsset(JObject.Parse(File.ReadAllText(file)), AssetName(file));
		}

		/// <summary>An asset from its JSON form; the type GameObject gives an empty prefab.</summary>
		internal static Object LoadAsset(JObject json, string name)
		{
			string typeName = (string)json["type"];
			// The program's own types: those of the load context this engine runs in.
			Type type = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Resources).Assembly).Assemblies.Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
			if (type == null) throw new InvalidOperationException("Unknown asset type " + typeName + " in " + name);
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
			{
				var prefab = new GameObject(name);
				prefab._isPrefab = true;
				Engine.Objects.Remove(prefab);
				if (type == typeof(GameObject)) return prefab;
				Component c = prefab.AddComponent(type);
				Populate(c, json["fields"]);
				return prefab;
			}
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			Populate(asset, json["fields"]);
			return asset;
		}

		/// <summary>Fills an object's serialised fields (public, or marked SerializeField) from JSON.</summary>
		public static void Populate(object target, JToken fields)
		{
			if (fields == null) return;
			JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
			{
				ContractResolver = new FieldResolver(),
				Converters = { new AssetReferenceConverter() },
			});
			using (JsonReader reader = fields.CreateReader()) serializer.Populate(reader, target);
		}

		class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(Object); t = t.BaseType)
				{
					members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => !f.Name.Contains("<") && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))));
					members.AddRange(t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
						.Where(p => p.CanWrite && p.GetIndexParameters().Length == 0 && p.DeclaringType != typeof(Object)));
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Writable = true;
				p.Readable = true;
				return p;
			}
		}

		class AssetReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
			public override bool CanWrite { get { return false; } }

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null) return null;
				return Load((string)reader.Value, objectType);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
		}
	}
}
