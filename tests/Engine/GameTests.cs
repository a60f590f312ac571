/*
 * Checks game setup from the database config in single-player, custom multiplayer and prologue
 * modes. It also covers gameplay options, instance-id generation per peer, master-client
 * authority, and a peer that takes over authority after the start. Games.Create runs Setup, so the
 * setup tests read the state as Setup left it. Each test collects messages through a
 * MessageRegister and clears it before asserting.
 */
using System.Collections.Generic;
using RaldeRa.Common;
using System.Linq;
using RaldeRa.ArmelloEngine;
using Xunit;

namespace Tests.Rules
{
	public class GameTests
	{
		[Fact]
		public void SetupLaysOutTheBoardDecksPlayersKingGuardsCardsAndPerils()
		{
			Game game = Games.Create(GameMode.Singleplayer, PlayerType.AI, PlayerType.AI, PlayerType.AI);

			Assert.Equal(GameState.SetupComplete, game.State);
			Assert.Equal(49, game.TileManager.AllTiles.Count);
			Assert.Equal(2, game.TileManager.TilesByType[TileType.StoneCircle].Count);
			Assert.Equal(2, game.KingsDecManager.KingsDecTierCount);
			Assert.Equal(3, game.KingsDecManager.GetPreselectedDeclarationAssetIdArray(0).Length);
			// Turn priorities run 0 to 3 in turn order, and each of the four heroes starts on its
			// own tile.
			Assert.Equal(new[] { 0, 1, 2, 3 }, game.PlayersInTurnOrder.Select(p => p.TurnPriority));
			Assert.Equal(4, game.Heroes.Select(h => h.MapPos).Distinct().Count());
			Assert.Equal(game.TileManager.KingsTile.MapPos, game.King.MapPos);
			Assert.Equal(1, game.KingsGuards.Count(g => g.PatrolType == PatrolType.Palace));
			Assert.Equal(2, game.KingsGuards.Count(g => g.PatrolType == PatrolType.World));
			// Every player starts holding exactly an Item card followed by a Spell card.
			Assert.All(game.Players, p => Assert.Equal(new[] { CardType.Item, CardType.Spell }, p.Cards.Select(c => c.Type)));
			Assert.Equal(2, game.TileManager.AllPerilTiles.Count(t => t.Peril.Card.Type == CardType.Trickery));
			Assert.Equal(2, game.TileManager.AllPerilTiles.Count(t => t.Type == TileType.Palace));
			Assert.Equal(5, game.TurnManager.TurnTakers.Count);
			Assert.True(game.CombatCardBurningEnabled && game.PerilCardBurningEnabled);

			// With a remote and an AI player in custom multiplayer, this process is still master
			// client and authority, and progression is blocked.
			game = Games.Create(GameMode.CustomMultiplayer, PlayerType.Remote, PlayerType.AI);
			Assert.True(game.IsMultiplayer && game.ProgressionBlocked && game.IsAuthority && game.IsMasterClient);
			Assert.Equal(new[] { 0, 1, 2 }, game.Players.Select(p => p.TurnPriority));
			Assert.IsType<RemotePlayer>(game.PlayerManager.GetPlayer(PlayerId.Player2));
			Assert.Equal(3, game.Heroes.Count);
		}

		[Fact]
		public void PrologueSetupTakesTheActsPresetBoardPlayersAndCreatures()
		{
			// No other players are passed here, yet Player2 exists as an Easy AI on HeroRat01 with
			// a preset board and positions, all taken from the prologue config.
			Game game = Games.Create(GameMode.Prologue);

			Assert.Equal(8, game.TileManager.AllTiles.Count);
			AIPlayer ai = Assert.IsType<AIPlayer>(game.PlayerManager.GetPlayer(PlayerId.Player2));
			Assert.Equal(AILevel.Easy, ai.AILevel);
			Assert.Equal(Games.Id("HeroRat01"), ai.Hero.AssetId);
			Assert.Equal(new Pos(6, 0), ai.Hero.MapPos);
			Assert.Equal(new Pos(0, 6), game.LocalPlayer.Hero.MapPos);
			Assert.Equal(new Pos(2, 5), game.KingsGuards.Single().MapPos);
			Assert.Empty(game.LocalPlayer.Cards);
			Assert.False(game.LocalPlayer.CardDrawEnabled);
			Assert.False(game.CombatCardBurningEnabled || game.PerilCardBurningEnabled);
			Assert.Equal(new[] { ExploreOutcomeType.Peril }, game.ExploreManager.DisallowedOutcomes);
			Assert.Equal(4, game.DeckManager.AllDecks.Sum(d => d.Count));

			var acts = new List<PrologueAct>();
			var register = new MessageRegister();
			Game.Message.StartPrologue.Register(register, acts.Add);
			Game.Message.EndPrologue.Register(register, acts.Add);
			// StartPrologue moves the game to Play, Start gives the first turn to the local player
			// by day, and EndPrologue ends the game. Both prologue messages carry Act1.
			game.StartPrologue();
			Assert.Equal(GameState.Play, game.State);
			Assert.Equal(2, game.PlayerPrestigeRanking.Count);
			game.Start();
			Assert.Same(game.LocalPlayer, game.TurnManager.Current);
			Assert.Equal(PhaseType.Day, game.TurnManager.CurrentPhase);
			game.EndPrologue();
			register.Clear();
			Assert.Equal(GameState.End, game.State);
			Assert.Equal(new[] { PrologueAct.Act1, PrologueAct.Act1 }, acts);
		}
	
