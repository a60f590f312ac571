using System.Collections.Generic;
using System.Linq;
using RaldeRa.ArmelloEngine;

namespace RaldeRa.ArmelloUnity
{
    /// <summary>
    /// The players waiting in a room for a match: the local player, the other humans in the room,
    /// and the AI queued to fill the empty seats.
    /// </summary>
    public class PreGameQueue
    {
        public static PreGameQueue Instance { get; private set; }

        public static void Create()
        {
            Instance = new PreGameQueue();
        }

        public List<QueuedPlayer> Players { get; private set; }

        public List<QueuedPlayer> HumanPlayers { get { return Players.Where(p => p.NetworkPlayer != null).ToList(); } }

        /// <summary>The humans in the local player's friend group, the local player included.</summary>
        public List<QueuedPlayer> HumanPlayersFriendly
        {
            get { return HumanPlayers.Where(p => LocalPlayer != null && !string.IsNullOrEmpty(p.FriendGroup) && p.FriendGroup == LocalPlayer.FriendGroup).ToList(); }
        }

        public List<QueuedPlayer> HumanPlayersNotReady { get { return HumanPlayers.Where(p => !p.IsReady).ToList(); } }

        public bool IsHumanPlayersReady { get { return HumanPlayers.All(p => p.IsReady); } }

        public QueuedPlayer LocalPlayer { get { return Players.OfType<QueuedLocalPlayer>().FirstOrDefault(); } }

        private PreGameQueue()
        {
            Players = new List<QueuedPlayer>();
        }

        public void Clear()
        {
            Players.Clear();
        }

        public QueuedPlayer InitLocalPlayer(NetworkPlayer networkPlayer)
        {
            return Add(new QueuedLocalPlayer(networkPlayer));
        }

        /// <summary>Null when the player is queued already.</summary>
        public QueuedPlayer InitRemotePlayer(NetworkPlayer networkPlayer)
        {
            return Add(new QueuedRemotePlayer(networkPlayer));
        }

        public void InitAIPlayer(PlayerId playerId)
        {
            Players.Add(new QueuedAIPlayer(playerId));
        }

        public void ClearAIPlayers()
        {
            Players.RemoveAll(p => p is QueuedAIPlayer);
        }

        public QueuedPlayer GetPlayer(NetworkPlayerId id)
        {
            return HumanPlayers.FirstOrDefault(p => p.NetworkPlayer.Id == id);
        }

        public void DestroyPlayer(QueuedPlayer player)
        {
            Players.Remove(player);
        }

        private QueuedPlayer Add(QueuedPlayer player)
        {
            if (GetPlayer(player.NetworkPlayer.Id) != null)
            {
                return null;
            }
            Players.Add(player);
            return player;
        }
    }

    public abstract class QueuedPlayer
    {
        public NetworkPlayer NetworkPlayer { get; private set; }
        public bool IsReady { get; set; }
        public string FriendGroup { get; set; }

        protected QueuedPlayer(NetworkPlayer networkPlayer)
        {
            NetworkPlayer = networkPlayer;
        }
    }

    public class QueuedLocalPlayer : QueuedPlayer
    {
        public QueuedLocalPlayer(NetworkPlayer networkPlayer) : base(networkPlayer) { }
    }

    public class QueuedRemotePlayer : QueuedPlayer
    {
        public QueuedRemotePlayer(NetworkPlayer networkPlayer) : base(networkPlayer) { }
    }

    /// <summary>An AI filling a seat: always ready.</summary>
    public class QueuedAIPlayer : QueuedPlayer
    {
        public PlayerId PlayerId { get; private set; }

        public QueuedAIPlayer(PlayerId playerId) : base(null)
        {
            PlayerId = playerId;
            IsReady = true;
        }
    }
}
