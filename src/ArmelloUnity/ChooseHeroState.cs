using System.Collections.Generic;
using RaldeRa.ArmelloEngine;
using RaldeRa.Serialization;
using RaldeRa.UnityCommon;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// The front end's hero selection: the local player is shown a hero, and confirming takes it and
	/// readies the player. In a match the master starts the hero-select timer when it is set. The
	/// stage shows each player's hero in its slot, the hero on show is described, and the players are
	/// listed.
	/// </summary>
	public class ChooseHeroState : BaseState
	{
		public enum DisplayState
		{
			ChooseHero,
			StartGame,
		}

		public DisplayState CurrentChooseHeroState { get; private set; }

		private HeroSelectCameraController _stage;
		private bool _isStageToSetUp;

		public override void StateEnter()
		{
			CurrentChooseHeroState = DisplayState.ChooseHero;
			MultiplayerController controller = NetworkManager.Instance.MultiplayerController;
			if (controller.IsInPlayerSelectionState)
			{
				controller.StateMachine.GetState<InPlayerSelectionState>().SendPlayerSetupCountdown();
			}
			_isStageToSetUp = true;
		}

		public override void StateExit()
		{
			if (_stage != null)
			{
				_stage.ClearModels();
				_stage.ForceStopParticles();
				Find.SceneObject<HeroSelectPlayerList>().DestroyAll();
				_stage = null;
			}
		}

		// The stage is set up on the state's first frame, after the scene's objects have started.
		private void Update()
		{
			if (_isStageToSetUp)
			{
				_isStageToSetUp = false;
				SetupStage();
			}
		}

		private void SetupStage()
		{
			_stage = Find.SceneObject<HeroSelectCameraController>();
			_stage.SetupModels(new List<HeroAsset>(GameDatabaseManager.Instance.GetAssets<HeroAsset>()));
			_stage.ConfigureStartingParticles();

			GameDatabaseAssetId shownHero = MetaGame.Instance.PlayerSelection.GetDefaultHero(Game.Instance.LocalPlayer);
			HeroSelectPlayerList playerList = Find.SceneObject<HeroSelectPlayerList>();
			foreach (Player player in Game.Instance.Players)
			{
				UILabel item = new GameObject(player.Info.Name).AddComponent<UILabel>();
				item.text = player.Info.Name;
				playerList.AddItem(item.transform);
				_stage.OnHeroChosen(player, player == Game.Instance.LocalPlayer ? shownHero : player.PreGameConfig.ChosenHeroAssetId);
			}

			HeroAsset hero = GameDatabaseManager.Instance.GetAsset<HeroAsset>(shownHero);
			Find.SceneObject<HeroSelectDescription>().SetNameDesc(hero.LocalizedName, hero.DescriptionStringTableId);
		}

		/// <summary>A player's hero choice, here or from another player, stands in its slot on the stage.</summary>
		public void OnHeroChosen(Player player, GameDatabaseAssetId heroAssetId)
		{
			if (_stage != null)
			{
				_stage.OnHeroChosen(player, heroAssetId);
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
