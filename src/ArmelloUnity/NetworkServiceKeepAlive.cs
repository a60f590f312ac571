/*
 * Tracks whether remote players in the room are still in contact. While in a room with a master
 * and more than one player, FixedUpdate sends keep-alives about every two seconds and ages each
 * watched player's TimeSinceKeepAlive. After four seconds without contact, the player is flagged
 * as timed out. A received keep-alive resets the timer, clears the flag and records the sender's
 * reported message ids. The static KeepAliveAllPeers chooses between every client exchanging
 * keep-alives with every other and non-master clients exchanging only with the master.
 */
namespace RaldeRa.ArmelloUnity
{
    using RaldeRa.Common;
    using RaldeRa.ArmelloEngine;

    public class NetworkServiceKeepAlive : NetworkService
    {
        private class NetworkMessages
        {
            /// <summary>
            /// Payload: sender id, the sender's LastMasterMessageId, and the LastMessageId the
            /// sender holds for the receiver.
            /// </summary>
            public class KeepAlive : NetworkMessage<NetworkServiceKeepAlive.NetworkMessages.KeepAlive, RaldeRa.ArmelloEngine.NetworkPlayerId, int, int> { }
        }

        private const float KeepAliveDelay = 2.0f;
        private const float KeepAliveTimeout = 4.0f;
        
        private float accumulatedTime;
        
        public static bool EnableMessageTrace = true;
        public static bool KeepAliveAllPeers = true;
        
        public NetworkServiceKeepAlive()
        {
        }

        /// <summary>
        /// NumAlive and NumTimedOut split Matchmaking.Peers by IsTimedOut, so together they count
        /// every peer.
        /// </summary>
        public int NumAlive
        {
            get
            {
                int count = 0;
                foreach (NetworkPlayer peer in Matchmaking.Peers)
                {
                    if (!peer.IsTimedOut)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public int NumTimedOut
        {
            get
            {
                int count = 0;
                foreach (NetworkPlayer peer in Matchmaking.Peers)
                {
                    if (peer.IsTimedOut)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Logging for this message type is switched off before the handler is registered.
            NetworkMessages.KeepAlive.IsDispatchLoggingEnabled = false;
            NetworkMessages.KeepAlive.IsNetworkLoggingEnabled = false;

            NetworkMessages.KeepAlive.Add(OnKeepAlive);
        }

        protected void FixedUpdate()
        {
            if (Matchmaking.IsInRoom && Matchmaking.MasterPlayer != null && Matchmaking.Room.NumPlayers > 1)
            {
                // The check is strict, so with a 0.02 second fixed step the send comes on the step
                // that takes the total past 2.0, at about the 101st step. The total is not reset
                // when these conditions stop holding.
                accumulatedTime += UnityEngine.Time.fixedDeltaTime;
                if (accumulatedTime > KeepAliveDelay)
                {
                    accumulatedTime = 0.0f;
                    KeepAlive();
                }
                
                // Check last time contact with foreach player
                foreach (NetworkPlayer player in Matchmaking.Players)
                {
                    if (player.IsLocal) continue;
                    // With per-peer mode off, a client other than the master hears only from the
                    // master, so only the master is checked there.
                    if (!KeepAliveAllPeers && !Matchmaking.IsMasterClient && !player.IsMaster) continue;
                    player.TimeSinceKeepAlive += UnityEngine.Time.fixedDeltaTime;
                    if (player.TimeSinceKeepAlive > KeepAliveTimeout)
                    {
                        // The timer restarts, so this fires again after every further four seconds
                        // of silence. IsTimedOut sends its change message only the first time.
                        player.TimeSinceKeepAlive = 0.0f;
                        KeepAliveTimedOut(player);
                    }
                }
            }
        }

        /// <summary>
        /// Can be called outside the timer; doing so does not reset accumulatedTime.
        /// </summary>
        public void KeepAlive()
        {
            // Master client or all client mode : all messages bounced   
            if (KeepAliveAllPeers || Matchmaking.IsMasterClient)
            {
                foreach (NetworkPlayer player in Matchmaking.Players)
                {
                    if (player.IsLocal) continue;
                    
                    // Each receiver gets its own LastMessageId as held on this client.
                    NetworkMessages.KeepAlive.SendTo(player.Id, Matchmaking.Player.Id, Matchmaking.Player.LastMasterMessageId, player.LastMessageId);
                }
            }
            // Peers client mode : send keep alive from peer -> master
            else if (Matchmaking.MasterPlayer != null)
            {
                // The non-master path sends a single keep-alive, addressed to the master only.
                NetworkMessages.KeepAlive.SendToMaster(Matchmaking.Player.Id, Matchmaking.Player.LastMasterMessageId, Matchmaking.MasterPlayer.LastMessageId);
            }
        }

        private void OnKeepAlive(NetworkPlayerId fromId, int latestAuthMessageId, int latestPeerMessageId)
        {
            NetworkPlayer player = Matchmaking.FindPlayerById(fromId);
            // Keep-alives from ids not found among the players are ignored, as are any attributed
            // to the local player.
            if (player == null) return;

            if (!player.IsLocal)
            {
                if (EnableMessageTrace) Trace("Received OnKeepAlive: From={0}, LastConfirmedMasterMessageId={1}, LastConfirmedMessageId={2}", player, latestAuthMessageId, latestPeerMessageId);
                
                // The reported ids become the sender's confirmed ids on this client's copy of that
                // player.
                player.LastConfirmedMasterMessageId = latestAuthMessageId;
                player.LastConfirmedMessageId = latestPeerMessageId;
                
                player.TimeSinceKeepAlive = 0;
                player.IsTimedOut = false;
            }
        }
        public void KeepAliveTimedOut(NetworkPlayer player)
        {
            player.IsTimedOut = true;
        }
    }
}
