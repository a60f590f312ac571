/*
 * Coroutines that drive multiplayer unattended. Each one skips the splash screen, then checks once
 * a second until the frontend scene is up. One opens the matchmaking queue. The other joins or
 * creates a named private room, waits for it to fill, readies up, and keeps confirming the
 * hero-choice screens until the game starts. Most waits check the multiplayer state machine and
 * stop quietly on disconnect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RaldeRa.UnityCommon;
using RaldeRa.ArmelloEngine;

namespace RaldeRa.ArmelloUnity
{
	public class MultiplayerAutomation : AutomationTask
	{
		/// <summary>
		/// Read-through shortcuts that are looked up on NetworkManager each time they are accessed.
		/// </summary>
		public NetworkMatchmaking Matchmaking { get { return NetworkManager.Instance.Matchmaking; } }
		public MultiplayerController MultiplayerController { get { return NetworkManager.Instance.MultiplayerController; } }

		public IEnumerator StartMPFromLaunch()
		{
			yield return StartCoroutine(GetComponent<SplashScreenAutomation>().Skip());

			while (!MetaGame.Instance.IsInFrontendScene)
			{
				yield return new WaitForSeconds(1);
			}


			MetaGame.Instance.StartMultiplayer(false);

			MetaGame.Instance.MultiplayerShowQueue();
		}

		public IEnumerator StartPrivateRoom(string roomName)
		{
			yield return StartCoroutine(GetComponent<SplashScreenAutomation>().Skip());

			while (!MetaGame.Instance.IsInFrontendScene)
			{
				yield return new WaitForSeconds(1);
			}

			MetaGame.Instance.MultiplayerShowQueue();

			// Waits for matchmaking to start before asking for the room.
			yield return MultiplayerController.StartMatchmaking(false);

			MultiplayerController.JoinOrCreatePrivateRoom(roomName);

			// Waits until the room is entered; the coroutine ends if the connection drops.
			while (!MultiplayerController.StateMachine.IsCurrentState<InRoomState>())
			{
				if (MultiplayerController.StateMachine.IsCurrentState<DisconnectedState>())
				{
					yield break;
				}
				yield return null;
			}

			while (!MultiplayerController.IsRoomFull)
			{
				if (MultiplayerController.StateMachine.IsCurrentState<DisconnectedState>())
				{
					yield break;
				}
				yield return null;
			}

			// The player is marked ready only once the room is full.
			Matchmaking.Player.IsReady = true;

			// The wait for the hero choice below has no disconnect exit.
			while (!MultiplayerController.StateMachine.IsCurrentState<InPlayerSelectionState>())
			{
				if (MultiplayerController.StateMachine.IsCurrentState<DisconnectedState>())
				{
					yield break;
				}
				yield return null;
			}

			while (!FrontendManager.Instance.StateMachine.IsCurrentState<ChooseHeroState>())
			{
				yield return null;
			}

			ChooseHeroState chooseHeroState = FrontendManager.Instance.StateMachine.GetState<ChooseHeroState>();
			yield return new WaitForSeconds(0.5f);

			// Presses confirm, waits for the display state to change, then pauses half a second,
			// and repeats until StartGame. Example: with two screens before StartGame, confirm is
			// pressed twice.
			while (chooseHeroState.CurrentChooseHeroState != ChooseHeroState.DisplayState.StartGame)
			{
				ChooseHeroState.DisplayState state = chooseHeroState.CurrentChooseHeroState;
				chooseHeroState.OnConfirmButtonPressed();
				while (state == chooseHeroState.CurrentChooseHeroState)
				{
					yield return null;
				}

				yield return new WaitForSeconds(0.5f);
			}
		}
	}
}
