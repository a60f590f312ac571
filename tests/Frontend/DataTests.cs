using System;
using System.Linq;
using RaldeRa.ArmelloUnity;
using RaldeRa.Serialization;
using UnityEngine;
using Xunit;

namespace Tests.Frontend
{
	public class DataTests
	{
		[Fact]
		public void DataComponentsGiveTheValuesTheirCallersRead()
		{
			var shake = new CameraShakeConfig();
			Assert.Equal(0f, shake.MagnitudeCurve.Evaluate(0f));
			Assert.InRange(shake.MagnitudeCurve.Evaluate(0.05f), 0.001f, 0.029f);
			Assert.Equal(0.03f, shake.MagnitudeCurve.Evaluate(0.5f), 4);
			Assert.Equal(30f, shake.FieldOfViewCurve.Evaluate(0.5f), 3);
			Assert.Equal(35f, shake.FieldOfViewCurve.Evaluate(1f), 3);

			var tile = new TileMeasurements(new Vector2(2, 1));
			Assert.Equal(new Vector3(1, 0, 0), tile.GetCornerOffset(0));
			Assert.Equal(new Vector3(0.5f, 0, -0.8660254f), tile.GetCornerOffset(1));
			Assert.Equal(new Vector3(-1, 0, 0), tile.GetCornerOffset(3));

			Scene.Start();
			Engine.LoadScene("Frontend");
			var options = UnityEngine.Object.FindObjectOfType<GraphicAudioOptionsController>();
			Assert.Equal("CurrentResolution", options.CurrentResolutionLabel.name);
			Assert.Equal("CurrentGraphicsQuality", options.CurrentGraphicsQualityLabel.name);
			Assert.Equal("GraphicOptions", options.GraphicOptionsAnchor.name);
			Assert.Equal("AudioOptions", options.AudioOptionsAnchor.name);

			HeroAsset wolf = GameDatabaseManager.Instance.GetAsset<HeroAsset>(GameDatabaseAssetId.FromString("HeroWolf01"));
			Assert.Equal("HeroWolf01", wolf.AssetIdString);
			Assert.Equal("The Wolf Captain [HeroWolf01]", wolf.AssetDisplayName);
			Assert.Same(wolf.CreatureConfig, wolf.GetEngineData().Single());

			var effect = (GameplayEffectConfig)Activator.CreateInstance(typeof(GameplayEffectConfig), true);
			effect.ParticleSystemController = new GameObject("fx").AddComponent<ParticleSystemController>();
			effect.Audio = new FMODAudioEvent();
			var copy = new GameplayEffectConfig(effect);
			Assert.Same(effect.ParticleSystemController, copy.ParticleSystemController);
			Assert.Same(effect.Audio, copy.Audio);
		}
	}
}
