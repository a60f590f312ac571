/*
 * Makes a message class a network message by deriving from the base with its own argument count.
 * Each closed generic type holds one static NetworkMessageType, built from TSelf and its argument
 * types. When a message arrives, that type's callback casts the arguments back and re-sends them
 * on the local message bus, tagged Network if dispatch logging is on. Sending packs the arguments
 * into an object array and hands it to NetworkManager's Messaging with a target or a player id.
 * The variants differ in which send helpers they offer.
 */
using System;
using RaldeRa.ArmelloEngine;
using RaldeRa.Common;
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// Who a network message goes to.
	/// </summary>
	public enum MessageTarget
	{
		All,
		Others,
		/// <summary>
		/// Only the master client receives it.
		/// </summary>
		Master,
	}

	// A network message is a bus message (IMessage) that is sent to other players of the room; it
	// reaches their handlers of the same message class on a later frame. SendToAll and SendIfMaster
	// reach the sender too, SendToOthers does not.

	public abstract class NetworkMessage<TSelf> : IMessage<TSelf> where TSelf : NetworkMessage<TSelf>
	{
		/// <summary>
		/// Static fields are per closed generic type, so each message class gets its own
		/// registration. The lambda reads _type only when dispatching, after the field is set.
		/// </summary>
		private static readonly NetworkMessageType _type = new NetworkMessageType(typeof(TSelf), new Type[0], a =>
		{
			if (_type.IsDispatchLogging) Send(LogTag.Network); else Send();
		});

		public static void SendToAll() { SendTo(MessageTarget.All); }
		public static void SendToOthers() { SendTo(MessageTarget.Others); }
		/// <summary>
		/// The array's order must match the types array, because dispatch casts by position.
		/// </summary>
		public static void SendTo(MessageTarget target) { Messaging.Send(_type, target, new object[0]); }

		/// <summary>Sent to everyone, the sender included, only when the sender is the master client.</summary>
		public static void SendIfMaster()
		{
			// On other clients nothing is sent.
			if (Messaging.IsMasterClient) SendToAll();
		}

		/// <summary>
		/// Read from the NetworkManager singleton on every send.
		/// </summary>
		private static NetworkMessaging Messaging { get { return MonoBehaviourSingleton<NetworkManager>.Instance.Messaging; } }
	}

	public abstract class NetworkMessage<TSelf, T1> : IMessage<TSelf, T1> where TSelf : NetworkMessage<TSelf, T1>
	{
		private static readonly NetworkMessageType _type = new NetworkMessageType(typeof(TSelf), new[] { typeof(T1) }, a =>
		{
			// a[0] holds the single argument, cast back to T1.
			if (_type.IsDispatchLogging) Send((T1)a[0], LogTag.Network); else Send((T1)a[0]);
		});

		public static void SendToAll(T1 arg1) { SendTo(MessageTarget.All, arg1); }
		public static void SendTo(MessageTarget target, T1 arg1) { Messaging.Send(_type, target, new object[] { arg1 }); }

		/// <summary>Sent to everyone, the sender included, only when the sender is the master client.</summary>
		public static void SendIfMaster(T1 arg1)
		{
			if (Messaging.IsMasterClient) SendToAll(arg1);
		}

		private static NetworkMessaging Messaging { get { return MonoBehaviourSingleton<NetworkManager>.Instance.Messaging; } }
	}

	public abstract class NetworkMessage<TSelf, T1, T2> : IMessage<TSelf, T1, T2> where TSelf : NetworkMessage<TSelf, T1, T2>
	{
		private static readonly NetworkMessageType _type = new NetworkMessageType(typeof(TSelf), new[] { typeof(T1), typeof(T2) }, a =>
		{
			if (_type.IsDispatchLogging) Send((T1)a[0], (T2)a[1], LogTag.Network); else Send((T1)a[0], (T2)a[1]);
		});

		public static void SendToAll(T1 arg1, T2 arg2) { SendTo(MessageTarget.All, arg1, arg2); }
		public static void SendToOthers(T1 arg1, T2 arg2) { SendTo(MessageTarget.Others, arg1, arg2); }
		public static void SendTo(MessageTarget target, T1 arg1, T2 arg2) { Messaging.Send(_type, target, new object[] { arg1, arg2 }); }
		/// <summary>
		/// NetworkMessaging traces and drops the message when the id is not in the room.
		/// </summary>
		public static void SendTo(NetworkPlayerId target, T1 arg1, T2 arg2) { Messaging.SendTo(_type, target, new object[] { arg1, arg2 }); }

		private static NetworkMessaging Messaging { get { return MonoBehaviourSingleton<NetworkManager>.Instance.Messaging; } }
	}

	public abstract class NetworkMessage<TSelf, T1, T2, T3> : IMessage<TSelf, T1, T2, T3> where TSelf : NetworkMessage<TSelf, T1, T2, T3>
	{
		private static readonly NetworkMessageType _type = new NetworkMessageType(typeof(TSelf), new[] { typeof(T1), typeof(T2), typeof(T3) }, a =>
		{
			if (_type.IsDispatchLogging) Send((T1)a[0], (T2)a[1], (T3)a[2], LogTag.Network); else Send((T1)a[0], (T2)a[1], (T3)a[2]);
		});

		/// <summary>
		/// The flags live on the shared _type, so toggling one affects every send and dispatch of
		/// this message class.
		/// </summary>
		public static bool IsDispatchLoggingEnabled { get { return _type.IsDispatchLogging; } set { _type.IsDispatchLogging = value; } }
		public static bool IsNetworkLoggingEnabled { get { return _type.IsNetworkLogging; } set { _type.IsNetworkLogging = value; } }

		/// <summary>
		/// This variant has SendToMaster and SendToOthers but no SendToAll.
		/// </summary>
		public static void SendToOthers(T1 arg1, T2 arg2, T3 arg3) { SendTo(MessageTarget.Others, arg1, arg2, arg3); }
		public static void SendToMaster(T1 arg1, T2 arg2, T3 arg3) { SendTo(MessageTarget.Master, arg1, arg2, arg3); }
		public static void SendTo(MessageTarget target, T1 arg1, T2 arg2, T3 arg3) { Messaging.Send(_type, target, new object[] { arg1, arg2, arg3 }); }
		public static void SendTo(NetworkPlayerId target, T1 arg1, T2 arg2, T3 arg3) { Messaging.SendTo(_type, target, new object[] { arg1, arg2, arg3 }); }

		private static NetworkMessaging Messaging { get { return MonoBehaviourSingleton<NetworkManager>.Instance.Messaging; } }
	}
}
