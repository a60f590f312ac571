/*
 * Singleton that finds the map camera, and the NGUI cameras for the game UI and overlay UI layers,
 * when it initializes. It then switches encounter and world rendering on and off. Each switch adds
 * or removes one UI layer from both the main UI camera's culling mask and its event receiver mask,
 * which hides those widgets and stops them receiving input. It then broadcasts the new bool as a
 * message. Neither switch does anything while the map camera controller is in debug mode.
 */
using RaldeRa.Cheats;
using RaldeRa.Serialization;
using RaldeRa.UnityCommon;
using UnityEngine;
using RaldeRa.Common;

namespace RaldeRa.ArmelloUnity
{
	// Takes a reference to the unique camera controller.
	public class CameraManager : MonoBehaviourSingleton<CameraManager>
	{
		/// <summary>
		/// Message types that carry the new on/off value of each rendering switch.
		/// </summary>
		static public class Message
		{
			public class EncounterRenderingActiveChanged : IMessage<EncounterRenderingActiveChanged, bool>
			{
			}

			public class WorldRenderingActiveChanged : IMessage<WorldRenderingActiveChanged, bool>
			{
			}
		}

		public MapCameraController MapCameraController { get; private set; }
		public Camera MapCamera { get; private set; }
		public Camera MainUICamera { get; private set; }
		public UICamera MainUINGUICamera { get; private set; }
		public Camera OverlayUICamera { get; private set; }
		public UICamera OverlayUINGUICamera { get; private set; }

		/// <summary>
		/// The map camera's culling mask captured at init; it is restored when world rendering is
		/// turned back on.
		/// </summary>
		private int _mapCamCullingMask;
		private bool _encounterRenderingEnabled;
		private bool _worldRenderingEnabled;

		/// <summary>
		/// The map camera must be found before its mask is captured. Assigning true to
		/// WorldRenderingEnabled, whose field starts false, runs the setter and adds the
		/// WorldOnlyUI layer.
		/// </summary>
		public override void InitSingletonInstance()
		{
			base.InitSingletonInstance();

			MapCameraController = Find.SceneObject<MapCameraController>();
			MapCamera = MapCameraController.GetComponent<Camera>();

			MainUINGUICamera = FindUICameraForLayer(Layer.GameUI);
			MainUICamera = MainUINGUICamera.GetComponent<Camera>();

			OverlayUINGUICamera = FindUICameraForLayer(Layer.OverlayUI);
			OverlayUICamera = OverlayUINGUICamera.GetComponent<Camera>();

			_mapCamCullingMask = MapCamera.cullingMask;

			WorldRenderingEnabled = true;
		}

		/// <summary>
		/// Returns the first NGUI camera in UICamera.list whose culling mask includes the layer, or
		/// null if none does. Entries without a live camera are skipped. Example: layer 5 gives
		/// mask 32.
		/// </summary>
		public UICamera FindUICameraForLayer(int layer)
		{
			int layerMask = 1 << layer;
			for (int i = 0; i < UICamera.list.size; i++)
			{
				Camera cam = UICamera.list.buffer[i].cachedCamera;
				if (cam && (cam.cullingMask & layerMask) != 0)
					return UICamera.list.buffer[i];
			}
			return null;
		}

		public bool EncounterRenderingEnabled
		{
			get { return _encounterRenderingEnabled; }
			set
			{
				// Acts only on a real change, so setting the same value again sends no message.
				if (_encounterRenderingEnabled != value && !MapCameraController.IsDebug)
				{
					_encounterRenderingEnabled = value;

					// Dice visibility follows the encounter switch.
					MonoBehaviourSingleton<DiceController>.Instance.DiceVisible = _encounterRenderingEnabled;

					if (_encounterRenderingEnabled)
					{
						MainUICamera.cullingMask |= Layer.ToMask(Layer.EncounterUI);
						MainUINGUICamera.eventReceiverMask |= Layer.ToMask(Layer.EncounterUI);
					}
					else
					{
						MainUICamera.cullingMask &= ~Layer.ToMask(Layer.EncounterUI);
						MainUINGUICamera.eventReceiverMask &= ~Layer.ToMask(Layer.EncounterUI);
					}

					Message.EncounterRenderingActiveChanged.Send(_encounterRenderingEnabled);
				}
			}
		}

		public bool WorldRenderingEnabled
		{
			get { return _worldRenderingEnabled; }
			set
			{
				if (_worldRenderingEnabled != value && !MapCameraController.IsDebug)
				{
					_worldRenderingEnabled = value;

					if (_worldRenderingEnabled)
					{
						MainUICamera.cullingMask |= Layer.ToMask(Layer.WorldOnlyUI);
						MainUINGUICamera.eventReceiverMask |= Layer.ToMask(Layer.WorldOnlyUI);
					}
					else
					{
						MainUICamera.cullingMask &= ~Layer.ToMask(Layer.WorldOnlyUI);
						MainUINGUICamera.eventReceiverMask &= ~Layer.ToMask(Layer.WorldOnlyUI);
					}

					if (Camera.main != null)
					{
						// A culling mask of 0 renders no layers.
						Camera.main.cullingMask = _worldRenderingEnabled ? _mapCamCullingMask : 0;
					}

					Message.WorldRenderingActiveChanged.Send(_worldRenderingEnabled);
				}
			}
		}
	}
}
