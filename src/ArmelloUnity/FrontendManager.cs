using System;
using RaldeRa.UnityCommon;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// The "Frontend" scene's menus: their state machine, the prompt and message box, the
	/// matchmaking eye and ready panel. It goes away when another scene loads; the static flags
	/// carry what to show into the next load.
	/// </summary>
	public class FrontendManager : MonoBehaviourSingleton<FrontendManager>
	{
		public static bool ShouldShowMultiplayerEye { get; set; }
		public static bool ShowHeroSelectStateOnLoad { get; set; }
		public static bool ShowMultiplayerQueueStateOnLoad { get; set; }
		public static bool HasEverBeenLoaded { get; private set; }

		public StateMachine StateMachine { get; private set; }
		public UIPrompt Prompt { get; private set; }
		public bool MultiplayerEyeVisible { get; private set; }
		public bool GameReadyVisible { get; private set; }

		public override void InitSingletonInstance()
		{
			HasEverBeenLoaded = true;
			Prompt = new UIPrompt();
			StateMachine = gameObject.AddComponent<StateMachine>();
			StateMachine.AddState(gameObject.AddComponent<MainMenuState>());
			StateMachine.AddState(gameObject.AddComponent<MultiplayerQueueState>());
			StateMachine.AddState(gameObject.AddComponent<GameplayOptionsState>());
			HouseRulesState houseRules = gameObject.AddComponent<HouseRulesState>();
			houseRules.WarningLabel = new GameObject("HouseRulesWarning").AddComponent<UILabel>();
			houseRules.WarningLabel.transform.SetParent(transform, false);
			StateMachine.AddState(houseRules);
			StateMachine.AddState(gameObject.AddComponent<ChooseHeroState>());

			MultiplayerShowEye(ShouldShowMultiplayerEye);
			if (ShowHeroSelectStateOnLoad)
			{
				ShowHeroSelectStateOnLoad = false;
				StateMachine.ChangeState<ChooseHeroState>();
			}
			else if (ShowMultiplayerQueueStateOnLoad)
			{
				ShowMultiplayerQueueStateOnLoad = false;
				MultiplayerShowQueue();
			}
			else
			{
				// The main menu offers to continue the saved game, if there is one.
				if (!MetaGame.Instance.Savegame.GameExists())
				{
					MetaGame.Instance.Savegame.Load();
				}
				StateMachine.ChangeState<MainMenuState>();
			}
		}

		private void OnLevelWasLoaded(int level)
		{
			if (Application.loadedLevelName != "Frontend")
			{
				Destroy(gameObject);
			}
		}

		public void ShowPrompt(string text, Action onOK, Action onCancel, string okText, string cancelText)
		{
			Prompt.Show(text, okText, cancelText, onOK, onCancel);
		}

		public void ShowMessage(string text, string okText, Action onOK)
		{
			Prompt.Show(text, okText, null, onOK, null);
		}

		public void SingleplayerStartGame()
		{
			StateMachine.ChangeState<ChooseHeroState>();
		}

		public void SingleplayerContinueGame()
		{
			MetaGame.Instance.PlayerSetup.SendPlayerReady();
		}

		public void LaunchGame()
		{
			MonoBehaviourSingleton<App>.Instance.LoadLevel(MetaGame.Instance.GameLoadingScene);
		}

		public void MultiplayerShowQueue()
		{
			StateMachine.ChangeState<MultiplayerQueueState>();
		}

		public void MultiplayerLeaveQueue()
		{
			StateMachine.ChangeState<MainMenuState>();
		}

		public void MultiplayerMatchmakingComplete()
		{
			StateMachine.ChangeState<ChooseHeroState>();
		}

		public void MultiplayerShowEye(bool showEye)
		{
			MultiplayerEyeVisible = showEye;
		}

		public void MultiplayerShowGameReady()
		{
			GameReadyVisible = true;
		}

		public void MultiplayerHideGameReady()
		{
			GameReadyVisible = false;
		}
	}

	/// <summary>A prompt or message box: its text and buttons, until the player answers it.</summary>
	public class UIPrompt
	{
		private Action _onOK;
		private Action _onCancel;

		public bool IsShown { get; private set; }
		public string Text { get; private set; }
		public string OKText { get; private set; }
		public string CancelText { get; private set; }

		public void Show(string text, string okText, string cancelText, Action onOK, Action onCancel)
		{
			IsShown = true;
			Text = text;
			OKText = okText;
			CancelText = cancelText;
			_onOK = onOK;
			_onCancel = onCancel;
		}

		/// <summary>The player pressed OK (true) or Cancel (false); the box closes and its action runs.</summary>
		public void Answer(bool ok)
		{
			IsShown = false;
			Action action = ok ? _onOK : _onCancel;
			if (action != null)
			{
				action();
			}
		}
	}
}
