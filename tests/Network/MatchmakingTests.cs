/*
 * Drives the matchmaking state machine through Peer in this instance and through Instance.Call in
 * a second copy of the program, both connected to a local Server. TwoInPrivateRooms and
 * TwoInOneRoom build the usual starting point: each copy in a private room of its own, then this
 * one joined to the other's room by its code. Server.Run advances frames only of this instance and
 * of the instances passed to it, so leaving one out stops it sending anything, which the
 * keep-alive test uses to silence a peer.
 */
using System;
using RaldeRa.ArmelloUnity;
using RaldeRa.UnityCommon;
using Xunit;

namespace Tests.Network
{
	/// <summary>The matchmaking state machine driven as the started program drives it.</summary>
	public class MatchmakingTests
	{
		/// <summary>
		/// The other copy starts first and reaches its room before this one starts; the last
		/// argument of Start is the seed, and equal seeds make both draw the same first room code.
		/// </summary>
		static Instance TwoInPrivateRooms(int seed, int otherSeed)
		{
			Scene.Start();
			var other = new Instance();
			other.Call("Start", false, true, otherSeed);
			Server.Run(() => (bool)other.Call("InRoom"), other);
			Peer.Start(false, true, seed);
			Server.Run(Peer.InRoom, other);
			// The caller owns the returned instance and disposes it with using, which leaves the
			// server and unloads its load context.
			return other;
		}

		static bool Other(Instance other, string method) { return (bool)other.Call(method); }

		[Fact]
		public void ConnectsOrReportsTheFailedAndTheLostConnection()
		{
			// The Server constructor points the client at its port, and disposing only the game
			// server leaves nothing listening there, so the connection fails.
			new Server().GameServer.Dispose();
			Scene.Start();
			Peer.Start(false, false, 1);
			Server.Run(() => Peer.Says("Error " + StringTable.Strings.MP_MSG_CONNECT_FAIL) && Peer.State() == "DisconnectedState");

			using (var server = new Server())
			{
				Peer.Start(false, false, 1);
				Server.Run(() => Peer.State() == "ConnectState" && Peer.IsConnected());
				Assert.Equal(System.Environment.UserName, Peer.Matchmaking.Player.Name);
				// Closing the server after a connection was made gives the lost-connection error
				// rather than the failed-connection one.
				server.GameServer.Dispose();
				Server.Run(() => Peer.Says("Error " + StringTable.Strings.MP_MSG_DISCONNECTED) && Peer.State() == "DisconnectedState");
			}
		}

		[Fact]
		public void MultiplayerStartedAgainAfterLeavingOpensANewRoom()
		{
			using (new Server())
			{
				Tests.Frontend.MetaGameTests.Frontend();
				MetaGame.Instance.StartMultiplayer();
				Server.Run(Peer.InRoom);
				string first = Peer.RoomName();
				// Stop takes no argument; starting multiplayer again must then open a room with a
				// different name than the first.
				Peer.Do("Stop", null);
				MetaGame.Instance.StartMultiplayer();
				Server.Run(Peer.InRoom);
				Assert.NotEqual(first, Peer.RoomName());
			}
		}

		[Fact]
		public void CreatesAPrivateRoomWithACodeAndTriesAnotherCodeOnAClash()
		{
			using (new Server())
			using (Instance other = TwoInPrivateRooms(7, 7))
			{
				// Both drew the same first code; this one drew again after the clash.
				UnityEngine.Random.seed = 7;
				// With the seed set back, this first draw repeats the code both copies drew and
				// the other kept, and the second draw repeats the code this copy ended up with.
				Assert.Equal("Code_" + other.Call("RoomCode"), CreatePrivateRoomState.GetRandomRoomNameWithCode());
				Assert.Equal("Code_" + Peer.RoomCode(), CreatePrivateRoomState.GetRandomRoomNameWithCode());
				Server.Run(() => Peer.DescribeMatch() == "Code_" + Peer.RoomCode() + " public=False/False master=True queue=Code_" + Peer.RoomCode());
				Assert.Equal("open=True public=False max=4 version=dev ai=", Peer.DescribeRoom());

				Peer.Do("CreatePrivate", "Named");
				Server.Run(() => Peer.InRoom() && Peer.RoomName() == "Named", other);
			}
		}

