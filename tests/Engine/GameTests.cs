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
			Assert.Equal(new[] { 0, 1, 2, 3 }, game.PlayersInTurnOrder.Select(p => p.TurnPriority));
			Assert.Equal(4, game.Heroes.Select(h => h.MapPos).Distinct().Count());
			Assert.Equal(game.TileManager.KingsTile.MapPos, game.King.MapPos);
			Assert.Equal(1, game.KingsGuards.Count(g => g.PatrolType == PatrolType.Palace));
			Assert.Equal(2, game.KingsGuards.Count(g => g.PatrolType == PatrolType.World));
			Assert.All(game.Players, p => Assert.Equal(new[] { CardType.Item, CardType.Spell }, p.Cards.Select(c => c.Type)));
			Assert.Equal(2, game.TileManager.AllPerilTiles.Count(t => t.Peril.Card.Type == CardType.Trickery));
			Assert.Equal(2, game.TileManager.AllPerilTiles.Count(t => t.Type == TileType.Palace));
			Assert.Equal(5, game.TurnManager.TurnTakers.Count);
			Assert.True(game.CombatCardBurningEnabled && game.PerilCardBurningEnabled);

			game = Games.Create(GameMode.Multiplayer, PlayerType.Remote, PlayerType.AI);
			Assert.True(game.IsMultiplayer && game.IsAuthority && game.IsMasterClient);
			Assert.Equal(new[] { 0, 1, 2 }, game.Players.Select(p => p.TurnPriority));
			Assert.IsType<RemotePlayer>(game.PlayerManager.GetPlayer(PlayerId.Player2));
			Assert.Equal(3, game.Heroes.Count);
		}

		[Fact]
		public void PrologueSetupTakesTheActsPresetBoardPlayersAndCreatures()
		{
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
		}
	}
}
