using System.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa.ArmelloUnity;
using UnityEngine;
using Xunit;

namespace Tests.Frontend
{
	public class ChooseHeroTests
	{
		[Fact]
		public void SinglePlayerStartGoesThroughTheHeroChoiceIntoTheRunningGame()
		{
			Host.Program.StartSinglePlayer = true;
			FrontendManager frontend = MetaGameTests.Frontend();
			var choose = frontend.StateMachine.GetState<ChooseHeroState>();
			Assert.True(frontend.StateMachine.IsCurrentState<ChooseHeroState>());
			choose.OnConfirmButtonPressed();
			Assert.Equal(ChooseHeroState.DisplayState.StartGame, choose.CurrentChooseHeroState);
			for (int i = 0; i < 10 && Game.Instance.State != GameState.Play; i++) Scene.Frames(1);
			Assert.Equal("Game Loading", Application.loadedLevelName);
			Assert.Equal(GameState.Play, Game.Instance.State);
			Assert.Equal(4, Game.Instance.Players.Select(p => p.Hero.CreatureConfig.AssetId).Distinct().Count());
		}
	}
}
