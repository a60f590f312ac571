/*
 * Checks three front-end paths: skipping the splash screen reaches the Frontend scene, engine enum
 * values get localized text from the string table, and status feed lines survive a JSON round trip
 * and reappear after deserialization.
 */
using System.IO;
using Newtonsoft.Json;
using RaldeRa;
using RaldeRa.ArmelloEngine;
using RaldeRa.ArmelloUnity;
using RaldeRa.UnityCommon;
using UnityEngine;
using Xunit;
using Key = RaldeRa.UnityCommon.StringTable.ReplacementKey;

namespace Tests.Frontend
{
	public class GameControlTests
	{
		[Fact]
		public void SkippedSplashGoesOnToTheFrontend()
		{
			Scene.Start();
			var automation = new GameObject("Automation").AddComponent<SplashScreenAutomation>();
			automation.StartCoroutine(automation.Skip());
			// Scene loads take frames, so the test steps up to 10 frames until the level name
			// changes.
			for (int i = 0; i < 10 && Application.loadedLevelName != "Frontend"; i++) Scene.Frames(1);
			Assert.Equal("Frontend", Application.loadedLevelName);
		}

		[Fact]
		public void EngineValuesGetTheirTextFromTheStringTable()
		{
			Scene.Start();
			Assert.Equal("Swamp", TileType.Swamp.ToLocalizedString());
			// Accolade text depends on the gender in the hero config passed in.
			Assert.Equal("She finished every quest", AccoladeType.AllQuestsCompleted.ToLocalizedString(new HeroConfig { Gender = Gender.Female }));
			Assert.Equal("", CardCostType.None.ToLocalizedString());
		}

		[Fact]
		public void StatusFeedLinesComeBackWithASavedGame()
		{
			Scene.Start();
			var data = new StatusFeedSaveGameData();
			// A saved line holds a string id hash plus replacement arguments, pairing the player
			// key with a name.
			data.Lines.Add(new StatusFeedSavedLine(StringTable.CalculateIdHash("MP_MSG_LOBBY_PLAYER_JOINED"), new object[] { (int)Key.player, "Ann" }));
			var json = new StringWriter();
			Game.CreateJsonSerializer().Serialize(json, data);
			var loaded = Game.CreateJsonSerializer().Deserialize<StatusFeedSaveGameData>(new JsonTextReader(new StringReader(json.ToString())));
			// After OnSaveGameDeserialized, the line appears in StatusFeed with the name put into
			// the text.
			loaded.OnSaveGameDeserialized();
			Assert.Equal("Ann joined the room", StatusFeed.Instance.Lines[0]);
		}
	}
}
