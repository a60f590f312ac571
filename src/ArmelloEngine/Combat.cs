using System;
using System.Collections.Generic;
using RaldeRa.Common;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>The fight in progress, if any.</summary>
	public class Combat
	{
		public static class Message
		{
			public class Start : IMessage<Start, CombatType> { }
		}

		private Creature _attacker;
		private Creature _defender;

		public void Init()
		{
			Reset();
		}

		public void Reset()
		{
			_attacker = null;
			_defender = null;
		}

		/// <summary>
		/// The attacker fights the defender: each side gets its role, its opponent and its dice, then
		/// everyone hears which kind of fight starts.
		/// </summary>
		public void Begin(Creature attacker, Creature defender)
		{
			_attacker = attacker;
			_defender = defender;
			attacker.BeginCombat(new CombatConfig { DiceRollConfig = new DiceRollConfig(), CombatRole = CombatRole.Attacker, Opponent = defender });
			defender.BeginCombat(new CombatConfig { DiceRollConfig = new DiceRollConfig(), CombatRole = CombatRole.Defender, Opponent = attacker });
			CombatType type = attacker is Hero
				? (defender is Hero ? CombatType.HeroVsHero : CombatType.HeroVsNPC)
				: (defender is Hero ? CombatType.NPCVsHero : CombatType.NPCVsNPC);
			Message.Start.Send(type, LogTag.Gameplay);
		}

		/// <summary>Both sides take their result (the attacker's as given, the defender's its opposite) and the fight's after-effects.</summary>
		public void End(CombatResult.Result attackerResult)
		{
			CombatResult.Result defenderResult = attackerResult == CombatResult.Result.Victory ? CombatResult.Result.Defeat
				: attackerResult == CombatResult.Result.Defeat ? CombatResult.Result.Victory : attackerResult;
			Creature attacker = _attacker, defender = _defender;
			attacker.LastCombatResult = attackerResult;
			defender.LastCombatResult = defenderResult;
			attacker.EndCombat(new CombatResult());
			defender.EndCombat(new CombatResult());
			Reset();
			attacker.ProcessPostCombatEffects();
			defender.ProcessPostCombatEffects();
		}

		public void Abort()
		{
			_attacker.AbortCombat();
			_defender.AbortCombat();
			Reset();
		}

		public Creature GetAttacker() { return _attacker; }
		public Creature GetDefender() { return _defender; }

		public bool IsInCombat(Creature creature)
		{
			return creature != null && (creature == _attacker || creature == _defender);
		}

		public bool LocalPlayerInCombat
		{
			get { return Game.Instance.LocalPlayer != null && IsInCombat(Game.Instance.LocalPlayer.Hero); }
		}
	}

	/// <summary>One side's part in a fight.</summary>
	public class CombatConfig
	{
		public DiceRollConfig DiceRollConfig;
		public CombatRole CombatRole;
		public Creature Opponent;
		public CreatureStatsType CombatStat;
	}

	public class CombatResult
	{
		public enum Result { None, Victory, Defeat, BothDead, Draw }
	}

	public class SymbolResolver
	{
		public enum Resolution { Hit, Miss, Block, Pierce }
	}

	/// <summary>Which symbols pierce in a roll.</summary>
	public class RollResolver
	{
		public List<DiceSymbol> PierceSymbols = new List<DiceSymbol>();

		public bool ResolvePierce(DiceSymbol symbol, RollResolveType resolveType)
		{
			return PierceSymbols.Contains(symbol);
		}
	}

	/// <summary>A dice roll in progress: the dice resolved so far, rolled or burned.</summary>
	public class DiceRollConfig
	{
		public RollResolver RollResolver { get; private set; }
		public Dictionary<InstanceId, DiceSymbol> ResolvedDice { get; private set; }
		public List<Card> BurnedCards { get; private set; }

		public DiceRollConfig()
		{
			RollResolver = new RollResolver();
			ResolvedDice = new Dictionary<InstanceId, DiceSymbol>();
			BurnedCards = new List<Card>();
		}

		/// <summary>A burned card counts as a die showing its symbol.</summary>
		public void ResolveBurnDie(Card card)
		{
			BurnedCards.Add(card);
			ResolvedDice[card.InstanceId] = card.InstanceData.Symbol;
		}

		public void ResolveDie(InstanceId dieInstanceId, bool rolled, DiceSymbol symbol, SimpleTransaction dieResolvedTransaction)
		{
			ResolvedDice[dieInstanceId] = symbol;
			dieResolvedTransaction.AcceptAndComplete();
		}
	}

	/// <summary>The dice a die launch throws, as sent to every peer.</summary>
	[Serializable]
	public class NetworkDiceLaunchInfo
	{
		public InstanceId DieInstanceId;
		public DiceSymbol Symbol;
	}

	public enum PerilChallengeResult { Passed, Failed }

	/// <summary>A creature's attempt to pass a peril: dice are rolled, cards may be burned.</summary>
	public class PerilChallenge
	{
		public Creature Creature { get; private set; }
		public DiceRollConfig DiceRollConfig { get; private set; }
		public PerilChallengeResult? Result { get; private set; }

		public PerilChallenge(Creature creature)
		{
			Creature = creature;
		}

		public bool LocalPlayerInPeril
		{
			get { return Game.Instance.LocalPlayer != null && Creature == Game.Instance.LocalPlayer.Hero; }
		}

		public void BuildDiceRollConfig(SimpleTransaction transaction)
		{
			DiceRollConfig = new DiceRollConfig();
			Creature.BeginPerilChallenge(DiceRollConfig);
			transaction.AcceptAndComplete();
		}

		public void StartCardBurning()
		{
			if (Game.Instance.PerilCardBurningEnabled)
			{
				Creature.StartCardBurning(CardBurnContext.Peril);
			}
		}

		public void RollDice()
		{
			Creature.CompleteCardBurning(CardBurnContext.Peril);
		}

		public void VisualizeResolution(SimpleTransaction transaction)
		{
			transaction.AcceptAndComplete();
		}

		public void OnResolve(SimpleTransaction transaction, PerilChallengeResult result)
		{
			Result = result;
			Creature.EndPerilChallenge();
			transaction.AcceptAndComplete();
		}
	}
}
