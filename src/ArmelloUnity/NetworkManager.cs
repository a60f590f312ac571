using RaldeRa.UnityCommon;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// The network services of the game: the Photon matchmaking with its keep-alive on this object,
	/// the messaging over its room, and the multiplayer controller that drives matchmaking. Photon's
	/// callbacks go to this object.
	/// </summary>
	public class NetworkManager : MonoBehaviourSingleton<NetworkManager>
	{
		public NetworkMatchmaking Matchmaking { get; private set; }

		/// <summary>A second backend that follows the primary into its rooms; none with Photon alone.</summary>
		public NetworkMatchmaking MatchmakingFollow { get; private set; }

		/// <summary>The backend that handles platform invites: here the Photon matchmaking, which
		/// answers that invites are not supported.</summary>
		public NetworkMatchmaking MatchmakingInvite { get { return Matchmaking; } }

		public NetworkMatchmaking MatchmakingInviteFollow { get; private set; }

		public NetworkMessaging Messaging { get; private set; }

		public MultiplayerController MultiplayerController { get; private set; }

		public DLCService DLC { get; private set; }

		/// <summary>Only clients with the same version string meet; debug matchmaking is kept apart.</summary>
		public string GetNetworkVersionString(bool isDebug)
		{
			return App.Instance.BuildId + (isDebug ? "-debug" : string.Empty);
		}

		public override void InitSingletonInstance()
		{
			Matchmaking = gameObject.AddComponent<NetworkMatchmakingPhoton>();
			gameObject.AddComponent<NetworkServiceKeepAlive>();
			Messaging = new NetworkMessaging(Matchmaking);
			DLC = new DLCService();
			// On an object of its own: Photon's callbacks by name to this object must not reach the
			// controller's handlers of the same names, which the matchmaking's events call.
			var controllerObject = new GameObject("MultiplayerController");
			controllerObject.transform.SetParent(transform, false);
			MultiplayerController = controllerObject.AddComponent<MultiplayerController>();
			MultiplayerController.Initialize();
		}
	}
}
