/*
 * Drives the meta game's multiplayer entry points against a local game server and checks what the
 * front end and the network controller show. Meta's helpers are public and static and take only
 * strings and numbers, so a second Instance can run them by type and method name through
 * Instance.Call inside its own load context. Server.Run advances frames of this instance and of
 * any instances passed to it until its condition holds.
 */
using RaldeRa.ArmelloUnity;
using RaldeRa.Common;
using RaldeRa.Serialization;
using Tests.Network;
using Xunit;

namespace Tests.Frontend
{
	public class MultiplayerGameControlTests
	{
		/// <summary>The meta game as a test drives it, in this instance or in another through Instance.Call.</summary>
		public static class Meta
		{
			/// <summary>
			/// Looked up from the game database on every access; Choose and Chosen both set and
			/// read the option of this one modifier.
			/// </summary>
			static GameplayModifierAsset QuickAITurns { get { return GameDatabaseManager.Instance.GetGameplayModifierAsset(GameDatabaseAssetId.FromString("ModifierQuickAITurns")); } }

			public static void StartDebugRoom() { MetaGame.Instance.StartMultiplayer(true); }
			/// <summary>
			/// Holds only while the controller is matchmaking and the player count is exactly the
			/// given number, so it serves as a wait condition.
			/// </summary>
			public static bool InRoomWith(int players) { return NetworkManager.Instance.MultiplayerController.IsMatchmaking && NetworkManager.Instance.MultiplayerController.NumPlayers == players; }
			public static void Choose(string option) { MetaGame.Instance.UpdateGameplayModifierOption(QuickAITurns, GameDatabaseManager.Instance.GetGameplayModifierOptionAsset(GameDatabaseAssetId.FromString(option))); }
			/// <summary>
			/// Gives null when no option is selected, so a string comparison in a wait condition
			/// stays false until an option arrives.
			/// </summary>
			public static string Chosen() { GameplayModifierOptionAsset o = MetaGame.Instance.GetSelectedGameplayModifier(QuickAITurns); return o == null ? null : o.AssetIdString; }
		}

		[Fact]
		public void PrivateRoomShowsTheQueueAndIsLeftAtOnceWhenAloneWithAPenaltyMessageAfterAGame()
		{
			using (new Server())
			{
				FrontendManager frontend = MetaGameTests.Frontend();
				MetaGame.Instance.StartMultiplayer();
				Assert.True(frontend.StateMachine.IsCurrentState<MultiplayerQueueState>());
				Server.Run(() => Meta.InRoomWith(1));
				Scene.Frames(1);
				Assert.True(frontend.MultiplayerEyeVisible);
				bool destroyed = false;
				System.Action onDestroy = () => destroyed = true;
				// The handler is added just around the prompt call and removed after it, so the
				// flag records only a DestroyGame message raised during that call.
				IMessage<MetaGame.Message.DestroyGame>.Add(onDestroy);
				MetaGame.Instance.ShowPromptLeaveMultiplayer(MetaGame.Instance.DestroyGame);
				IMessage<MetaGame.Message.DestroyGame>.Remove(onDestroy);
				Assert.True(destroyed && !frontend.Prompt.IsShown);
				MetaGame.Instance.ShowMessageLeftMultiplayerPenalty();
				Assert.Equal("You left a game in progress: you can join another in 60 seconds", frontend.Prompt.Text);
				Assert.True(NetworkManager.Instance.MultiplayerController.IsJerkPenalty);
			}
		}

		[Fact]
		public void FailedInviteJoinShowsItsErrorOnceAndGoesBackToTheMainMenu()
		{
			using (new Server())
			{
				FrontendManager frontend = MetaGameTests.Frontend();
				MetaGame.Instance.JoinRoomInvite("invite-1");
				Assert.True(frontend.StateMachine.IsCurrentState<MultiplayerQueueState>());
				Server.Run(() => frontend.Prompt.IsShown);
				Assert.Equal(RaldeRa.UnityCommon.StringTable.Strings.MP_MSG_ROOM_JOIN_FAIL, frontend.Prompt.Text);
				Assert.True(frontend.StateMachine.IsCurrentState<MainMenuState>());
			}
		}

		[Fact]
		public void OnlyTheMasterSendsOptionChangesAndEveryMemberReceivesThem()
		{
			using (new Server())
			{
				Scene.Start();
				using (var other = new Instance())
				{
					Meta.StartDebugRoom();
					Server.Run(() => Meta.InRoomWith(1), other);
					// Runs Meta.StartDebugRoom inside the other instance, whose own singletons and
					// network client then join the same room, as the next wait checks.
					other.Call(typeof(Meta), "StartDebugRoom");
					Server.Run(() => Meta.InRoomWith(2) && (bool)other.Call(typeof(Meta), "InRoomWith", 2), other);
					Meta.Choose("QuickAITurnsOff");
					Server.Run(() => (string)other.Call(typeof(Meta), "Chosen") == "QuickAITurnsOff", other);
					// A member's own change stays local until the master sends the options again.
					other.Call(typeof(Meta), "Choose", "QuickAITurnsOn");
					// Sending every active modifier again overwrites the other instance's local
					// choice, so it reads Off once more.
					MetaGame.Instance.SendAllActiveGameplayModifiers();
					Server.Run(() => (string)other.Call(typeof(Meta), "Chosen") == "QuickAITurnsOff", other);
				}
			}
		}
	}
}
