/*
 * Checks how Game.End picks a winner and victory type. The outcome depends on who killed the King
 * and with what last combat result, on that killer's rot, on a spirit-stone killer id, or
 * otherwise on prestige. KillKing takes 100 health from the King with the killer's stats as the
 * source and sets the killer's LastCombatResult, both of which End reads.
 */
using System.Linq;
using RaldeRa;
using RaldeRa.ArmelloEngine;
using RaldeRa.Common;
using Xunit;

namespace Tests.Rules
{
	public class EndTests
	{
		static Game Started()
		{
			Game game = Games.Create(GameMode.Singleplayer, PlayerType.AI);
			game.Start();
			return game;
		}

		static void KillKing(Game game, Creature killer, CombatResult.Result killerResult)
		{
			game.King.CreatureStats.ChangeStatRelative(CreatureStatsType.Health, -100, CreatureHealthChangeSource.Combat, CreatureResourceChangeSource.None, killer.CreatureStats);
			killer.LastCombatResult = killerResult;
		}

		[Fact]
		public void EndNamesTheWinnerAndVictoryType()
		{
			Game game = Started();
			Player local = game.LocalPlayer, ai = game.AIPlayers.Single();
			bool ended = false;
			var register = new MessageRegister();
			Game.Message.End.Register(register, () => ended = true);
			// The AI kills the King while the local hero has more prestige, so the AI wins by
			// DefeatKing. The local player's record still gets MostPrestige and the same victory
			// type.
			KillKing(game, ai.Hero, CombatResult.Result.Victory);
			local.Hero.CreatureStats.ChangeStatRelative(CreatureStatsType.Prestige, 2, CreatureHealthChangeSource.None, CreatureResourceChangeSource.None, null);
			game.End();
			register.Clear();
			Assert.True(ended);
			Assert.Equal(GameState.End, game.State);
			Assert.False(game.TurnManager.Enabled);
			Assert.Same(ai, game.Winner);
			Assert.Equal(Game.VictoryType.DefeatKing, game.GameVictoryType);
			Assert.True(ai.GameplayRecord.IsWinner);
			Assert.False(local.GameplayRecord.IsWinner);
			Assert.Equal(Game.VictoryType.DefeatKing, local.GameplayRecord.VictoryType);
			Assert.Contains("MostPrestige", local.GameplayRecord.Accolades);

			game = Started();
			// Adding 3 Rot to the same killer turns the kill into a Rot victory.
			game.AIPlayers.Single().Hero.CreatureStats.ChangeStatRelative(CreatureStatsType.Rot, 3, CreatureHealthChangeSource.None, CreatureResourceChangeSource.None, null);
			KillKing(game, game.AIPlayers.Single().Hero, CombatResult.Result.Victory);
			game.End();
			Assert.Equal(Game.VictoryType.Rot, game.GameVictoryType);
			Assert.Same(game.AIPlayers.Single(), game.Winner);

			game = Started();
			// Setting only the spirit-stone killer id, with the King unharmed, gives that hero's
			// player a BanishKing win.
			game.King.SpiritStoneKillerInstanceId = game.LocalPlayer.Hero.InstanceId;
			game.End();
			Assert.Equal(Game.VictoryType.BanishKing, game.GameVictoryType);
			Assert.Same(game.LocalPlayer, game.Winner);
		}

		[Fact]
		public void WithoutAKingSlayerThePrestigeLeaderWins()
		{
			Game game = Started();
			Player ai = game.AIPlayers.Single();
			ai.Hero.CreatureStats.ChangeStatRelative(CreatureStatsType.Prestige, 1, CreatureHealthChangeSource.None, CreatureResourceChangeSource.None, null);
			Assert.Same(ai, game.PrestigeLeader);
			// A kill whose result is BothDead does not make the killer the winner; the AI wins as
			// prestige leader.
			KillKing(game, game.LocalPlayer.Hero, CombatResult.Result.BothDead);
			game.End();
			Assert.Equal(Game.VictoryType.Prestige, game.GameVictoryType);
			Assert.Same(ai, game.Winner);

			game = Started();
			// A King's Guard as the killer also falls back to prestige, and with no prestige
			// changed the local player wins.
			KillKing(game, game.KingsGuards[0], CombatResult.Result.Victory);
			game.End();
			Assert.Equal(Game.VictoryType.Prestige, game.GameVictoryType);
			Assert.Same(game.LocalPlayer, game.Winner);
		}
	}
}
