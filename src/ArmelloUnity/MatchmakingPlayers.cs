using RaldeRa.ArmelloEngine;
using RaldeRa.Common;
using RaldeRa.UnityCommon;
using System.Collections.Generic;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
    public class MatchmakingPlayers : NetworkBehaviour
    {
        // static string used for the photon room custom props for matchmaking queue
        const string QueueAIPlayers = "QueuedAIPlayers";

        /// <summary>
        /// The queue singleton is created in the constructor so it exists before any room callback
        /// uses PreGameQueue.Instance.
        /// </summary>
        public MatchmakingPlayers()
        {
            PreGameQueue.Create();
        }

        protected bool IsMatchmaking { get { return MultiplayerController.IsMatchmaking; } }
        /// <summary>
        /// AI in public rooms is available only in debug builds.
        /// </summary>
        public bool IsAIEnabledInPublic { get { return Debug.isDebugBuild; } }
        /// <summary>
        /// Outside debug builds, AI can only be recruited in non-public rooms.
        /// </summary>
        public bool IsAIEnabled { get { return IsAIEnabledInPublic || !MultiplayerController.IsPublic; } }

        public void LeaveRoom()
        {
            PreGameQueue.Instance.Clear();
        }

        public bool IsMatchWithFriends()
        {
            // A friends match needs the local player to have joined privately and more than one
            // human, with more than one of them in the friendly set.
            return !Matchmaking.Player.IsJoinedPublic && PreGameQueue.Instance.HumanPlayers.Count > 1 && PreGameQueue.Instance.HumanPlayersFriendly.Count > 1;
        }

        public void OnRemotePlayerConnected(NetworkPlayer player)
        {
            if (IsMatchmaking)
            {
                Log.Trace(LogTag.Matchmaking, "OnRemotePlayerConnected: {0}", player);

                // Perform a dictionary lookup to add this player into the queue.
                PreGameQueue.Instance.InitRemotePlayer(player);

                // add new player message
                MultiplayerController.Chat.AddLocalMessage(string.Empty, MonoBehaviourSingleton<StringTable>.Instance.FormatLineReplacement(StringTable.Strings.MP_MSG_LOBBY_PLAYER_JOINED, StringTable.ReplacementKey.player, player.Name));
            }
        }

        public void OnRemotePlayerDisconnected(NetworkPlayer networkPlayer)
        {
            if (IsMatchmaking)
            {
                Log.Trace(LogTag.Matchmaking, "HandlePlayerDisconnected: {0}", networkPlayer);
                Log.Trace(LogTag.Matchmaking, "HandlePlayerDisconnected: Photon Network Statistics: {0}", Matchmaking.NetworkStatisticsToString());

                // Check to see if we know the player AND that the player hasn't been fully registered (their queue state may still be pending).
                QueuedPlayer player = PreGameQueue.Instance.GetPlayer(networkPlayer.Id);
                // If a lookup or destroy here fails, the second lookup below still removes the
                // player.
                if (player != null)
                {
                    string playerName = player.NetworkPlayer.Name;
                    PreGameQueue.Instance.DestroyPlayer(player);

                    // add message that the player leave the game 
                    MultiplayerController.Chat.AddLocalMessage(string.Empty, MonoBehaviourSingleton<StringTable>.Instance.FormatLineReplacement(StringTable.Strings.MP_MSG_LOBBY_PLAYER_LEFT, StringTable.ReplacementKey.player, playerName));
                }
            }

            // Check to see if we know of the player already at all (whether or not they're in the match).
            QueuedPlayer queuedPlayer = PreGameQueue.Instance.GetPlayer(networkPlayer.Id);
            // This runs even outside matchmaking, so stale queue entries never outlive the
            // connection.
            if (queuedPlayer != null)
            {
                // Since the player has left, we no longer need to keep track of them.
                PreGameQueue.Instance.DestroyPlayer(queuedPlayer);
            }
        }

        public void OnMasterPlayerSwitched(NetworkPlayer newMaster)
        {
            if (IsMatchmaking)
            {
                Log.Trace(LogTag.Matchmaking, "The old masterclient left, we have a new masterclient: {0}", newMaster);

                // Tell chat about the new room master
                QueuedPlayer player = PreGameQueue.Instance.GetPlayer(newMaster.Id);
                if (player != null)
                {
                    // new rule - setup new master of current room
                    MultiplayerController.Chat.AddLocalMessage(string.Empty, MonoBehaviourSingleton<StringTable>.Instance.FormatLineReplacement(StringTable.Strings.MP_MSG_LOBBY_PLAYER_GAINED_ROOM_CONTROL, StringTable.ReplacementKey.player, player.NetworkPlayer.Name));
                }
            }
        }

        public void OnCreatedRoom()
        {
            if (IsMatchmaking)
            {
                PreGameQueue.Instance.Clear();
                Matchmaking.Player.IsReady = false;
            }
        }

        /// <summary>
        /// The queue and ready flag are reset on every join, even outside matchmaking, so nothing
        /// carries over from an earlier room.
        /// </summary>
        public void OnJoinedRoom()
        {
            PreGameQueue.Instance.Clear();
            Matchmaking.Player.IsReady = false;

            if (IsMatchmaking)
            {
                Log.Trace(LogTag.Matchmaking, "HandleJoinedRoom. Player.ID: {0}, IsMasterClient: {1}", Matchmaking.Player.Id, IsMasterClient);

                PreGameQueue.Instance.InitLocalPlayer(Matchmaking.Player);

                // A private join, or a public host, uses the room name as its friend group; a
                // public guest keeps any existing group, with null replaced by an empty string.
                if (!Matchmaking.Player.IsJoinedPublic)
                {
                    Matchmaking.Player.FriendGroup = Matchmaking.Room.Name;
                }
                else
                {
                    if (IsMasterClient)
                    {
                        Matchmaking.Player.FriendGroup = Matchmaking.Room.Name;
                    }
                    else
                    {
                        if (Matchmaking.Player.FriendGroup == null)
                        {
                            Matchmaking.Player.FriendGroup = string.Empty;
                        }
                    }
                }
                // set a public property
                DLCItems DLCItemsWrapper = new DLCItems();
                DLCItemsWrapper.Items = NetworkManager.DLC.GetAvailableItems(); 
                Matchmaking.Player.DLCItems = DLCItemsWrapper;

                // Iterate over each player already in the room and add them to the pre-game queue if we
                // haven't already done so. This is very important for the join/host player as they will
                // never have OnPlayerConnected invoked for the other players in the room.
                foreach (NetworkPlayer networkPlayer in Matchmaking.Peers)
                {
                    Log.Trace(LogTag.Matchmaking, "HandleJoinedRoom - creating ArmelloEngine.PlayerConfig for other player: {0}", networkPlayer);

                    // A null result is skipped, so the player's properties are only read for
                    // entries that InitRemotePlayer returns.
                    QueuedPlayer otherQueuedPlayer = PreGameQueue.Instance.InitRemotePlayer(networkPlayer);
                    if (otherQueuedPlayer != null)
                    {
                        RefreshQueuedPlayer(otherQueuedPlayer, networkPlayer);
                    }
                }

                // A joiner must read the AI list already stored on the room, because no
                // room-property change will arrive for it.
                RefreshQueueAIPlayers();
            }
        }

        public void OnLeftRoom()
        {
            PreGameQueue.Instance.Clear();
        }

        public void OnPlayerPropertiesChanged(NetworkPlayer networkPlayer)
        {
            if (!IsMatchmaking)
                return;

            QueuedPlayer queuedPlayer = PreGameQueue.Instance.GetPlayer(networkPlayer.Id);
            if (queuedPlayer != null)
            {
                RefreshQueuedPlayer(queuedPlayer, networkPlayer);
            }
        }

        public void OnRoomPropertiesChanged()
        {
            if (!IsMatchmaking)
                return;

            RefreshQueueAIPlayers();
        }

        void RefreshQueuedPlayer(QueuedPlayer queuedPlayer, NetworkPlayer networkPlayer)
        {
            // A property that is missing defaults to not ready and to no friend group.
            queuedPlayer.IsReady = networkPlayer.GetProperty("ready", false);
            queuedPlayer.FriendGroup = networkPlayer.GetProperty("friend_group", (string)null);
        }

        void RefreshQueueAIPlayers()
        {
            // AI entries are rebuilt from the room property each time, so the room property alone
            // decides which AI are queued.
            PreGameQueue.Instance.ClearAIPlayers();
            if (Matchmaking.Room != null)
            {
                int[] queuedAIPlayerIds = Matchmaking.Room.GetProperty<int[]>(QueueAIPlayers, null);
                if (queuedAIPlayerIds != null)
                {
                    foreach (int queuedAIPlayer in queuedAIPlayerIds)
                    {
                        PreGameQueue.Instance.InitAIPlayer((PlayerId)queuedAIPlayer);
                    }
                }
            }
        }

        public bool IsAllPlayersReady()
        {
            if (!PreGameQueue.Instance.IsHumanPlayersReady)
            {
                return false;
            }

            return true;
        }

        public void RecruitAI()
        {
            if (!IsMasterClient)
                return;

            if (!IsAIEnabled)
                return;

            // Example: with 2 players in the room and a required minimum of 3, MaxPlayers becomes
            // 3 and one AI gets id 4.
            int numHumanPlayers = Mathf.Max(Matchmaking.Room.NumPlayers, MultiplayerController.RequiredMinimumHumanPlayers);
            Matchmaking.Room.MaxPlayers = numHumanPlayers;

            List<int> queuedAIPlayerIds = new List<int>();
            // fill the rest of the athelete queue with AI (starting from the highest player id)
            int numAIPlayers = Game.MaxPlayers - numHumanPlayers;
            for (int i = 0; i < numAIPlayers; i++)
            {
                int nextQueuedAIPlayerId = Game.MaxPlayers - i;
                queuedAIPlayerIds.Add(nextQueuedAIPlayerId);
            }

            // Only the master writes this; every client then rebuilds its AI entries in
            // OnRoomPropertiesChanged.
            Matchmaking.Room.SetProperty(QueueAIPlayers, queuedAIPlayerIds.ToArray());
        }

        public void DismissAI()
        {
            if (!IsMasterClient)
                return;

            if (!IsAIEnabled)
                return;

            // Reopens all 4 seats; setting the property to null makes the other clients clear
            // their AI entries.
            Matchmaking.Room.MaxPlayers = Game.MaxPlayers;
            PreGameQueue.Instance.ClearAIPlayers();
            Matchmaking.Room.SetProperty<int[]>(QueueAIPlayers, null);
        }

        public void KickAllUnreadyPlayers()
        {
            // A local player who is not ready leaves by creating their own private room instead of
            // being kicked.
            if (PreGameQueue.Instance.LocalPlayer != null && !PreGameQueue.Instance.LocalPlayer.IsReady)
            {
                MultiplayerController.CreatePrivateRoom();
            }

            if (IsMasterClient)
            {
                List<QueuedPlayer> unreadyPlayers = PreGameQueue.Instance.HumanPlayersNotReady;
                foreach (QueuedPlayer player in unreadyPlayers)
                {
                    Matchmaking.DisconnectPlayer(player.NetworkPlayer);
                }
            }
        }

        public void BeginMatch()
        {
            // The order of initializing the human player configs matters as the list order is used when randomly assigning the matches.
            // It is important, therefore, that we always initialize the human players in the same order per game so that the assigned matches are deterministic.
            SortedList<NetworkPlayerId, QueuedPlayer> sortedHumanPlayers = new SortedList<NetworkPlayerId, QueuedPlayer>();
            foreach (QueuedPlayer queuedPlayer in PreGameQueue.Instance.HumanPlayers)
            {
                // SortedList throws on a duplicate key, so each network id must appear only once
                // among the human players.
                sortedHumanPlayers.Add(queuedPlayer.NetworkPlayer.Id, queuedPlayer);
            }

            foreach (QueuedPlayer queuedPlayer in sortedHumanPlayers.Values)
            {
                // NOTE: The player id will become the main PlayerId for the rest of the match/athlete release, so we need to reset it at the start of every match.
                PlayerId nextPlayerId = MonoBehaviourSingleton<MetaGame>.Instance.PlayerSelection.GetNextAvailablePlayerId();

                // Add the queued player to the engine.
                PlayerConfig config = new PlayerConfig {
                    Name = queuedPlayer.NetworkPlayer.Name,
                    PlayerId = nextPlayerId,
                    NetworkPlayerId = queuedPlayer.NetworkPlayer.Id
                };

                if (queuedPlayer is QueuedLocalPlayer)
                {
                    Game.Instance.PlayerManager.InitLocalPlayer(config);
                    Game.Instance.LocalPlayer.PreGameConfig.SetPreferredSkinIndices(MonoBehaviourSingleton<PlayerSaveData>.Instance.GetPreferredSkinIndices());

                    BadgeAsset badgeAsset = MonoBehaviourSingleton<PlayerSaveData>.Instance.GetBadgeAsset();
                    Game.Instance.LocalPlayer.PreGameConfig.BadgeAssetId = badgeAsset != null ? badgeAsset.AssetId : Serialization.GameDatabaseAssetId.Invalid;

                    // Seed the instance id only for the local player's config.
                    Game.Instance.SeedInstanceIdGeneratorOnLocalPlayerId();
                }
                else if (queuedPlayer is QueuedRemotePlayer)
                {
                    Game.Instance.PlayerManager.InitRemotePlayer(config);
                }
                else
                {
                    Debug.LogError("BeginMatch: Unknown kind of player");
                }

                // The master flag is taken from the network player, so a master switch before this
                // point decides who gets it.
                if (queuedPlayer.NetworkPlayer.IsMaster)
                {
                    Game.Instance.SetMasterClientPlayerId(config.PlayerId, true);
                }
            }

            // fill in the rest of the players as AI
            MonoBehaviourSingleton<MetaGame>.Instance.PlayerSelection.FillInDefaultAIPlayers();
        }
    }
}
