using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>What a status effect does and for how long (in phases; 0 lasts until removed).</summary>
	[Serializable]
	public class StatusEffectConfig
	{
		public string Name;
		public int Duration;
		public List<SpecialStatusType> GrantedSpecialStatuses = new List<SpecialStatusType>();

		public StatusEffectConfig()
		{
		}

		/// <summary>A copy; copying null gives an empty config.</summary>
		public StatusEffectConfig(StatusEffectConfig other)
		{
			if (other != null)
			{
				Name = other.Name;
				Duration = other.Duration;
				GrantedSpecialStatuses = new List<SpecialStatusType>(other.GrantedSpecialStatuses);
			}
		}
	}

	/// <summary>Extra data a status effect may be added with.</summary>
	public class StatusEffectOptionalData
	{
	}

	/// <summary>A status effect on a creature.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class StatusEffect
	{
		[JsonProperty] public StatusEffectConfig Config { get; private set; }
		[JsonProperty] public int RemainingDuration { get; set; }

		private StatusEffect() { }

		public StatusEffect(StatusEffectConfig config)
		{
			Config = config;
			RemainingDuration = config.Duration;
		}

		public bool DoesGrantSpecialStatus(SpecialStatusType type)
		{
			return Config.GrantedSpecialStatuses.Contains(type);
		}
	}

	/// <summary>The status effects on one creature.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class CreatureStatusEffectList
	{
		[JsonProperty] private List<StatusEffect> _statusEffects = new List<StatusEffect>();
		[JsonProperty] private InstanceId _creatureInstanceId;

		private CreatureStatusEffectList() { }

		public CreatureStatusEffectList(Creature creature)
		{
			_creatureInstanceId = creature.InstanceId;
		}

		public IEnumerable<StatusEffect> StatusEffects { get { return _statusEffects; } }

		public void Reset()
		{
			_statusEffects.Clear();
		}

		public void AddStatus(StatusEffectConfig config, PlayedCardData playedCardData, StatusEffectOptionalData optionalData)
		{
			AddStatus(config, optionalData);
		}

		public void AddStatus(StatusEffectConfig config, LoadoutItem loadoutItem, StatusEffectOptionalData optionalData)
		{
			AddStatus(config, optionalData);
		}

		public void AddStatus(StatusEffectConfig config, StatusEffectOptionalData optionalData)
		{
			if (config != null)
			{
				_statusEffects.Add(new StatusEffect(config));
				UpdateSpecialStatuses();
			}
		}

		public void ExpireStatus(StatusEffect statusEffect)
		{
			_statusEffects.Remove(statusEffect);
			UpdateSpecialStatuses();
		}

		/// <summary>Counts down each timed effect by a phase and expires those run out.</summary>
		public void UpdateStatuses(SimpleTransaction updateTransaction)
		{
			foreach (StatusEffect statusEffect in _statusEffects.ToArray())
			{
				if (statusEffect.RemainingDuration > 0 && --statusEffect.RemainingDuration == 0)
				{
					ExpireStatus(statusEffect);
				}
			}
			UpdateSpecialStatuses();
		}

		/// <summary>The special statuses effects grant follow the effects left, on the creature's tile in the current phase.</summary>
		private void UpdateSpecialStatuses()
		{
			Creature creature = Game.Instance.CreatureManager.GetCreatureByInstanceId(_creatureInstanceId);
			if (creature != null)
			{
				foreach (SpecialStatusType type in new[] { SpecialStatusType.HigherGround, SpecialStatusType.Poisoned, SpecialStatusType.Stealth })
				{
					creature.GetSpecialStatus(type).IsActive = creature.IsSpecialStatusAvailable(type, Game.Instance.TurnManager.CurrentPhase, creature.GetTile());
				}
			}
		}

		/// <summary>Whether an effect grants the special status; its own config may limit it to phases and tile types.</summary>
		public bool IsSpecialStatusAvailable(SpecialStatusType type, PhaseType phase, TileType tileType)
		{
			SpecialStatusConfig config = EngineDataManager.Instance.GetSpecialStatusConfig(type);
			if (config != null && ((config.Phases.Count > 0 && !config.Phases.Contains(phase)) || (config.TileTypes.Count > 0 && !config.TileTypes.Contains(tileType))))
			{
				return false;
			}
			return _statusEffects.Exists(s => s.DoesGrantSpecialStatus(type));
		}

		public bool CanKeepCard(Card card) { return false; }

		public List<StatusEffect> ChangeCombatStat(Creature self, Creature opponent) { return new List<StatusEffect>(); }

		public void ChangeSymbolResolution(ref SymbolResolver.Resolution resolution, DiceSymbol symbol, RollResolveType resolveType) { }

		public void ChangeOpponentSymbolResolution(ref SymbolResolver.Resolution resolution, DiceSymbol symbol, RollResolveType resolveType) { }

		public List<DiceSymbol> GetExplodes(PhaseType phase, StatusEffectContext context, StatusEffectCombatRole combatRole) { return new List<DiceSymbol>(); }

		public IEnumerable<DiceSymbol> GetNonExplodes(PhaseType phase, StatusEffectContext context, StatusEffectCombatRole combatRole) { return new List<DiceSymbol>(); }

		public List<DiceSymbol> GetLimitedExplodes(PhaseType phase, StatusEffectContext context, StatusEffectCombatRole combatRole) { return new List<DiceSymbol>(); }

		public List<DiceSymbol> GetLimitedPierces(PhaseType phase, StatusEffectContext context, StatusEffectCombatRole combatRole) { return new List<DiceSymbol>(); }

		public bool ResolveBonusExplode(CardType burnedCardType) { return false; }

		public void OnSaveGamePreSerialize()
		{
		}

		public void OnSaveGameDeserialized()
		{
		}
	}

	/// <summary>A state a creature is in or not (corrupted, stealthed...).</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class SpecialStatus
	{
		[JsonProperty] public bool IsActive { get; set; }
		[JsonProperty] protected InstanceId _creatureInstanceId;

		protected SpecialStatus() { }

		protected SpecialStatus(Creature creature, SpecialStatusConfig config)
		{
			_creatureInstanceId = creature.InstanceId;
		}

		protected Creature Creature { get { return Game.Instance.CreatureManager.GetCreatureByInstanceId(_creatureInstanceId); } }

		public virtual void Reset()
		{
			IsActive = false;
		}

		public virtual void OnSaveGamePreSerialize()
		{
		}

		public virtual void OnSaveGameDeserialized()
		{
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class Corrupted : SpecialStatus
	{
		private Corrupted() { }
		public Corrupted(Creature creature, SpecialStatusConfig config) : base(creature, config) { }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class HigherGround : SpecialStatus
	{
		private HigherGround() { }
		public HigherGround(Creature creature, SpecialStatusConfig config) : base(creature, config) { }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class Infected : SpecialStatus
	{
		private Infected() { }
		public Infected(Creature creature, SpecialStatusConfig config) : base(creature, config) { }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class Poisoned : SpecialStatus
	{
		private Poisoned() { }
		public Poisoned(Creature creature, SpecialStatusConfig config) : base(creature, config) { }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class Stealth : SpecialStatus
	{
		private Stealth() { }
		public Stealth(Creature creature, SpecialStatusConfig config) : base(creature, config) { }

		/// <summary>Whether the creature's effects would hide it on that tile in that phase.</summary>
		public bool IsAvailable(PhaseType phase, Tile tile)
		{
			return Creature.IsSpecialStatusAvailable(SpecialStatusType.Stealth, phase, tile);
		}

		public void BreakStealth()
		{
			IsActive = false;
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class Scout : SpecialStatus
	{
		[JsonProperty] private List<Pos> _scoutedTiles = new List<Pos>();

		private Scout() { }
		public Scout(Creature creature, SpecialStatusConfig config) : base(creature, config) { }

		public bool HasScoutedTile(Tile tile)
		{
			return IsActive && tile != null && _scoutedTiles.Contains(tile.MapPos);
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class Evade : SpecialStatus
	{
		private Evade() { }
		public Evade(Creature creature, SpecialStatusConfig config) : base(creature, config) { }
	}
}
