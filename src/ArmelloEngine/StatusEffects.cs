/*
 * Keeps each creature's status effects and answers what they change in dice rolls, combat and card
 * handling. A config describes an effect; a StatusEffect pairs a config with a phase countdown; a
 * CreatureStatusEffectList holds one creature's effects in the order they were added. After each
 * add, expiry or update, the list looks the creature up again by instance id and recomputes the
 * active flag of three of its special statuses. Queries filter effects by phase, context and
 * combat role and join their symbol lists, while combat stat and symbol resolution changes let a
 * later effect override an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>What a status effect does and for how long (in phases; 0 lasts until removed).</summary>
	[Serializable]
	public class StatusEffectConfig
	{
		public string Name;
		/// <summary>
		/// Copied into RemainingDuration when an effect is made; only positive values count down,
		/// so a negative duration also lasts until removed.
		/// </summary>
		public int Duration;
		/// <summary>
		/// Read by DoesGrantSpecialStatus; the list refreshes only HigherGround, Poisoned and
		/// Stealth from it.
		/// </summary>
		public List<SpecialStatusType> GrantedSpecialStatuses = new List<SpecialStatusType>();
		/// <summary>Where its explodes, non-explodes and limited ones count (empty or All: everywhere); its resolutions follow Contexts alone.</summary>
		public List<PhaseType> Phases = new List<PhaseType>();
		/// <summary>
		/// Empty matches every context; a symbol resolution maps Combat rolls to Combat and every
		/// other roll type to Peril.
		/// </summary>
		public List<StatusEffectContext> Contexts = new List<StatusEffectContext>();
		/// <summary>
		/// All counts for either role; any other value must equal the role asked for.
		/// </summary>
		public StatusEffectCombatRole CombatRole;
		/// <summary>
		/// The getters join these lists across effects and keep duplicates.
		/// </summary>
		public List<DiceSymbol> Explodes = new List<DiceSymbol>();
		public List<DiceSymbol> NonExplodes = new List<DiceSymbol>();
		/// <summary>One entry for each time the symbol may explode or pierce.</summary>
		public List<DiceSymbol> LimitedExplodes = new List<DiceSymbol>();
		public List<DiceSymbol> LimitedPierces = new List<DiceSymbol>();
		/// <summary>What a symbol resolves to on the holder's dice, and on the holder's opponent's.</summary>
		public Dictionary<DiceSymbol, SymbolResolver.Resolution> SymbolResolutions = new Dictionary<DiceSymbol, SymbolResolver.Resolution>();
		public Dictionary<DiceSymbol, SymbolResolver.Resolution> OpponentSymbolResolutions = new Dictionary<DiceSymbol, SymbolResolver.Resolution>();
		/// <summary>The stat the holder fights with; None leaves it.</summary>
		public CreatureStatsType CombatStat;
		/// <summary>A replaced item of these types goes back to the hand.</summary>
		public List<CardType> KeptCardTypes = new List<CardType>();
		/// <summary>A burned card of these types explodes.</summary>
		public List<CardType> BonusExplodeCardTypes = new List<CardType>();

		/// <summary>
		/// All lists start empty, so a bare config counts in every phase and context and grants
		/// nothing.
		/// </summary>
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
				// New containers, so adding to or removing from the copy's lists leaves the
				// source's as they were.
				GrantedSpecialStatuses = new List<SpecialStatusType>(other.GrantedSpecialStatuses);
				Phases = new List<PhaseType>(other.Phases);
				Contexts = new List<StatusEffectContext>(other.Contexts);
				CombatRole = other.CombatRole;
				Explodes = new List<DiceSymbol>(other.Explodes);
				NonExplodes = new List<DiceSymbol>(other.NonExplodes);
				LimitedExplodes = new List<DiceSymbol>(other.LimitedExplodes);
				LimitedPierces = new List<DiceSymbol>(other.LimitedPierces);
				SymbolResolutions = new Dictionary<DiceSymbol, SymbolResolver.Resolution>(other.SymbolResolutions);
				OpponentSymbolResolutions = new Dictionary<DiceSymbol, SymbolResolver.Resolution>(other.OpponentSymbolResolutions);
				CombatStat = other.CombatStat;
				KeptCardTypes = new List<CardType>(other.KeptCardTypes);
				BonusExplodeCardTypes = new List<CardType>(other.BonusExplodeCardTypes);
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
			// Held by reference, so later changes to the config show in this effect.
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
		/// <summary>
		/// The creature is kept as an id and looked up at each refresh, so a removed creature is
		/// skipped rather than updated.
		/// </summary>
		[JsonProperty] private InstanceId _creatureInstanceId;

		private CreatureStatusEffectList() { }

		public CreatureStatusEffectList(Creature creature)
		{
			_creatureInstanceId = creature.InstanceId;
		}

		public IEnumerable<StatusEffect> StatusEffects { get { return _statusEffects; } }

		public void Reset()
		{
			// Special statuses are not recomputed here; their flags stay as they were until the
			// next add, expiry or update.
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
			// A null config is ignored; adding the same config twice gives two effects that each
			// count.
			if (config != null)
			{
				_statusEffects.Add(new StatusEffect(config));
				UpdateSpecialStatuses();
			}
		}

		public void ExpireStatus(StatusEffect statusEffect)
		{
			// List.Remove takes out the first entry equal to it; if none is found nothing changes,
			// but statuses are still refreshed.
			_statusEffects.Remove(statusEffect);
			UpdateSpecialStatuses();
		}

		/// <summary>Counts down each timed effect by a phase and expires those run out.</summary>
		public void UpdateStatuses(SimpleTransaction updateTransaction)
		{
			// Iterates a snapshot because ExpireStatus removes from the list, and changing a List
			// during its foreach would throw.
			foreach (StatusEffect statusEffect in _statusEffects.ToArray())
			{
				// With RemainingDuration 2, one update leaves 1 and the next reaches 0 and expires
				// it; a value of 0 fails the first test and is never decremented.
				if (statusEffect.RemainingDuration > 0 && --statusEffect.RemainingDuration == 0)
				{
					ExpireStatus(statusEffect);
				}
			}
			// Runs even when nothing expired, since the phase or the creature's tile may have
			// changed.
			UpdateSpecialStatuses();
		}

		/// <summary>The special statuses effects grant follow the effects left, on the creature's tile in the current phase.</summary>
		private void UpdateSpecialStatuses()
		{
			Creature creature = Game.Instance.CreatureManager.GetCreatureByInstanceId(_creatureInstanceId);
			if (creature != null)
			{
				// Corrupted, Infected, Scout and Evade are not touched by this refresh.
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
			// With config Phases [A] and phase B, this returns false even when an effect grants
			// the status; an empty Phases or TileTypes list sets no limit, and with no config only
			// the effects decide.
			if (config != null && ((config.Phases.Count > 0 && !config.Phases.Contains(phase)) || (config.TileTypes.Count > 0 && !config.TileTypes.Contains(tileType))))
			{
				return false;
			}
			return _statusEffects.Exists(s => s.DoesGrantSpecialStatus(type));
		}

		public bool CanKeepCard(Card card) { return _statusEffects.Exists(s => s.Config.KeptCardTypes.Contains(card.Type)); }

		/// <summary>Each effect that names a combat stat sets it, the last one added last.</summary>
		public List<StatusEffect> ChangeCombatStat(Creature self, Creature opponent)
		{
			// FindAll keeps the order of addition, so the loop leaves the last-added effect's
			// stat; every such effect is returned, including those overridden.
			List<StatusEffect> switchers = _statusEffects.FindAll(s => s.Config.CombatStat != CreatureStatsType.None);
			foreach (StatusEffect switcher in switchers)
			{
				self.CurrentCombatConfig.CombatStat = switcher.Config.CombatStat;
			}
			return switchers;
		}

		public void ChangeSymbolResolution(ref SymbolResolver.Resolution resolution, DiceSymbol symbol, RollResolveType resolveType)
		{
			ChangeResolution(ref resolution, symbol, resolveType, false);
		}

		public void ChangeOpponentSymbolResolution(ref SymbolResolver.Resolution resolution, DiceSymbol symbol, RollResolveType resolveType)
		{
			ChangeResolution(ref resolution, symbol, resolveType, true);
		}

		private void ChangeResolution(ref SymbolResolver.Resolution resolution, DiceSymbol symbol, RollResolveType resolveType, bool opponent)
		{
			// Any resolve type other than Combat counts as Peril.
			StatusEffectContext context = resolveType == RollResolveType.Combat ? StatusEffectContext.Combat : StatusEffectContext.Peril;
			foreach (StatusEffect statusEffect in _statusEffects)
			{
				SymbolResolver.Resolution changed;
				Dictionary<DiceSymbol, SymbolResolver.Resolution> resolutions = opponent ? statusEffect.Config.OpponentSymbolResolutions : statusEffect.Config.SymbolResolutions;
				// Each matching effect overwrites the last, so the latest added wins; with no
				// match the resolution passed in is left unchanged.
				if ((statusEffect.Config.Contexts.Count == 0 || statusEffect.Config.Contexts.Contains(context)) && resolutions.TryGetValue(symbol, out changed))
				{
					resolution = changed;
				}
			}
		}

		/// <summary>The effects that count in that phase, context and combat role.</summary>
		private IEnumerable<StatusEffectConfig> ConfigsIn(PhaseType phase, StatusEffectContext context, StatusEffectCombatRole combatRole)
		{
			// An effect must pass all three tests: with Phases empty, Contexts [Combat] and role
			// All it counts in any phase for either role, but not in Peril.
			return _statusEffects.Select(s => s.Config).Where(c => (c.Phases.Count == 0 || c.Phases.Contains(phase)) && (c.Contexts.Count == 0 || c.Contexts.Contains(context))
				&& (c.CombatRole == StatusEffectCombatRole.All || c.CombatRole == combatRole));
		}

		/// <summary>
		/// Two effects that both explode the same symbol put it in the result twice.
		/// </summary>
		public List<DiceSymbol> GetExplodes(PhaseType phase, StatusEffectContext context, StatusEffectCombatRole combatRole) { return ConfigsIn(phase, context, combatRole).SelectMany(c => c.Explodes).ToList(); }

		public IEnumerable<DiceSymbol> GetNonExplodes(PhaseType phase, StatusEffectContext context, StatusEffectCombatRole combatRole) { return ConfigsIn(phase, context, combatRole).SelectMany(c => c.NonExplodes).ToList(); }

		public List<DiceSymbol> GetLimitedExplodes(PhaseType phase, StatusEffectContext context, StatusEffectCombatRole combatRole) { return ConfigsIn(phase, context, combatRole).SelectMany(c => c.LimitedExplodes).ToList(); }

		public List<DiceSymbol> GetLimitedPierces(PhaseType phase, StatusEffectContext context, StatusEffectCombatRole combatRole) { return ConfigsIn(phase, context, combatRole).SelectMany(c => c.LimitedPierces).ToList(); }

		public bool ResolveBonusExplode(CardType burnedCardType) { return _statusEffects.Exists(s => s.Config.BonusExplodeCardTypes.Contains(burnedCardType)); }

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
		/// <summary>
		/// Set by the list's refresh or cleared by BreakStealth and Reset.
		/// </summary>
		[JsonProperty] public bool IsActive { get; set; }
		[JsonProperty] protected InstanceId _creatureInstanceId;

		protected SpecialStatus() { }

		/// <summary>
		/// The config is not kept.
		/// </summary>
		protected SpecialStatus(Creature creature, SpecialStatusConfig config)
		{
			_creatureInstanceId = creature.InstanceId;
		}

		/// <summary>
		/// Looked up on each access and null if the manager no longer has the creature.
		/// </summary>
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
			// Only asks; IsActive is not changed.
			return Creature.IsSpecialStatusAvailable(SpecialStatusType.Stealth, phase, tile);
		}

		public void BreakStealth()
		{
			// The effects stay, so the list's next refresh sets the flag again if an effect still
			// grants Stealth on that tile and phase.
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
			// False when inactive or for a null tile, even if the position is stored; tiles are
			// matched by MapPos.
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
