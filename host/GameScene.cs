using RaldeRa.ArmelloEngine;
using RaldeRa.ArmelloUnity;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The "Game Loading" scene in place of the game's scenes, which this source lacks: the authority
	/// sets the new game up (its events reach the other peers), and every peer starts the game once
	/// its setup is complete. A saved game loaded in the front end is continued instead.
	/// </summary>
	public class GameScene : MonoBehaviour
	{
		private void Start()
		{
			if (Game.HasInstance && Game.Instance.LoadState == GameLoadState.Loaded)
			{
				Game.Instance.Continue();
			}
			if (Game.HasInstance && Game.Instance.IsAuthority && Game.Instance.State == GameState.PreGame)
			{
				Game.Instance.Setup(Random.Range(0, int.MaxValue));
			}
		}

		private void Update()
		{
			if (Game.HasInstance && Game.Instance.State == GameState.SetupComplete)
			{
				Game.Instance.Start();
			}
		}

		/// <summary>
		/// The scene's objects: this, the overlay, the map camera and the game-UI and overlay-UI
		/// cameras, and the camera manager, which takes those cameras when it comes up.
		/// </summary>
		public static void Build()
		{
			new GameObject("Game").AddComponent<GameScene>();
			new GameObject("OverlayUI").AddComponent<OverlayUI>();

			var map = new GameObject("Map Camera");
			map.tag = "MainCamera";
			map.AddComponent<Camera>();
			map.AddComponent<MapCameraController>();
			AddUICamera("Game UI Camera", Layer.GameUI);
			AddUICamera("Overlay UI Camera", Layer.OverlayUI);

			new GameObject("CameraManager").AddComponent<CameraManager>();
		}

		private static void AddUICamera(string name, int layer)
		{
			var camera = new GameObject(name);
			camera.AddComponent<Camera>().cullingMask = Layer.ToMask(layer);
			camera.AddComponent<UICamera>().eventReceiverMask = Layer.ToMask(layer);
		}
	}
}
