using UnityEngine;
using RaldeRa.Cheats;
using RaldeRa.ArmelloEngine;
using RaldeRa.Serialization;
using System.Collections.Generic;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	class HeroSelectCameraController : MonoBehaviour
	{
		// Assigned via inspector
		public UILabel LocalPlayerNameLabel;
		public UILabel OtherPlayer1NameLabel;
		public UILabel OtherPlayer2NameLabel;
		public UILabel OtherPlayer3NameLabel;

		public ParticleSystemController LocalPlayerUnselectedParticles;
		public ParticleSystemController OtherPlayer1UnselectedParticles;
		public ParticleSystemController OtherPlayer2UnselectedParticles;
		public ParticleSystemController OtherPlayer3UnselectedParticles;

		public Vector3 LocalPlayerPosition = Vector3.zero;
		public Vector3 OtherPlayer1Position = Vector3.zero;
		public Vector3 OtherPlayer2Position = Vector3.zero;
		public Vector3 OtherPlayer3Position = Vector3.zero;

		/* This is a collection of models for each visible hero that are sent to this script via SetupModels
		 * This way the script can manage which models are visible and where they go */
		private Dictionary<GameDatabaseAssetId, GameObject> _allModels;

		/* This is a list of OtherPlayers for whom we have instantiated */
		private List<Player> _otherPlayers = new List<Player>();

		// These maps are used to track updates
		private Dictionary<Player, GameObject> _playerModels = new Dictionary<Player, GameObject>();
		private Dictionary<Player, UILabel> _playerNameLabels = new Dictionary<Player, UILabel>();
		private Dictionary<Player, ParticleSystemController> _playerParticleSystems = new Dictionary<Player, ParticleSystemController>();

		private void Start()
		{
			LocalPlayerNameLabel.gameObject.SetActive(false);
			OtherPlayer1NameLabel.gameObject.SetActive(false);
			OtherPlayer2NameLabel.gameObject.SetActive(false);
			OtherPlayer3NameLabel.gameObject.SetActive(false);

			LocalPlayerUnselectedParticles.StopAndClear();
			OtherPlayer1UnselectedParticles.StopAndClear();
			OtherPlayer2UnselectedParticles.StopAndClear();
			OtherPlayer3UnselectedParticles.StopAndClear();
		}

		/* Clean up the models when we leave the room. Note this is not called from destroy */
		public void ClearModels()
		{
			if (_allModels != null)
			{
				foreach (KeyValuePair<GameDatabaseAssetId, GameObject> thisModel in _allModels)
				{
					Destroy(thisModel.Value);
				}
				_allModels.Clear();
				_allModels = null;
			}

			// Hides the labels and forgets every player, remote ones included.
			SetEnabled(false);
		}

		/* When we join a room and the networked hero list has downloaded, use the hero list
		 * to create all the visible heroes for this room based on the asset ids */
		public void SetupModels(List<HeroAsset> availableHeroes)
		{
			ClearModels();
			_allModels = new Dictionary<GameDatabaseAssetId, GameObject>();

			foreach (HeroAsset thisHeroType in availableHeroes)
			{
				GameObject model = GameObject.Instantiate(thisHeroType.HeroSelectModelPrefab);
				// Turns each model to face back along the world forward axis.
				model.transform.forward = -Vector3.forward;
				model.SetActive(false);

				_allModels.Add(thisHeroType.AssetId, model);
			}
		}

		// Force a reset of the object when we leave the hero select scene
		public void SetEnabled(bool enabled)
		{
			if (!enabled)
			{
				foreach (GameObject model in _playerModels.Values)
				{
					model.SetActive(false);
				}
				_playerModels.Clear();

				_otherPlayers.Clear();

				foreach (UILabel label in _playerNameLabels.Values)
				{
					label.gameObject.SetActive(false);
				}
				_playerNameLabels.Clear();

				foreach (ParticleSystemController system in _playerParticleSystems.Values)
				{
					system.StopAndClear();
				}
				_playerParticleSystems.Clear();
			}
		}

		/* Used to clear particle systems as we exit the scene */
		public void ForceStopParticles()
		{
			LocalPlayerUnselectedParticles.StopAndClear();
			OtherPlayer1UnselectedParticles.StopAndClear();
			OtherPlayer2UnselectedParticles.StopAndClear();
			OtherPlayer3UnselectedParticles.StopAndClear();
		}

		/* Clear the current set of other players */
		public void ClearOtherPlayers()
		{
			// Disable each model and clear out the particle system for that player
			foreach (Player player in _otherPlayers)
			{
				DisableModelForPlayer(player, true);
			}

			// Clear out lists of tracked others
			_otherPlayers.Clear();
		}

		/* Play the starting state particles, only if they're not already being used */
		public void ConfigureStartingParticles()
		{
			if (!_playerParticleSystems.ContainsValue(LocalPlayerUnselectedParticles))
			{
				LocalPlayerUnselectedParticles.Play();
			}

			if (!_playerParticleSystems.ContainsValue(OtherPlayer1UnselectedParticles))
			{
				OtherPlayer1UnselectedParticles.Play();
			}

			if (!_playerParticleSystems.ContainsValue(OtherPlayer2UnselectedParticles))
			{
				OtherPlayer2UnselectedParticles.Play();
			}

			if (!_playerParticleSystems.ContainsValue(OtherPlayer3UnselectedParticles))
			{
				OtherPlayer3UnselectedParticles.Play();
			}
		}

		/* Called when either the local player or another player makes a hero selection */
		public void OnHeroChosen(Player player, GameDatabaseAssetId heroAssetId)
		{
			Vector3 newPosition = LocalPlayerPosition;
			UILabel currentLabel = LocalPlayerNameLabel;
			ParticleSystemController currentParticles = LocalPlayerUnselectedParticles;

			int newLayer = Layer.HeroSelectLocalPlayer;

			//We're setting up a remote player
			if (player != Game.Instance.LocalPlayer)
			{
				//Lookup which model we should be operating on, or create a new one for them
				int remotePlayerIndex = _otherPlayers.IndexOf(player);
				// A new remote player takes the next free slot; a fourth remote player hits the
				// default case and is not shown.
				if (remotePlayerIndex < 0)
				{
					remotePlayerIndex = _otherPlayers.Count;
					_otherPlayers.Add(player);
				}

				//Use this index to find out where to position the model and which particle and name label to use
				switch (remotePlayerIndex)
				{
					case 0:
						newPosition = OtherPlayer1Position;
						currentLabel = OtherPlayer1NameLabel;
						currentParticles = OtherPlayer1UnselectedParticles;
						newLayer = Layer.HeroSelectOtherPlayer1;
						break;

					case 1:
						newPosition = OtherPlayer2Position;
						currentLabel = OtherPlayer2NameLabel;
						currentParticles = OtherPlayer2UnselectedParticles;
						newLayer = Layer.HeroSelectOtherPlayer2;
						break;

					case 2:
						newPosition = OtherPlayer3Position;
						currentLabel = OtherPlayer3NameLabel;
						currentParticles = OtherPlayer3UnselectedParticles;
						newLayer = Layer.HeroSelectOtherPlayer3;
						break;

					default:
						Log.FatalError("Invalid other player index: {0}", remotePlayerIndex);
						return;
				}
			}

			// Disable any current model state
			DisableModelForPlayer(player);

			//If we have a valid asset id, then we select that model to use for the player
			if (heroAssetId != GameDatabaseAssetId.Invalid)
			{
				// Throws if the id was not among the heroes passed to SetupModels.
				GameObject model = _allModels[heroAssetId];

				NGUITools.SetLayer(model, newLayer);
				model.transform.localPosition = newPosition;
				model.SetActive(true);

				Light[] lights = model.GetComponentsInChildren<Light>();
				foreach (Light light in lights)
				{
					// Each light only affects its own hero layer so lighting does not reach the
					// other heroes.
					light.cullingMask = 1 << newLayer;
				}

				_playerModels[player] = model;

				currentLabel.gameObject.SetActive(true);
				_playerNameLabels[player] = currentLabel;

				currentLabel.text = MonoBehaviourSingleton<StringTable>.Instance.GetText(player.Info.Name);

				currentParticles.StopAndClear();
				_playerParticleSystems[player] = currentParticles;
			}
		}

		/* Disable visible state for any player who should not be visible */
		public void DisableModelForPlayer(Player player, bool removeFromLists = false)
		{
			GameObject model;
			if (_playerModels.TryGetValue(player, out model))
			{
				model.SetActive(false);
			}

			UILabel label;
			if (_playerNameLabels.TryGetValue(player, out label))
			{
				label.gameObject.SetActive(false);
			}

			ParticleSystemController system;
			if (_playerParticleSystems.TryGetValue(player, out system))
			{
				system.Play();
			}

			if (removeFromLists)
			{
				_playerModels.Remove(player);
				_playerNameLabels.Remove(player);
				_playerParticleSystems.Remove(player);
			}
		}

		// Internal hook up to play back hero animation
		public void PlayHeroTauntForHeroAssociatedWithPlayer(Player player)
		{
			GameObject model;
			if (_playerModels.TryGetValue(player, out model))
			{
				Animator animController = model.GetComponent<Animator>();
				// Expects an Animator on the model root with a state named taunt.
				animController.Play("taunt");
			}
		}
	}
}
