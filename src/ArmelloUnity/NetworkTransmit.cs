using RaldeRa.ArmelloEngine;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// Carries network messages between the players of the matchmaking's room.
	/// </summary>
	public abstract class NetworkTransmit : NetworkService
	{
		public abstract void Send(NetworkMessageData message, MessageTarget target);

		public abstract void SendTo(NetworkMessageData message, NetworkPlayer player);

		protected void Receive(NetworkMessageData message, NetworkPlayer from)
		{
			TraceMessageFrom("Receive", from, message);
			MonoBehaviourSingleton<NetworkManager>.Instance.Messaging.Receive(message, from);
		}
	}
}