		[Fact]
		public void JoinsTheDebugRoomOrANamedRoomOrReportsAMissingRoom()
		{
			using (new Server())
			{
				Scene.Start();
				using (var other = new Instance())
				{
					// With true as the first argument, both copies meet in the room checked below
					// as ARMELLODEBUG.
					other.Call("Start", true, true, 1);
					Peer.Start(true, true, 1);
					Server.Run(() => Peer.InRoom() && Other(other, "InRoom") && Peer.NumPlayers() == 2, other);
					Assert.Equal("ARMELLODEBUG", Peer.RoomName());

					other.Call("Do", "JoinOrCreate", "Friends");
					Server.Run(() => Other(other, "InRoom") && (string)other.Call("RoomName") == "Friends", other);
					Peer.Do("JoinRoom", "Friends");
					Server.Run(() => Peer.InRoom() && Peer.RoomName() == "Friends" && Peer.NumPlayers() == 2, other);

					// No room has this code, so the join fails, the error is reported and
					// matchmaking ends disconnected.
					Peer.Do("JoinRoom", "Code_0000");
					Server.Run(() => Peer.Says("Error " + StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL) && Peer.State() == "DisconnectedState", other);
				}
			}
		}

		[Fact]
		public void JoinsARoomByItsCodeFromItsOwnPrivateRoomOrFromTheLobby()
		{
			using (new Server())
			using (Instance other = TwoInPrivateRooms(1, 2))
			{
				Peer.Do("JoinRoomCode", (string)other.Call("RoomCode"));
				Server.Run(() => Peer.InRoom() && Peer.NumPlayers() == 2, other);
				Assert.Equal(other.Call("RoomName"), Peer.RoomName());

				Peer.Do("JoinLobby", null);
				Server.Run(() => Peer.State() == "JoinLobbyState" && Peer.RoomName() == null, other);
				Peer.Do("JoinRoomCode", (string)other.Call("RoomCode"));
				Server.Run(() => Peer.InRoom() && Peer.NumPlayers() == 2, other);
			}
		}

		[Fact]
		public void JoinsARandomPublicRoomElseCreatesOne()
		{
			using (new Server())
			using (Instance other = TwoInPrivateRooms(1, 2))
			{
				other.Call("Do", "EnterPublic", null);
				Server.Run(() => Other(other, "InRoom") && !((string)other.Call("RoomName")).StartsWith("Code_"), other);
				// The other's room is now public, so this peer joins it instead of creating one
				// and is not its master.
				Peer.Do("EnterPublic", null);
				Server.Run(() => Peer.InRoom() && Peer.NumPlayers() == 2, other);
				Assert.Equal(other.Call("RoomName"), Peer.RoomName());
				Assert.Contains("public=True/True master=False", Peer.DescribeMatch());
			}
		}

		static Instance TwoInOneRoom()
		{
			Instance other = TwoInPrivateRooms(1, 2);
			Peer.Do("JoinRoomCode", (string)other.Call("RoomCode"));
			Server.Run(() => Peer.InRoom() && Peer.NumPlayers() == 2, other);
			return other;
		}

		[Fact]
		public void GoesPublicAndPrivateTogetherPaysThePenaltyGoesToTheLobbyAndStops()
		{
			using (new Server())
			using (Instance other = TwoInOneRoom())
			{
				other.Call("Do", "EnterPublic", null);
				Server.Run(() => Peer.DescribeMatch().Contains("public=True/True"), other);
				other.Call("Do", "LeavePublic", null);
				Server.Run(() => Peer.DescribeMatch().Contains("public=False/False") && Peer.Says("RoomPublicChanged False"), other);

				// Once the penalty is set, entering public matchmaking is refused at once, without
				// running frames, with more than fifty seconds of penalty left.
				Peer.Do("Jerk", null);
				Peer.Do("EnterPublic", null);
				Assert.True(Peer.Says("Error " + StringTable.Strings.MP_MSG_JERK));
				Assert.Equal("DisconnectedState", Peer.State());
				Assert.True(Peer.Controller.JerkPenaltyTimeRemaining > 50);

				other.Call("Do", "JoinLobby", null);
				Server.Run(() => (string)other.Call("State") == "JoinLobbyState" && other.Call("RoomName") == null, other);
				other.Call("Do", "Stop", null);
				Assert.Equal("DisconnectedState", other.Call("State"));
			}
		}

