using System;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>The in-game overlay: its menus' state machine, the prompt and message box, the matchmaking eye and ready panel.</summary>
	public class OverlayUI : MonoBehaviourSingleton<OverlayUI>
	{
		public static bool ShouldShowMultiplayerEye { get; set; }
		public static bool ShouldShowGameReady { get; set; }

		public StateMachine StateMachine { get; private set; }
		public UIPrompt Prompt { get; private set; }
		public bool MultiplayerEyeVisible { get; private set; }
		public bool GameReadyVisible { get; private set; }

		public override void InitSingletonInstance()
		{
			Prompt = new UIPrompt();
			StateMachine = gameObject.AddComponent<StateMachine>();
			StateMachine.AddState(gameObject.AddComponent<PauseMenuState>());
			MultiplayerEyeVisible = ShouldShowMultiplayerEye;
			GameReadyVisible = ShouldShowGameReady;
		}

		public void ShowPrompt(string text, string okText, string cancelText, Action onOK, Action onCancel)
		{
			Prompt.Show(text, okText, cancelText, onOK, onCancel);
		}

		public void ShowMessage(string text, string okText, Action onOK)
		{
			Prompt.Show(text, okText, null, onOK, null);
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
}
