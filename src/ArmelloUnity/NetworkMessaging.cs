using RaldeRa.ArmelloEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// Sends network messages through the matchmaking's transmit and hands received ones to their
	/// handlers. Each message gets the sender's next number; a receiver records the last number it
	/// got from each peer, and from the master, which the keep-alives confirm back.
	/// </summary>
	public class NetworkMessaging
	{
		private readonly NetworkMatchmaking _matchmaking;
		private int _lastMessageId;

		public NetworkMessaging(NetworkMatchmaking matchmaking)
		{
			_matchmaking = matchmaking;
		}

		public bool IsMasterClient { get { return _matchmaking.IsMasterClient; } }

		public void Send(NetworkMessageType type, MessageTarget target, object[] arguments)
		{
			_matchmaking.Transmit.Send(Create(type, arguments), target);
		}

		public void SendTo(NetworkMessageType type, NetworkPlayerId target, object[] arguments)
		{
			NetworkPlayer player = _matchmaking.FindPlayerById(target);
			if (player == null)
			{
				Log.Trace(LogTag.Network, "NetworkMessaging: {0} not sent, no player {1} in the room", type, target);
				return;
			}
			_matchmaking.Transmit.SendTo(Create(type, arguments), player);
		}

		public void Receive(NetworkMessageData message, NetworkPlayer from)
		{
			if (from != null && !from.IsLocal)
			{
				from.LastMessageId = message.Id;
				if (from.IsMaster)
				{
					_matchmaking.Player.LastMasterMessageId = message.Id;
				}
			}
			message.MessageData.MessageType.Dispatch(message.MessageData.Arguments);
		}

		private NetworkMessageData Create(NetworkMessageType type, object[] arguments)
		{
			var message = new NetworkMessageData { Id = ++_lastMessageId, MessageData = new MessageData { MessageType = type, Arguments = arguments } };
			if (_matchmaking.IsMasterClient)
			{
				_matchmaking.Player.LastMasterMessageId = message.Id;
			}
			return message;
		}
	}
}
