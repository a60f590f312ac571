/*
 * Holds the enums shared by the engine. Several of them have values used as numbers rather than
 * just names, so their order matters. TileType positions set the bits of TileTypeFlags, and
 * CreatureStatsType indexes the CreatureStats arrays, with its value count setting their length.
 * PlayerId values carry over unchanged into TurnTakerId, and SpecialStatusType values index a
 * status array. Inserting or reordering members of these enums changes those numbers.
 */
using System;

namespace RaldeRa.ArmelloEngine
{
	public enum GameState { PreGame, SetupComplete, Play, End }

	public enum GameMode { Singleplayer, CustomSingleplayer, Multiplayer, CustomMultiplayer, Prologue }

	public enum GameLoadState { Fresh, Loading, Loaded }

	public enum GameplayState { None, ChangePhaseBeginning, ChangePhaseCompleting, StartingNewPhase, StartingRound, TakingTurn, EndingTurn, ActivatingTurnTaker }

	public enum GameFlowTransactionType { None, Turn, TileEncounter, Combat, Peril, Card, KingsDeclaration }

	public enum PhaseType { Day, Night }

	/// <summary>The clock of a round; EnumSize is the number of periods.</summary>
	public enum CircadianPeriod { SixAm, TenAm, TwoPm, SixPm, EightPm, Midnight, TwoAm, FourAm, EnumSize }

	public enum TurnState { OffTurn, PreparingTurn, OnTurn }

	/// <summary>Ids 1 to 4 are the players' (the same values as PlayerId); an NPC turn taker uses its instance id.</summary>
	public enum TurnTakerId { Invalid = 0 }

	/// <summary>
	/// These numbers become turn taker ids directly, so Player3 is turn taker 3 and 0 stays
	/// Invalid.
	/// </summary>
	public enum PlayerId { Invalid = 0, Player1 = 1, Player2 = 2, Player3 = 3, Player4 = 4 }

	public enum PlayerType { Local, Remote, AI }

	/// <summary>Where a player is on the way into a match.</summary>
	public enum PlayerGameState { PreGameSetup, PreGameReady, Left }

	public enum AILevel { Easy, Normal, Hard }

	public enum PrologueAct { None, Act1, Act2, Act3, Act4 }

	public enum GameplayModifierType { GameplayOption, HouseRule }

	/// <summary>Index into the game's direct-access boolean options.</summary>
	public enum GameplayModifierBooleanType { QuickAITurns }

	/// <summary>
	/// Each value's position is its bit in TileTypeFlags. Adding or moving a member shifts the
	/// masks below it.
	/// </summary>
	public enum TileType { Plains, Forest, Mountain, Swamp, Settlement, StoneCircle, Dungeon, Palace }

	[Flags]
	public enum TileTypeFlags
	{
		None = 0,
		/// <summary>
		/// Each flag is 1 shifted by its tile type's value, for example Swamp = 8 and Palace = 128.
		/// </summary>
		Plains = 1 << TileType.Plains,
		Forest = 1 << TileType.Forest,
		Mountain = 1 << TileType.Mountain,
		Swamp = 1 << TileType.Swamp,
		Settlement = 1 << TileType.Settlement,
		StoneCircle = 1 << TileType.StoneCircle,
		Dungeon = 1 << TileType.Dungeon,
		Palace = 1 << TileType.Palace,
		/// <summary>
		/// Equals 127, all seven lower bits. Palace tiles are left out, so a search with this mask
		/// never reaches the palace.
		/// </summary>
		AnyWorldTile = Plains | Forest | Mountain | Swamp | Settlement | StoneCircle | Dungeon,
	}

	public enum TileCategory { World, Palace }

	public enum PatrolType { World, Palace }

	public enum ExploreOutcomeType { Nothing, Gold, Card, Peril }

	/// <summary>
	/// The King places start perils from Trickery and palace perils from PalacePeril.
	/// </summary>
	public enum CardType { Item, Follower, Spell, Trickery, Treasure, KingTreasure, PalacePeril }

	public enum CardAction { Equip, Instant, Peril }

	public enum CardCostType { None, Gold, Magic }

	public enum CardSource { None, Deck, Draw, Card, Stolen, Unequip }

	public enum CardDisplayState { Idle, CardDrawFocused, StolenFromPlayer, StolenToPlayer }

