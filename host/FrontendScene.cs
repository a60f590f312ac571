/*
 * Builds the Frontend scene's objects in code: a manager, a background camera, a news feed, the
 * graphics and audio options, the hero-select camera stage, its description panel and its player
 * list. Objects whose components need fields set are created inactive, given named children
 * through Child and Particles, wired up, then activated.
 */
using RaldeRa.ArmelloUnity;
using UnityEngine;

namespace Host
{
	/// <summary>The objects of the "Frontend" scene.</summary>
	public static class FrontendScene
	{
		public static void Build()
		{
			new GameObject("FrontendManager").AddComponent<FrontendManager>();

			var background = new GameObject("Background Camera");
			// Kept inactive while its components are added, so none of them wakes before all three
			// are on the object.
			background.SetActive(false);
			background.AddComponent<Camera>();
			background.AddComponent<Blur>();
			background.AddComponent<FrontendBackgroundCameraPostEffects>();
			background.SetActive(true);

			new GameObject("NewsFeed").AddComponent<NewsFeed>();

			var options = new GameObject("GraphicAudioOptions");
			options.SetActive(false);
			GraphicAudioOptionsController controller = options.AddComponent<GraphicAudioOptionsController>();
			// The labels and anchors are assigned before activation, so the controller's Awake and
			// OnEnable already see them.
			controller.CurrentResolutionLabel = Child(options, "CurrentResolution").AddComponent<UILabel>();
			controller.CurrentGraphicsQualityLabel = Child(options, "CurrentGraphicsQuality").AddComponent<UILabel>();
			controller.GraphicOptionsAnchor = Child(options, "GraphicOptions");
			controller.AudioOptionsAnchor = Child(options, "AudioOptions");
			options.SetActive(true);

			var heroSelect = new GameObject("HeroSelect Camera");
			heroSelect.SetActive(false);
			heroSelect.AddComponent<Camera>();
			HeroSelectCameraController stage = heroSelect.AddComponent<HeroSelectCameraController>();
			stage.LocalPlayerNameLabel = Child(heroSelect, "LocalPlayerName").AddComponent<UILabel>();
			stage.OtherPlayer1NameLabel = Child(heroSelect, "OtherPlayer1Name").AddComponent<UILabel>();
			stage.OtherPlayer2NameLabel = Child(heroSelect, "OtherPlayer2Name").AddComponent<UILabel>();
			stage.OtherPlayer3NameLabel = Child(heroSelect, "OtherPlayer3Name").AddComponent<UILabel>();
			// Each effect is a child holding the ParticleSystemController, with its ParticleSystem
			// one level lower on a Particles child.
			stage.LocalPlayerUnselectedParticles = Particles(heroSelect, "LocalPlayerUnselected");
			stage.OtherPlayer1UnselectedParticles = Particles(heroSelect, "OtherPlayer1Unselected");
			stage.OtherPlayer2UnselectedParticles = Particles(heroSelect, "OtherPlayer2Unselected");
			stage.OtherPlayer3UnselectedParticles = Particles(heroSelect, "OtherPlayer3Unselected");
			// The local player's slot sits at the stage's origin, and the three other slots sit at
			// fixed offsets from it.
			stage.LocalPlayerPosition = new Vector3(0, 0, 0);
			stage.OtherPlayer1Position = new Vector3(-1.5f, 0, 1);
			stage.OtherPlayer2Position = new Vector3(1.5f, 0, 1);
			stage.OtherPlayer3Position = new Vector3(3, 0, 2);
			heroSelect.SetActive(true);

			var description = new GameObject("HeroSelectDescription");
			description.SetActive(false);
			HeroSelectDescription descriptionPanel = description.AddComponent<HeroSelectDescription>();
			descriptionPanel.Name = Child(description, "Name").AddComponent<UILabel>();
			descriptionPanel.Description = Child(description, "Description").AddComponent<UILabel>();
			description.SetActive(true);

			// This object is active when the component is added, so its Awake runs before
			// ItemSpacing is set.
			new GameObject("HeroSelectPlayerList").AddComponent<HeroSelectPlayerList>().ItemSpacing = 100;
		}

		private static ParticleSystemController Particles(GameObject parent, string name)
		{
			GameObject effect = Child(parent, name);
			Child(effect, "Particles").AddComponent<ParticleSystem>();
			return effect.AddComponent<ParticleSystemController>();
		}

		private static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name);
			// Passing false keeps the child's default local position, rotation and scale under the
			// parent, rather than preserving its world pose.
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
