/*
 * Checks the hero selection screen in the Frontend scene. It covers the description panel, the
 * player list that lays out and clears added entries, and the stage controller that places hero
 * models and name labels for local and other players. One test launches into the hero choice and
 * then leaves for the main menu, checking that the list, the label and the model are cleared.
 */
using System.Collections.Generic;
using System.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa.ArmelloUnity;
using RaldeRa.Serialization;
using UnityEngine;
using Xunit;

namespace Tests.Frontend
{
	public class HeroSelectTests
	{
		[Fact]
		public void DescriptionAndPlayerListShowTheirTexts()
		{
			Scene.Start();
			Engine.LoadScene("Frontend");
			var description = Object.FindObjectOfType<HeroSelectDescription>();
			// The name is shown as given, while the description is a string key looked up in the
			// string table.
			description.SetNameDesc("Wolf", "HERO_WOLF_01_DESCRIPTION");
			Assert.Equal("Wolf", description.Name.text);
			Assert.Equal("Leads the wolves from the front", description.Description.text);

			var list = Object.FindObjectOfType<HeroSelectPlayerList>();
			for (int i = 0; i < 3; i++)
			{
				var entry = new GameObject("entry" + i).AddComponent<UILabel>();
				entry.text = "Player " + i;
				entry.transform.localScale = Vector3.one * 5;
				// AddItem lays entries 100 apart around zero, -100, 0 and 100 for three, and sets
				// their scale of 5 back to one.
				list.AddItem(entry.transform);
			}
			Assert.Equal(new[] { -100f, 0f, 100f }, list.HeroList.ConvertAll(t => t.localPosition.x));
			Assert.Equal(Vector3.one, list.HeroList[2].localScale);
			Assert.Equal("Player 1", list.transform.GetChild(1).GetComponent<UILabel>().text);

			list.DestroyAll();
			// Unity destroys objects at the end of a frame, so a frame is stepped before the child
			// count is checked.
			Scene.Frames(1);
			Assert.Empty(list.HeroList);
			Assert.Equal(0, list.transform.childCount);
		}

		[Fact]
		public void HeroChoiceSetsTheStageUpListsThePlayersShowsOthersChoicesAndClearsOnLeaving()
		{
			Host.Program.StartSinglePlayer = true;
			FrontendManager frontend = MetaGameTests.Frontend();
			Scene.Frames(1);
			Game game = Game.Instance;
			var stage = Object.FindObjectOfType<HeroSelectCameraController>();
			var list = Object.FindObjectOfType<HeroSelectPlayerList>();
			HeroAsset shown = GameDatabaseManager.Instance.GetAsset<HeroAsset>(MetaGame.Instance.PlayerSelection.GetDefaultHero(game.LocalPlayer));
			Assert.Equal(shown.LocalizedName, Object.FindObjectOfType<HeroSelectDescription>().Name.text);
			// The list holds the four players of the single player launch: the local player and
			// three AI players.
			Assert.Equal(4, list.HeroList.Count);
			Assert.Equal(game.LocalPlayer.Info.Name, stage.LocalPlayerNameLabel.text);
			// The local hero's model is found as the only active animator standing at the local
			// player position.
			GameObject model = Object.FindObjectsOfType<Animator>().Single(a => a.gameObject.activeSelf && a.transform.localPosition == stage.LocalPlayerPosition).gameObject;

			// When the last player chooses the same hero, the model moves to that player's slot,
			// the third other-player position.
			MetaGame.Instance.PlayerSelection.ChooseHero(game.Players.Last(), shown.AssetId);
			Assert.Equal(stage.OtherPlayer3Position, model.transform.localPosition);

			frontend.StateMachine.ChangeState<MainMenuState>();
			Scene.Frames(1);
			Assert.Empty(list.HeroList);
			Assert.False(stage.LocalPlayerNameLabel.gameObject.activeSelf);
			// Unity's overloaded == reports a destroyed object as null, so leaving destroys the
			// model.
			Assert.True(model == null);
		}

		[Fact]
		public void StagePlacesLocalAndRemoteHeroModels()
		{
			Game game = Tests.Rules.Games.Create(GameMode.Singleplayer, PlayerType.AI, PlayerType.AI, PlayerType.AI);
			Engine.LoadScene("Frontend");
			var stage = Object.FindObjectOfType<HeroSelectCameraController>();
			var heroes = new List<HeroAsset>(GameDatabaseManager.Instance.GetAssets<HeroAsset>());
			// Models are set up from every hero asset before any choice is made.
			stage.SetupModels(heroes);
			GameDatabaseAssetId wolf = heroes[0].AssetId;

			Player remote = game.Players.First(p => p != game.LocalPlayer);
			// The first other player to choose takes the first other-player slot and shows that
			// player's name.
			stage.OnHeroChosen(remote, wolf);
			var model = Object.FindObjectsOfType<Animator>().Single(a => a.gameObject.activeSelf).gameObject;
			Assert.Equal(stage.OtherPlayer1Position, model.transform.localPosition);
			Assert.True(stage.OtherPlayer1NameLabel.gameObject.activeSelf);
			Assert.Equal(remote.Info.Name, stage.OtherPlayer1NameLabel.text);

			// The local player choosing the same hero moves that same model to the local slot and
			// shows the local label.
			stage.OnHeroChosen(game.LocalPlayer, wolf);
			Assert.Equal(stage.LocalPlayerPosition, model.transform.localPosition);
			Assert.True(stage.LocalPlayerNameLabel.gameObject.activeSelf);

			// Cleared models forget the remote players, so the next remote player takes the first slot again.
			stage.SetupModels(heroes);
			Player other = game.Players.Last();
			stage.OnHeroChosen(other, heroes[0].AssetId);
			Assert.Equal(other.Info.Name, stage.OtherPlayer1NameLabel.text);
			Assert.False(stage.LocalPlayerNameLabel.gameObject.activeSelf);
		}
	}
}
