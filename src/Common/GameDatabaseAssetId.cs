using System;
using Newtonsoft.Json;

namespace RaldeRa.Serialization
{
	/// <summary>
	/// The id of a game database asset: a case-insensitive hash of its asset id string, so every
	/// peer and every save gives one asset the same id. 0 is Invalid.
	/// </summary>
	[Serializable]
	[JsonConverter(typeof(GameDatabaseAssetIdConverter))]
	public struct GameDatabaseAssetId : IEquatable<GameDatabaseAssetId>
	{
		[JsonProperty]
		public uint Value;

		public static readonly GameDatabaseAssetId Invalid = new GameDatabaseAssetId();

		public GameDatabaseAssetId(uint value)
		{
			Value = value;
		}

		public static GameDatabaseAssetId FromString(string assetIdString)
		{
			if (string.IsNullOrEmpty(assetIdString))
			{
				return Invalid;
			}
			uint hash = 5381;
			foreach (char c in assetIdString)
			{
				hash = hash * 33 + char.ToUpperInvariant(c);
			}
			return new GameDatabaseAssetId(hash);
		}

		public bool IsValid { get { return Value != 0; } }

		public bool Equals(GameDatabaseAssetId other) { return Value == other.Value; }
		public override bool Equals(object obj) { return obj is GameDatabaseAssetId && Equals((GameDatabaseAssetId)obj); }
		public override int GetHashCode() { return (int)Value; }
		public static bool operator ==(GameDatabaseAssetId a, GameDatabaseAssetId b) { return a.Value == b.Value; }
		public static bool operator !=(GameDatabaseAssetId a, GameDatabaseAssetId b) { return a.Value != b.Value; }
		public override string ToString() { return Value.ToString(); }
	}

	/// <summary>
	/// Writes an id as its number; reads a number, {"Value": number}, or an asset id string (as data
	/// files name assets).
	/// </summary>
	public class GameDatabaseAssetIdConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType) { return objectType == typeof(GameDatabaseAssetId); }

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// As a long: BSON has no unsigned integers.
			writer.WriteValue((long)((GameDatabaseAssetId)value).Value);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			switch (reader.TokenType)
			{
				case JsonToken.String:
					return GameDatabaseAssetId.FromString((string)reader.Value);
				case JsonToken.Integer:
					return new GameDatabaseAssetId(Convert.ToUInt32(reader.Value));
				case JsonToken.StartObject:
					Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Load(reader);
					return new GameDatabaseAssetId((uint)json["Value"]);
				default:
					return GameDatabaseAssetId.Invalid;
			}
		}
	}
}
