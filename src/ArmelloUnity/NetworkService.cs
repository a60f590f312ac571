/*
 * Base MonoBehaviour for network services. In Awake it finds the NetworkMatchmaking component on
 * the same GameObject, and it offers trace helpers that write under the network log tag. The
 * message helpers log only when the message type has network logging enabled. They prefix each
 * line with the local player and the action.
 */
namespace RaldeRa.ArmelloUnity
{
    using UnityEngine;

    public abstract class NetworkService : MonoBehaviour
    {
        private NetworkMatchmaking _matchmaking;

        public NetworkMatchmaking Matchmaking { get { return _matchmaking; } }

        protected NetworkService()
        {
        }

        /// <summary>
        /// Subclasses that override Awake must call this first, or Matchmaking stays null.
        /// </summary>
        protected virtual void Awake()
        {
            _matchmaking = GetComponent<NetworkMatchmaking>();
        }

        protected void Trace(string format, params object[] args)
        {
            // Prefixes the concrete service's class name; TraceShort logs the format unchanged.
            Log.Trace(LogTag.Network, GetType().Name + ": " + format, args);
        }

        protected void TraceShort(string format, params object[] args)
        {
            Log.Trace(LogTag.Network, format, args);
        }

        protected void TraceMessageFrom(string action, NetworkPlayer fromPlayer, RaldeRa.ArmelloEngine.NetworkMessageData ev)
        {
            if (ev.MessageData.MessageType.IsNetworkLogging)
            {
                // Pads the local player to 20 characters and the action to 12, so the lines align
                // in columns.
                Log.Trace(LogTag.Network, "{0,-20} <{1,-12}> from: {2}, {3}", Matchmaking.Player, action, fromPlayer, ev);
            }
        }

        protected void TraceMessageTo(string action, NetworkPlayer toPlayer, RaldeRa.ArmelloEngine.NetworkMessageData ev)
        {
            if (ev.MessageData.MessageType.IsNetworkLogging)
            {
                Log.Trace(LogTag.Network, "{0,-20} <{1,-12}> to: {2}, {3}", Matchmaking.Player, action, toPlayer, ev);
            }
        }

        protected void TraceMessage(string action, RaldeRa.ArmelloEngine.NetworkMessageData ev)
        {
            if (ev.MessageData.MessageType.IsNetworkLogging)
            {
                Log.Trace(LogTag.Network, "{0,-20} <{1,-12}> {2}", Matchmaking.Player, action, ev);
            }
        }

        protected void TraceMessageFromTo(string action, NetworkPlayer fromPlayer, NetworkPlayer toPlayer, RaldeRa.ArmelloEngine.NetworkMessageData ev)
        {
            if (ev.MessageData.MessageType.IsNetworkLogging)
            {
                Log.Trace(LogTag.Network, "{0,-20} <{1,-12}> from: {2}, to {3}, msg: {4}", Matchmaking.Player, action, fromPlayer, toPlayer, ev);
            }
        }
    }
}