		[Fact]
		public void GameplayOptionsChangeWhatTheGameReads()
		{
			Game game = Games.Create(GameMode.Singleplayer, PlayerType.AI);
			GameplayModifierEngineData quickAITurns = EngineDataManager.Instance.GetGameplayModifier(Games.Id("ModifierQuickAITurns"));
			Assert.False(game.QuickAITurnsEnabled);
			GameplayModifierOptionEngineData changed = null;
			var register = new MessageRegister();
			Game.Message.GameplayOptionChanged.Register(register, (modifier, option) => changed = option);
			// Games.Create set QuickAITurnsOff. Switching to QuickAITurnsOn raises
			// GameplayOptionChanged with the new option and makes it the single active boolean
			// modifier.
			game.ChangeGameplayOption(quickAITurns, EngineDataManager.Instance.GetGameplayModifierOption(Games.Id("QuickAITurnsOn")));
			register.Clear();
			Assert.True(game.QuickAITurnsEnabled);
			Assert.Equal("QuickAITurnsOn", changed.AssetIdString);
			Assert.Same(changed, game.GetActiveGameplayModifiersOfType<GameplayModifierBooleanEngineData>().Single());
		}

		[Fact]
		public void EachPeerGeneratesItsOwnInstanceIdsAndTheMasterClientHoldsAuthority()
		{
			Game game = Games.Create(GameMode.Singleplayer, PlayerType.AI);
			// Collects the instance ids of all tiles, creatures and deck cards. They must be
			// distinct, and each leaves remainder 1 when divided by MaxPlayers, matching Player1
			// as the local player.
			var ids = game.TileManager.AllTiles.Select(t => (int)t.InstanceId).Concat(game.Creatures.Select(c => (int)c.InstanceId))
				.Concat(game.DeckManager.AllDecks.SelectMany(d => d.AllCardIds).Select(id => (int)id)).ToList();
			Assert.Equal(ids.Count, ids.Distinct().Count());
			Assert.All(ids, id => Assert.Equal(1, id % Game.MaxPlayers));

			var switches = new List<PlayerId>();
			var register = new MessageRegister();
			Game.Message.AuthoritySwitched.Register(register, (now, before) => switches.Add(before));
			// Passing false moves the master client but not the authority. The one-argument call
			// moves authority too and raises AuthoritySwitched once, with Player1 as the previous
			// holder.
			game.SetMasterClientPlayerId(PlayerId.Player2, false);
			Assert.False(game.IsMasterClient);
			Assert.True(game.IsAuthority);
			game.SetMasterClientPlayerId(PlayerId.Player2);
			Assert.False(game.IsAuthority);
			register.Clear();
			Assert.Equal(new[] { PlayerId.Player1 }, switches);

			game.ClearAndReset();
			game = Game.Create(GameMode.Multiplayer, Games.Config, null);
			game.PlayerManager.InitLocalPlayer(new PlayerConfig { Name = "Third", PlayerId = PlayerId.Player3 });
			game.SeedInstanceIdGeneratorOnLocalPlayerId();
			// Seeded on Player3, the first two ids are 7 and 11.
			Assert.Equal(new[] { 7, 11 }, new[] { (int)game.GenerateInstanceId(), (int)game.GenerateInstanceId() });
		}

		[Fact]
		public void APeerThatBecameTheAuthorityAfterTheStartDoesNotStartTheGameAgain()
		{
			Game game = Games.Create(GameMode.Multiplayer, PlayerType.Remote, PlayerType.AI);
			int starts = 0;
			var register = new MessageRegister();
			Game.Message.Start.Register(register, t => starts++);
			// The authority's start reaches this peer, then the authority leaves and this peer takes over.
			game.SetMasterClientPlayerId(PlayerId.Player2);
			game.NetworkGameSequenceManager.Receive(new NetworkGameEvent { Name = "StartGame", Args = new object[0] });
			game.SetMasterClientPlayerId(PlayerId.Player1);
			// Loading the game scene and running two frames after taking authority back must not
			// raise Start again, so the count stays at the single start received.
			UnityEngine.Engine.LoadScene("Game Loading");
			Scene.Frames(2);
			register.Clear();
			Assert.Equal(1, starts);
			Assert.Equal(GameState.Play, game.State);
		}
	}
}
