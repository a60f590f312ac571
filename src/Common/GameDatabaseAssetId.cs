using System;
using Newtonsoft.Json;

namespace RaldeRa.Serialization
{
	/// <summary>
	/// The id of a game database asset: a case-insensitive hash of its asset id string, so every
	/// peer and every save gives one asset the same id. 0 is Invalid.
	/// </summary>
	[Serializable]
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
}
