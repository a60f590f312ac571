/*
 * Drives the turn manager through events sent as authority, then checks turn order, day and night
 * phases, clock periods, game-flow aborts, forced turn ends, authority passing to a remote player,
 * and events held back while game start is pending. Message registrations record which turn takers
 * start and which clock periods pass. Every test that registers handlers clears its register, so
 * its callbacks stop once it is done.
 */
using System.Collections.Generic;
using System.Linq;
using RaldeRa;
using RaldeRa.ArmelloEngine;
using RaldeRa.Common;
using Xunit;

namespace Tests.Rules
{
	public class TurnTests
	{
		/// <summary>
		/// Ends a turn the way the network would, by sending the EndTurn event as authority with
		/// the turn taker's id.
		/// </summary>
		static void EndTurn(ITurnTaker turnTaker)
		{
			NetworkGameEvent<NetworkGameEvents.EndTurn, TurnTakerId>.SendAsAuthority(turnTaker.Id);
		}

		[Fact]
		public void DayAndNightTurnsRunInPriorityOrderWithTheKingsNightTurnAndDawnGuards()
		{
			Game game = Games.Create(GameMode.Singleplayer, PlayerType.AI, PlayerType.AI, PlayerType.AI);
			var started = new List<ITurnTaker>();
			var register = new MessageRegister();
			// Handlers are registered before Start, so the first day turn's start is recorded as
			// well.
			TurnManager.Message.TurnTakerStartTurn.Register(register, started.Add);
			var clock = new List<CircadianPeriod>();
			TurnManager.Message.CircadianPeriodChanged.Register(register, clock.Add);
			Player local = game.LocalPlayer;
			Player[] ai = game.AIPlayers.ToArray();
			TurnManager turns = game.TurnManager;

			game.Start();
			Assert.Equal(GameState.Play, game.State);
			Assert.Equal(PhaseType.Day, turns.CurrentPhase);
			Assert.Equal(0, game.TurnIndex);
			Assert.Same(local, turns.Current);
			Assert.Equal(TurnState.OnTurn, local.TurnState);
			Assert.Equal(GameplayState.TakingTurn, game.GameplayState);
			Assert.Equal(CircadianPeriod.SixAm, turns.CircadianPeriod);
			Assert.Equal(new[] { local }.Concat(ai), game.PlayerPrestigeRanking.Select(game.PlayerManager.GetPlayer));

			// A single EndTurn runs the three AI day turns within the call, so the clock passes
			// four periods, TenAm through EightPm, and the night opens with the local player
			// again.
			EndTurn(local);
			Assert.Equal(PhaseType.Night, turns.CurrentPhase);
			Assert.Equal(new[] { CircadianPeriod.TenAm, CircadianPeriod.TwoPm, CircadianPeriod.SixPm, CircadianPeriod.EightPm }, clock);
			// At night the king joins the turn order, after every player.
			Assert.Equal(new ITurnTaker[] { local }.Concat(ai).Append(game.King), turns.TurnTakerOrderList);
			Assert.Same(local, turns.Current);
			Assert.Equal(TurnState.OffTurn, ai[0].TurnState);

			// One world-patrol guard is removed before the night; after the night ends, the
			// world-patrol count is two again and a stone circle has a spirit stone.
			KingsGuard guard = game.KingsGuards.First(g => g.PatrolType == PatrolType.World);
			game.CreatureManager.ResetAndRemoveNPC(guard);
			Assert.False(game.TileManager.TilesByType[TileType.StoneCircle].Any(t => t.StoneCircleHasSpiritStone()));
			EndTurn(local);
			// Worked trace of started turns: local and three AIs by day, then local, three AIs and
			// the king by night, then local opening the next day. Over the night the clock runs
			// Midnight to SixAm, the turn index reaches 2 and the round index 1.
			Assert.Equal(new ITurnTaker[] { local }.Concat(ai).Append(local).Concat(ai).Append(game.King).Append(local), started);
			Assert.Equal(new[] { CircadianPeriod.Midnight, CircadianPeriod.TwoAm, CircadianPeriod.FourAm, CircadianPeriod.SixAm }, clock.Skip(4));
			Assert.Single(game.TileManager.TilesByType[TileType.StoneCircle], t => t.StoneCircleHasSpiritStone());
			Assert.Equal(PhaseType.Day, turns.CurrentPhase);
			Assert.Equal(2, game.TurnIndex);
			Assert.Equal(1, game.RoundIndex);
			Assert.Equal(2, game.KingsGuards.Count(g => g.PatrolType == PatrolType.World));
			register.Clear();
		}
	
