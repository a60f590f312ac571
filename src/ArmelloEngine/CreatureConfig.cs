using System.Collections.Generic;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>The engine's data for one kind of creature.</summary>
	public class CreatureConfig : EngineData
	{
		public StatsConfig Stats = new StatsConfig();
		/// <summary>Asset ids of the equippable cards the creature starts with equipped.</summary>
		public List<string> InitialEquippedCards = new List<string>();
		/// <summary>Asset ids of the loadout items the creature starts with.</summary>
		public List<string> InitialLoadoutItems = new List<string>();
	}

	public class HeroConfig : CreatureConfig
	{
		public Gender Gender;
	}

	/// <summary>A creature's starting stats.</summary>
	public class StatsConfig
	{
		public int Body;
		public int Fight;
		public int Wits;
		public int Spirit;
		public int Magic;
		public int Gold;
		public int Prestige;
		public int Rot;
		public int RefillActionPoints;

		public StatsConfig()
		{
		}

		public StatsConfig(StatsConfig other)
		{
			Body = other.Body;
			Fight = other.Fight;
			Wits = other.Wits;
			Spirit = other.Spirit;
			Magic = other.Magic;
			Gold = other.Gold;
			Prestige = other.Prestige;
			Rot = other.Rot;
			RefillActionPoints = other.RefillActionPoints;
		}
	}
}
