/*
 * Gives game components shortcuts into the NetworkManager singleton's matchmaking backends and
 * multiplayer controller, plus a matchmaking-tagged trace. Each shortcut is read from the
 * singleton on every access.
 */
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
    /// <summary>
    /// Base for game components that use the network services NetworkManager holds.
    /// </summary>
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager { get { return NetworkManager.Instance; } }
        public NetworkMatchmaking Matchmaking { get { return NetworkManager.Matchmaking; } }
        public NetworkMatchmaking MatchmakingFollow { get { return NetworkManager.MatchmakingFollow; } }
        public NetworkMatchmaking MatchmakingInvite { get { return NetworkManager.MatchmakingInvite; } }
        public MultiplayerController MultiplayerController { get { return NetworkManager.MultiplayerController; } }
        /// <summary>
        /// Asks the primary matchmaking, not the follow or invite backends.
        /// </summary>
        public bool IsMasterClient { get { return Matchmaking.IsMasterClient; } }

        /// <summary>
        /// Empty virtual methods that subclasses override; calling base is harmless.
        /// </summary>
        protected virtual void Awake()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected void Trace(string format, params object[] args)
        {
            // Prefixes the runtime subclass name, so each trace line shows which component wrote
            // it.
            Log.Trace(LogTag.Matchmaking, GetType().Name + ": " + format, args);
        }
    }
}