		[Fact]
		public void SharesReadyAndFriendGroupAndHandsTheRoomToAnotherWhenTheMasterLeaves()
		{
			using (new Server())
			using (Instance other = TwoInOneRoom())
			{
				string room = Peer.RoomName();
				Peer.Do("Ready", null);
				Server.Run(() => (string)other.Call("DescribeMatch") == room + " public=False/False master=True queue=" + room + ",ready " + room, other);

				// The other copy created the room and is its master; when it stops, this peer
				// becomes master and the queue shrinks to its own ready entry.
				other.Call("Do", "Stop", null);
				Server.Run(() => Peer.Says("MasterClientSwitched True") && Peer.Says("PlayerLeft"), other);
				Assert.Equal(room + " public=False/False master=True queue=ready " + room, Peer.DescribeMatch());
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void APeerSilentForFourSecondsIsTimedOutUntilItIsHeardAgain(bool keepAliveAllPeers)
		{
			// Off, this client (not the master) keeps alive with the master alone.
			NetworkServiceKeepAlive.KeepAliveAllPeers = keepAliveAllPeers;
			// Counts TimedOutChanged messages in this instance; one is expected per change, so the
			// total goes 0, 1, 2.
			int changes = 0;
			Action<NetworkPlayer> onChanged = p => changes++;
			NetworkPlayer.Message.TimedOutChanged.Add(onChanged);
			// Game time runs four times as fast in both instances, so 4 s pass in one real second.
			Peer.SetTimeScale(4);
			try
			{
				using (new Server())
				using (Instance other = TwoInOneRoom())
				{
					other.Call("SetTimeScale", 4f);
					// Two real seconds at four times speed are eight seconds of game time with
					// both copies running, and no timeout may occur in them.
					DateTime until = DateTime.UtcNow.AddSeconds(2);
					Server.Run(() => DateTime.UtcNow > until, other);
					string heard = Peer.DescribeKeepAlive();
					Assert.StartsWith("timedOut=False alive=1", heard);
					Assert.DoesNotContain("confirmedMessage=0", heard);
					Assert.Equal(0, changes);

					// The other instance stops running frames: nothing more comes from it.
					Server.Run(() => Peer.Says("TimeoutChanged True"));
					Assert.StartsWith("timedOut=True alive=0", Peer.DescribeKeepAlive());
					Assert.True(Peer.Controller.IsTimedOut);
					Assert.Equal(1, changes);
					// Passing the other instance again resumes its frames; once it is heard, the
					// timeout clears.
					Server.Run(() => Peer.Says("TimeoutChanged False"), other);
					Assert.StartsWith("timedOut=False", Peer.DescribeKeepAlive());
					Assert.Equal(2, changes);
				}
			}
			finally
			{
				// Restores the static defaults so that later tests in this process start from
				// them.
				NetworkServiceKeepAlive.KeepAliveAllPeers = true;
				Peer.SetTimeScale(1);
				NetworkPlayer.Message.TimedOutChanged.Remove(onChanged);
			}
		}

		[Fact]
		public void AControllerNoLongerHandlesMessagesOnceDestroyed()
		{
			using (new Server())
			{
				Scene.Start();
				// The second Scene.Start replaces the controller kept here, and a timeout set on
				// the new matchmaking player must show only on the new controller.
				MultiplayerController destroyed = Peer.Controller;
				Scene.Start();
				Peer.Start(false, true, 1);
				Server.Run(Peer.InRoom);
				Peer.Matchmaking.Player.IsTimedOut = true;
				Assert.True(Peer.Controller.IsTimedOut);
				Assert.False(destroyed.IsTimedOut);
			}
		}
	}
}