	public enum CardCreatureTarget { None, Self, Hero, HeroNotSelf, Creature, Tile }

	public enum CardEffectResult { None, TargetMovedOffTile, TargetForceEndTurn, TargetDied }

	public enum CardEffectType
	{
		None, Instant, StealStat, StealStatFromAllPlayers, PickPockets, StealCards, LoseCards, StealEquippedItems,
		LoseEquippedItems, LoseEquippedFollowers, StealEquippedFollowers, ForcedTeleport, ForcedRetreat, GrantTemporaryCard,
		StatusEffect, Rangers, CardPlayerStatus, Alchemist, PalacePeril, RefillHealth, CurePoison, Bounty, Reprieve,
		BurningPrayers, CallOfTheWorm, Crooks, FalseOrders, LightningStrike, MerryThieves, Moonbite, PlagueBearers, Raybeam,
		ShimmerShield, SlanderousToads, SpiritStrike, Stripped, VileOfficial,
	}

	public enum CardBurnContext { None, Combat, Peril }

	public enum ForcedTeleportTargetType { Closest, Furthest }

	public enum UnequippedCardDestination { Discarded, Kept, StolenBySelf, RetainAndDiscard }

	public enum DiceSymbol { Sword, Shield, Sun, Moon, Rot, WyldTree }

	public enum Side { Attacker, Defender }

	/// <summary>
	/// Each creature class returns exactly one of these from its Type property.
	/// </summary>
	public enum CreatureType { Hero, King, KingsGuard, Bane }

	public enum CreatureState { Idle, Move, TakingDamage, CollectingSpiritStone, Combat, BeingAffectedByCard, Dying }

	public enum CreatureMoveType { Move, Teleport }

	/// <summary>
	/// Used as indexes into the CreatureStats arrays. None holds slot 0, which ChangeStatRelative
	/// ignores, and the 13 values give arrays of length 13.
	/// </summary>
	public enum CreatureStatsType { None, Health, Body, Fight, Wits, Spirit, Magic, Gold, Prestige, Rot, SpiritStones, ActionPoints, RefillActionPoints }

	/// <summary>
	/// CreatureStats stores the latest of these on each health change, whether health goes up or
	/// down.
	/// </summary>
	public enum CreatureHealthChangeSource { None, Combat, Card, PalacePeril, DawnRot, LoadoutItem, KingsDec, Reset }

	public enum CreatureResourceChangeSource { None, CardEffect, StoneCircle, KingsDec }

	public enum CreatureStealType { Steal, Transfer }

	public enum LoadoutItemType { Amulet, Signet }

	/// <summary>Values index Creature.SpecialStatuses, so every value stays below its length (10).</summary>
	public enum SpecialStatusType { Corrupted, HigherGround, Infected, Poisoned, Stealth, Scout, Evade }

	public enum StatusEffectContext { Combat, Peril }

	public enum StatusEffectCombatRole { All, Attacker, Defender }

	public enum CombatRole { Attacker, Defender }

	public enum CombatType { HeroVsHero, HeroVsNPC, NPCVsHero, NPCVsNPC }

	public enum RollResolveType { Combat, Peril }

	public enum SettlementOwnerChangeSource { None, Capture, Terrorise, KingsDec }

	public enum ValidationCode { Success, InvalidTile, TileOccupied, TileForbidden }

	/// <summary>An accolade a hero earns at the end of a game; its text is ACCOLADE_NAME_GENDER.</summary>
	public enum AccoladeType
	{
		AllQuestsCompleted, CooperativeCardsPlayedMoreThanTwice, EquippedThreeOrMoreFollowers, EquippedThreeOrMoreTreasures,
		LeastGoldSpent, MoreThan4SettlementsHeldAtAnyPoint, MostAPSpentInStealth, MostBanesKilledInCombat, MostDeaths,
		MostGoldEarned, MostHeroesKilledInCombat, MostKingsGuardsKilledInCombat, MostRotGained, MostRotGainedFromSpells,
		MostRotGivenToOthers
	}

	public enum TileEncounterState
	{
		Start, ContinueWhenReady, DeductActionPoints, PreCombat, Combat, MoveOntoTile, UpdateStatusEffects,
		CollectSpiritStone, HandleTileEffects, EncounterSettlement, Peril, Routed, Complete,
	}
}