		[Fact]
		public void AForcedTurnTakerEndsItsTurnWhenAskedToActAndAbortEndsTheCurrentGameFlow()
		{
			Game game = Games.Create(GameMode.Singleplayer, PlayerType.AI);
			game.Start();
			Player local = game.LocalPlayer;

			var aborted = new List<string>();
			// The completion callback is never called here; only the abort action added after
			// Accept runs, so the list ends up holding just "flow".
			GameFlowTransaction flow = GameFlowTransaction.Create(GameFlowTransactionType.Turn, local, () => aborted.Add("completed"));
			flow.Accept();
			flow.AppendAbortAction(() => aborted.Add("flow"));
			// A tile encounter is added by hand so the abort can be seen ending it and emptying
			// the manager's list.
			var encounter = new TileEncounter(game.GenerateInstanceId(), local.Hero, local.Hero.GetTile(), CreatureMoveType.Move, new[] { TileEncounterState.Start });
			game.TileEncounterManager.ActiveTileEncounterList.Add(encounter);
			// Abort clears the active flow and the encounters but leaves the local player current
			// and still taking its turn.
			NetworkGameEvent<NetworkGameEvents.AbortCurrentGameFlow>.SendAsAuthority();
			Assert.Equal(new[] { "flow" }, aborted);
			Assert.True(flow.Aborted && encounter.Aborted);
			Assert.Null(game.ActiveGameFlowTransaction);
			Assert.Empty(game.TileEncounterManager.ActiveTileEncounterList);
			Assert.Same(local, game.TurnManager.Current);
			Assert.Equal(GameplayState.TakingTurn, game.GameplayState);

			// Without the forced flag, PrepareToTakeAction leaves the turn alone; with the flag
			// set it clears the flag and ends the turn, moving play to night with the local player
			// on turn.
			NetworkGameEvent<NetworkGameEvents.PrepareToTakeAction>.SendAsAuthority();
			Assert.Same(local, game.TurnManager.Current);
			local.ForcedToEndTurn = true;
			NetworkGameEvent<NetworkGameEvents.PrepareToTakeAction>.SendAsAuthority();
			Assert.False(local.ForcedToEndTurn);
			Assert.Equal(PhaseType.Night, game.TurnManager.CurrentPhase);
			Assert.Equal(TurnState.OnTurn, local.TurnState);
		}

		[Fact]
		public void AuthorityPassesToARemotePlayersPeerForItsTurn()
		{
			Game game = Games.Create(GameMode.Multiplayer, PlayerType.Remote);
			Player remote = game.RemotePlayers.Single();
			var switches = new List<PlayerId>();
			var register = new MessageRegister();
			Game.Message.AuthoritySwitched.Register(register, (now, before) => switches.Add(now));
			// Priorities are set before Start, local 0 and remote 1, so the local player goes
			// first and no authority switch happens at start.
			NetworkGameEvent<NetworkGameEvents.SetPlayerTurnPriority, PlayerId, int>.SendAsAuthority(PlayerId.Player1, 0);
			NetworkGameEvent<NetworkGameEvents.SetPlayerTurnPriority, PlayerId, int>.SendAsAuthority(remote.Info.Id, 1);
			game.Start();
			Assert.Empty(switches);
			// Ending the local turn switches authority to the remote player's id: this game stops
			// being authority but stays master client, and the remote player is current but still
			// preparing its turn.
			EndTurn(game.LocalPlayer);
			register.Clear();
			Assert.Equal(new[] { remote.Info.Id }, switches);
			Assert.False(game.IsAuthority);
			Assert.True(game.IsMasterClient);
			Assert.Same(remote, game.TurnManager.Current);
			Assert.Equal(TurnState.PreparingTurn, remote.TurnState);
		}
	
		[Fact]
		public void EventsWaitInOrderWhileAViewHoldsTheGameStart()
		{
			Game game = Games.Create(GameMode.Singleplayer, PlayerType.AI);
			SimpleTransaction held = null;
			var register = new MessageRegister();
			// The Start handler accepts the transaction and keeps it, which holds the game start
			// open until Complete is called.
			Game.Message.Start.Register(register, transaction => { held = transaction; transaction.Accept(); });
			game.Start();
			register.Clear();
			// Sent while the start is held, the priority event waits: priority stays 0 and no one
			// is current.
			NetworkGameEvent<NetworkGameEvents.SetPlayerTurnPriority, PlayerId, int>.SendAsAuthority(PlayerId.Player1, 5);
			Assert.Equal(0, game.LocalPlayer.TurnPriority);
			Assert.Null(game.TurnManager.Current);

			// Completing releases the waiting event: priority becomes 5, the local player is
			// current, and the order list puts the AI player before it.
			held.Complete();
			Assert.Equal(5, game.LocalPlayer.TurnPriority);
			Assert.Same(game.LocalPlayer, game.TurnManager.Current);
			Assert.Equal(new ITurnTaker[] { game.AIPlayers.Single(), game.LocalPlayer }, game.TurnManager.TurnTakerOrderList);
		}
	}
}
