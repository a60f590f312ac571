using RaldeRa.ArmelloEngine;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// The front end's hero selection: the local player is shown a hero, and confirming takes it and
	/// readies the player. In a match the master starts the hero-select timer when it is set.
	/// </summary>
	public class ChooseHeroState : BaseState
	{
		public enum DisplayState
		{
			ChooseHero,
			StartGame,
		}

		public DisplayState CurrentChooseHeroState { get; private set; }

		public override void StateEnter()
		{
			CurrentChooseHeroState = DisplayState.ChooseHero;
			MultiplayerController controller = NetworkManager.Instance.MultiplayerController;
			if (controller.IsInPlayerSelectionState)
			{
				controller.StateMachine.GetState<InPlayerSelectionState>().SendPlayerSetupCountdown();
			}
		}

		public void OnConfirmButtonPressed()
		{
			if (CurrentChooseHeroState != DisplayState.ChooseHero)
			{
				return;
			}

			PlayerSelection selection = MetaGame.Instance.PlayerSelection;
			selection.ChooseHero(Game.Instance.LocalPlayer, selection.GetDefaultHero(Game.Instance.LocalPlayer));
			CurrentChooseHeroState = DisplayState.StartGame;
			MetaGame.Instance.PlayerSetup.SendPlayerReady();
		}
	}
}
