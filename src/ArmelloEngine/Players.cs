using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RaldeRa.Serialization;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>Whoever takes turns: a player, or an NPC such as the King.</summary>
	public interface ITurnTaker
	{
		TurnTakerId Id { get; }
		int TurnPriority { get; }
		TurnState TurnState { get; set; }
		bool ForcedToEndTurn { get; set; }
		bool IncreaseCircadianPeriod { get; }
		List<PhaseType> ActivePhases { get; }
		bool IgnoreFirstTurn { get; }
		Creature Creature { get; }

		void StartTurn();
		/// <summary>Ends the turn; completes the transaction when done.</summary>
		void EndTurn(SimpleTransaction endTurnTransaction);
		void PrepareToTakeAction(Action onReady);
		void TakeAction();
	}

	/// <summary>Who a player is in this match.</summary>
	public class PlayerConfig
	{
		public string Name;
		public PlayerId PlayerId;
		public NetworkPlayerId NetworkPlayerId;
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class PlayerInfo
	{
		[JsonProperty] public PlayerId Id;
		[JsonProperty] public string Name;
		/// <summary>Not saved: a loaded game gets its players' network ids from the match it is continued in.</summary>
		public NetworkPlayerId NetworkPlayerId;
		[JsonProperty] public PlayerType Type;
	}

	/// <summary>The player's choices made before the match starts.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class PreGameConfig
	{
		[JsonProperty] public GameDatabaseAssetId ChosenHeroAssetId;
		[JsonProperty] public GameDatabaseAssetId BadgeAssetId;
		/// <summary>The skin the player last chose for each hero, by hero asset id.</summary>
		[JsonProperty] public Dictionary<string, int> PreferredSkinIndices = new Dictionary<string, int>();

		public void SetPreferredSkinIndices(Dictionary<string, int> indices)
		{
			PreferredSkinIndices = new Dictionary<string, int>(indices);
		}
	}

	/// <summary>How the match went for a player.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class GameplayRecord
	{
		[JsonProperty] public bool IsWinner { get; private set; }
		[JsonProperty] public Game.VictoryType VictoryType { get; private set; }
		[JsonProperty] public List<string> Accolades { get; private set; }

		public GameplayRecord()
		{
			Accolades = new List<string>();
		}

		public void ConfigurePostGameResults(bool isWinner, Game.VictoryType victoryType)
		{
			IsWinner = isWinner;
			VictoryType = victoryType;
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public abstract class Player : ITurnTaker
	{
		[JsonProperty] public PlayerInfo Info { get; private set; }
		[JsonProperty] public PreGameConfig PreGameConfig { get; private set; }
		[JsonProperty] public GameplayRecord GameplayRecord { get; private set; }
		[JsonProperty] public int TurnPriority { get; set; }
		[JsonProperty] public TurnState TurnState { get; set; }
		[JsonProperty] public bool ForcedToEndTurn { get; set; }
		[JsonProperty] public bool CardDrawEnabled { get; set; }
		[JsonProperty] public PlayerGameState PlayerGameState { get; set; }
		[JsonProperty] private InstanceId _heroInstanceId;
		[JsonProperty] private List<InstanceId> _serializedCardInstanceIds;

		public List<Card> Cards { get; private set; }

		protected Player()
		{
			PreGameConfig = new PreGameConfig();
			GameplayRecord = new GameplayRecord();
			Cards = new List<Card>();
		}

		protected Player(PlayerConfig config) : this()
		{
			Info = new PlayerInfo { Id = config.PlayerId, Name = config.Name, NetworkPlayerId = config.NetworkPlayerId };
		}

		public TurnTakerId Id { get { return (TurnTakerId)(int)Info.Id; } }
		public Hero Hero { get { return Game.Instance.CreatureManager.GetCreatureByInstanceId(_heroInstanceId) as Hero; } }
		public Creature Creature { get { return Hero; } }
		public bool IncreaseCircadianPeriod { get { return true; } }
		public List<PhaseType> ActivePhases { get { return new List<PhaseType> { PhaseType.Day, PhaseType.Night }; } }
		public bool IgnoreFirstTurn { get { return false; } }

		public void SetHero(Hero hero)
		{
			_heroInstanceId = hero.InstanceId;
		}

		public virtual void StartTurn()
		{
			CreatureStats stats = Hero.CreatureStats;
			stats.ChangeStatRelative(CreatureStatsType.ActionPoints, stats.GetStat(CreatureStatsType.RefillActionPoints) - stats.GetStat(CreatureStatsType.ActionPoints), CreatureHealthChangeSource.None, CreatureResourceChangeSource.None, null);
			EndTurnIfLeft();
		}

		/// <summary>The authority ends a departed player's turn at once.</summary>
		public void EndTurnIfLeft()
		{
			if (PlayerGameState == PlayerGameState.Left && TurnState == TurnState.OnTurn && Game.Instance.IsAuthority)
			{
				NetworkGameEvent<NetworkGameEvents.EndTurn, TurnTakerId>.SendAsAuthority(Id);
			}
		}

		public virtual void EndTurn(SimpleTransaction endTurnTransaction)
		{
			endTurnTransaction.AcceptAndComplete();
		}

		public virtual void PrepareToTakeAction(Action onReady)
		{
			onReady();
		}

		/// <summary>A human player acts through the game's interface, so nothing is done here.</summary>
		public virtual void TakeAction()
		{
		}

		#region Cards

		public void AddCard(Card card, CardSource source, CardDisplayState displayState)
		{
			Cards.Add(card);
		}

		public void AddCards(List<Card> cards, CardSource source, CardDisplayState displayState)
		{
			foreach (Card card in cards)
			{
				AddCard(card, source, displayState);
			}
		}

		public void RemoveCard(Card card)
		{
			Cards.Remove(card);
		}

		public void DiscardCard(Card card)
		{
			Cards.Remove(card);
			Game.Instance.DeckManager.GiveDiscardedCard(card);
		}

		public void DiscardAllCards()
		{
			foreach (Card card in Cards.ToArray())
			{
				DiscardCard(card);
			}
		}

		/// <summary>The authority has every peer give this player the top card of a deck.</summary>
		public void DrawNextCardFromDeckAsAuthority(CardType cardType, CardSource source, CardDisplayState displayState)
		{
			NetworkGameEvent<NetworkGameEvents.DrawCard, PlayerId, CardType, CardSource, CardDisplayState>.SendAsAuthority(Info.Id, cardType, source, displayState);
		}

		/// <summary>The authority has every peer give this player a new temporary card.</summary>
		public void AddTemporaryCardAsAuthority(GameDatabaseAssetId cardAssetId, CardSource source, CardDisplayState displayState)
		{
			NetworkGameEvent<NetworkGameEvents.AddTemporaryCard, PlayerId, GameDatabaseAssetId, InstanceId, CardSource, CardDisplayState>.SendAsAuthority(Info.Id, cardAssetId, Game.Instance.GenerateInstanceId(), source, displayState);
		}

		#endregion

		public void OnSaveGamePreSerialize()
		{
			_serializedCardInstanceIds = Cards.Select(c => c.InstanceId).ToList();
		}

		public void OnSaveGameDeserialized()
		{
			Cards = new List<Card>();
			if (_serializedCardInstanceIds != null)
			{
				foreach (InstanceId instanceId in _serializedCardInstanceIds)
				{
					Card card = Game.Instance.DeckManager.GetCardByInstanceId(instanceId);
					if (card != null) Cards.Add(card);
				}
			}
		}

		public override string ToString()
		{
			return GetType().Name + " " + Info.Id + " (" + Info.Name + ")";
		}
	}

	/// <summary>The player on this peer.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class LocalPlayer : Player
	{
		private LocalPlayer() { }
		public LocalPlayer(PlayerConfig config) : base(config) { Info.Type = PlayerType.Local; }
	}

	/// <summary>A human player on another peer; that peer is the authority during the player's turn.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class RemotePlayer : Player
	{
		private RemotePlayer() { }
		public RemotePlayer(PlayerConfig config) : base(config) { Info.Type = PlayerType.Remote; }
	}

	/// <summary>A player the authority plays.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class AIPlayer : Player
	{
		[JsonProperty] public AILevel AILevel { get; set; }
		public AIConfig AIConfig { get; private set; }

		private AIPlayer() { }

		public AIPlayer(PlayerConfig config, AIConfig aiConfig) : base(config)
		{
			Info.Type = PlayerType.AI;
			AIConfig = aiConfig;
			if (aiConfig != null)
			{
				AILevel = aiConfig.AILevel;
			}
		}

		public override void StartTurn()
		{
			base.StartTurn();
			if (Game.Instance.IsAuthority)
			{
				NetworkGameEvent<NetworkGameEvents.PrepareToTakeAction>.SendAsAuthority();
			}
		}

		/// <summary>The AI has no moves of its own yet: it ends its turn.</summary>
		public override void TakeAction()
		{
			NetworkGameEvent<NetworkGameEvents.EndTurn, TurnTakerId>.SendAsAuthority(Id);
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class PlayerManager
	{
		[JsonProperty] public List<Player> Players { get; private set; }

		public PlayerManager()
		{
			Players = new List<Player>();
		}

		public LocalPlayer LocalPlayer { get { return Players.OfType<LocalPlayer>().FirstOrDefault(); } }
		public IEnumerable<Player> HumanPlayers { get { return Players.Where(p => !(p is AIPlayer)); } }
		public int HumanPlayerCount { get { return HumanPlayers.Count(); } }
		public List<RemotePlayer> RemotePlayers { get { return Players.OfType<RemotePlayer>().ToList(); } }
		public List<AIPlayer> AIPlayers { get { return Players.OfType<AIPlayer>().ToList(); } }

		/// <summary>The player of that id, or null.</summary>
		public Player GetPlayer(PlayerId id)
		{
			return Players.Find(p => p.Info.Id == id);
		}

		public List<Player> GetPlayersInTurnOrder()
		{
			return Players.OrderBy(p => p.TurnPriority).ToList();
		}

		/// <summary>The players by the game's prestige ranking, leader first.</summary>
		public List<Player> GetPlayersInPrestigeOrder()
		{
			return Game.Instance.PlayerPrestigeRanking.Select(GetPlayer).Where(p => p != null).ToList();
		}

		public List<Player> GetPlayersInReversePrestigeOrder()
		{
			List<Player> players = GetPlayersInPrestigeOrder();
			players.Reverse();
			return players;
		}

		public void Init()
		{
			NetworkGameEvent<NetworkGameEvents.SetPlayerTurnPriority, PlayerId, int>.RegisterCallback(OnSetPlayerTurnPriority);
			NetworkGameEvent<NetworkGameEvents.SetupPlayerHero, PlayerId, InstanceId, MapManager.Quadrant>.RegisterCallback(OnSetupPlayerHero);
			NetworkGameEvent<NetworkGameEvents.DrawCard, PlayerId, CardType, CardSource, CardDisplayState>.RegisterCallback(OnDrawCard);
			NetworkGameEvent<NetworkGameEvents.AddTemporaryCard, PlayerId, GameDatabaseAssetId, InstanceId, CardSource, CardDisplayState>.RegisterCallback(OnAddTemporaryCard);
		}

		/// <summary>Players keep no handlers of gameplay messages.</summary>
		public void InitGameplayMessageRegisters()
		{
		}

		public void Reset()
		{
			Players.Clear();
		}

		public LocalPlayer InitLocalPlayer(PlayerConfig config)
		{
			var player = new LocalPlayer(config);
			Players.Add(player);
			return player;
		}

		public RemotePlayer InitRemotePlayer(PlayerConfig config)
		{
			var player = new RemotePlayer(config);
			Players.Add(player);
			return player;
		}

		public AIPlayer InitAIPlayer(PlayerId playerId, AIConfig aiConfig)
		{
			var player = new AIPlayer(new PlayerConfig { PlayerId = playerId, Name = "AI " + (int)playerId }, aiConfig);
			Players.Add(player);
			return player;
		}

		/// <summary>
		/// A human who dropped out of the match: marked as gone. The authority stays with a program
		/// still in the game (the master client, already switched if the master left), which ends
		/// the player's turn in progress.
		/// </summary>
		public void HandlePlayerLeft(Player player)
		{
			player.PlayerGameState = PlayerGameState.Left;
			if (Game.Instance.AuthorityPlayerId == player.Info.Id)
			{
				Game.Instance.SetAuthorityPlayerId(Game.Instance.MasterClientPlayerId);
			}
			player.EndTurnIfLeft();
		}

		/// <summary>
		/// Every player takes turns from here on. Players are added by id: TurnManager finds player
		/// Player1..n at TurnTakers[id - 1], which holds only once the lower ids are in.
		/// </summary>
		public void CompleteSetup()
		{
			foreach (Player player in Players.OrderBy(p => p.Info.Id))
			{
				Game.Instance.TurnManager.AddTurnTaker(player);
			}
		}

		public void SetupInitialPlayerPrestigePositions()
		{
			Game.Instance.PlayerPrestigeRanking.Clear();
			UpdatePrestigeRanking();
		}

		/// <summary>Ranks the players by prestige, most first; ties keep their previous order, then turn order.</summary>
		public void UpdatePrestigeRanking()
		{
			List<PlayerId> ranking = Game.Instance.PlayerPrestigeRanking;
			PlayerId previousLeader = ranking.Count > 0 ? ranking[0] : PlayerId.Invalid;

			List<Player> ordered = Players
				.OrderByDescending(p => p.Hero != null ? p.Hero.CreatureStats.Prestige : 0)
				.ThenBy(p => ranking.Contains(p.Info.Id) ? ranking.IndexOf(p.Info.Id) : int.MaxValue)
				.ThenBy(p => p.TurnPriority)
				.ToList();
			ranking.Clear();
			ranking.AddRange(ordered.Select(p => p.Info.Id));

			if (ranking.Count > 0 && previousLeader != PlayerId.Invalid && ranking[0] != previousLeader)
			{
				Game.Message.NewPrestigeLeader.Send(GetPlayer(ranking[0]), LogTag.Gameplay);
			}
		}

		private void OnSetPlayerTurnPriority(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, PlayerId playerId, int priority)
		{
			GetPlayer(playerId).TurnPriority = priority;
			networkEventProcessedTransaction.AcceptAndComplete();
		}

		/// <summary>Puts the player's chosen hero on the first free starting position of the quadrant.</summary>
		private void OnSetupPlayerHero(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, PlayerId playerId, InstanceId heroInstanceId, MapManager.Quadrant quadrant)
		{
			Player player = GetPlayer(playerId);
			var heroConfig = (HeroConfig)EngineDataManager.Instance.GetCreatureConfig(player.PreGameConfig.ChosenHeroAssetId);

			Pos startPos = Pos.InvalidPos;
			foreach (Pos pos in Game.Instance.MapManager.QuadrantPosListDictionary[quadrant])
			{
				if (!Game.Instance.Creatures.Exists(c => c.MapPos == pos))
				{
					startPos = pos;
					break;
				}
			}

			var hero = new Hero(heroConfig, heroInstanceId, startPos, player);
			player.SetHero(hero);
			Game.Instance.CreatureManager.AddCreature(hero);
			hero.Setup();

			networkEventProcessedTransaction.AcceptAndComplete();
		}

		private void OnDrawCard(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, PlayerId playerId, CardType cardType, CardSource source, CardDisplayState displayState)
		{
			Card card = Game.Instance.DeckManager.DrawCard(cardType);
			if (card != null)
			{
				GetPlayer(playerId).AddCard(card, source, displayState);
			}
			networkEventProcessedTransaction.AcceptAndComplete();
		}

		private void OnAddTemporaryCard(NetworkGameEvent networkGameEvent, SimpleTransaction networkEventProcessedTransaction, PlayerId playerId, GameDatabaseAssetId cardAssetId, InstanceId cardInstanceId, CardSource source, CardDisplayState displayState)
		{
			Card card = Game.Instance.DeckManager.CreateTemporaryCard(cardAssetId, cardInstanceId);
			GetPlayer(playerId).AddCard(card, source, displayState);
			networkEventProcessedTransaction.AcceptAndComplete();
		}

		public void OnSaveGamePreSerialize()
		{
			foreach (Player player in Players)
			{
				player.OnSaveGamePreSerialize();
			}
		}

		public void OnSaveGameDeserialized()
		{
			foreach (Player player in Players)
			{
				player.OnSaveGameDeserialized();
			}
			CompleteSetup();
		}
	}

	/// <summary>Hands out the end-of-match accolades.</summary>
	public class PlayerAccoladesController
	{
		/// <summary>Each accolade goes to the player whose hero has the most of its stat (if above zero).</summary>
		public void ConfigurePlayerAccolades(List<Player> players)
		{
			var accolades = new[] { CreatureStatsType.Prestige, CreatureStatsType.Gold, CreatureStatsType.Magic, CreatureStatsType.SpiritStones, CreatureStatsType.Rot };
			foreach (Player player in players)
			{
				player.GameplayRecord.Accolades.Clear();
			}
			foreach (CreatureStatsType stat in accolades)
			{
				Player best = null;
				foreach (Player player in players)
				{
					if (player.Hero == null) continue;
					int value = player.Hero.CreatureStats.GetStat(stat);
					if (value > 0 && (best == null || value > best.Hero.CreatureStats.GetStat(stat)))
					{
						best = player;
					}
				}
				if (best != null)
				{
					best.GameplayRecord.Accolades.Add("Most" + stat);
				}
			}
		}
	}
}
