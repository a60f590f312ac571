/*
 * Every message is serialized to a string and sent as one RPC on this object's PhotonView. The
 * receiving side deserializes it, maps the Photon sender to a room player and hands both to the
 * base Receive.
 */
using RaldeRa.ArmelloEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// Carries network messages as remote procedure calls on the matchmaking's PhotonView.
	/// </summary>
	public class NetworkTransmitPhoton : NetworkTransmit
	{
		/// <summary>
		/// Must equal the PunRPC method's name, since Photon finds it by name.
		/// </summary>
		private const string MessageMethod = "RPCNetworkMessage";

		public override void Send(NetworkMessageData message, MessageTarget target)
		{
			TraceMessage("Send " + target, message);
			// All maps to AllViaServer, which also returns the message to the sender.
			PhotonTargets targets = target == MessageTarget.Others ? PhotonTargets.Others : target == MessageTarget.Master ? PhotonTargets.MasterClient : PhotonTargets.AllViaServer;
			GetComponent<PhotonView>().RPC(MessageMethod, targets, message.Serialize());
		}

		public override void SendTo(NetworkMessageData message, NetworkPlayer player)
		{
			TraceMessageTo("Send", player, message);
			// Throws unless the player is a NetworkPlayerPhoton.
			GetComponent<PhotonView>().RPC(MessageMethod, ((NetworkPlayerPhoton)player).PhotonPlayer, message.Serialize());
		}

		[PunRPC]
		private void RPCNetworkMessage(string message, PhotonMessageInfo info)
		{
			// An unknown sender yields null. The message is still dispatched, but no last message
			// id is recorded for it.
			Receive(NetworkMessageData.Deserialize(message), Matchmaking.FindPlayerById((NetworkPlayerId)info.sender.ID));
		}
	}
}
