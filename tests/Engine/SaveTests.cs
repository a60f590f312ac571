/*
 * Checks that a singleplayer game saved to memory after one ended turn, then torn down, loads as a
 * new game instance that resumes at the same point. The test runs once with binary false and once
 * with binary true. It compares card ids, hero positions and peril positions captured before
 * saving with those read after loading.
 */
using System.IO;
using System.Linq;
using RaldeRa.ArmelloEngine;
using Xunit;

namespace Tests.Rules
{
	public class SaveTests
	{
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ASavedGameLoadsAndContinuesWhereItWas(bool binary)
		{
			Game game = Games.Create(GameMode.Singleplayer, PlayerType.AI);
			game.Start();
			NetworkGameEvent<NetworkGameEvents.EndTurn, TurnTakerId>.SendAsAuthority(game.LocalPlayer.Id);
			var cards = game.LocalPlayer.Cards.Select(c => c.InstanceId).ToList();
			var heroes = game.Heroes.Select(h => h.MapPos).ToList();
			var perils = game.TileManager.AllPerilTiles.Select(t => t.MapPos).ToList();
			var stream = new MemoryStream();
			// Saving is a static call with no game argument, and the old game is reset afterwards,
			// so the assertions below can only pass from what went into the stream.
			Game.SaveGameToMemoryStream(stream, binary);
			game.ClearAndReset();

			// Writing leaves the stream positioned at its end, so it is rewound before loading
			// reads it.
			stream.Position = 0;
			Game loaded = Game.LoadGame(GameMode.Singleplayer, Games.Config, null, stream, binary);
			Assert.Equal(GameLoadState.Loaded, loaded.LoadState);
			// The loaded game gets its master client set, its network event sequence processing
			// begun and Continue called, in that order, before any turn is ended.
			loaded.SetMasterClientPlayerId(PlayerId.Player1, true);
			loaded.NetworkGameSequenceManager.BeginProcessing();
			loaded.Continue();
			Assert.NotSame(game, loaded);
			Assert.Equal(PhaseType.Night, loaded.TurnManager.CurrentPhase);
			Assert.Same(loaded.LocalPlayer, loaded.TurnManager.Current);
			Assert.Equal(TurnState.OnTurn, loaded.LocalPlayer.TurnState);
			Assert.Equal(cards, loaded.LocalPlayer.Cards.Select(c => c.InstanceId));
			Assert.Equal(heroes, loaded.Heroes.Select(h => h.MapPos));
			Assert.Equal(perils, loaded.TileManager.AllPerilTiles.Select(t => t.MapPos));
			Assert.Equal(49, loaded.TileManager.AllTiles.Count);
			Assert.NotNull(loaded.King);
			Assert.Equal(new[] { "QuickAITurnsOff" }, loaded.ActiveGameplayModifiers.Values.Select(o => o.AssetIdString));

			// Ending the loaded night turn moves play to day, and then exactly one stone circle
			// holds a spirit stone.
			NetworkGameEvent<NetworkGameEvents.EndTurn, TurnTakerId>.SendAsAuthority(loaded.LocalPlayer.Id);
			Assert.Equal(PhaseType.Day, loaded.TurnManager.CurrentPhase);
			Assert.Single(loaded.TileManager.TilesByType[TileType.StoneCircle], t => t.StoneCircleHasSpiritStone());
			Assert.Same(loaded.LocalPlayer, loaded.TurnManager.Current);
		}
	}
}
