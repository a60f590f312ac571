/*
 * Keeps the lobby chat backlog for the matchmaking room and relays chat between players.
 * RPCMatchmakingChatMessage broadcasts the local player's name with a ChatMessage. Each receiver
 * turns that message into text through a string key and a random text variant, then stores the
 * text with AddLocalMessage, which also raises the update event. After that, a
 * MatchmakingMessageSent message is published. Joining a room adds an entered-the-room line
 * locally. The backlog is created in Awake, so Clear and AddLocalMessage need Awake to have run
 * first.
 */
using RaldeRa.Common;
using RaldeRa.UnityCommon;
using System.Collections.Generic;

namespace RaldeRa.ArmelloUnity
{
    public class MatchmakingChat : NetworkBehaviour
    {
        protected class NetworkMessages
        {
            public class MatchmakingChatMessage : NetworkMessage<MatchmakingChatMessage, string, ChatMessage> { }
        }

        public class Message
        {
            public class MatchmakingMessageSent : IMessage<MatchmakingMessageSent, string, ChatMessage> { }
        }

        public delegate void MatchmakingChatUpdated(string sender, string message);
        public event MatchmakingChatUpdated OnMatchmakingChatUpdated;

        public List<MatchmakingChatItem> MatchmakingChatBacklog { get; set; }

        protected override void Awake()
        {
            base.Awake();

            MatchmakingChatBacklog = new List<MatchmakingChatItem>();

            Matchmaking.JoinedRoom += OnJoinedRoom;

            // The receive handler is registered here and is never removed in the code shown.
            IMessage<NetworkMessages.MatchmakingChatMessage, string, ChatMessage>.Add(OnMatchmakingChatMessage);
        }

        public void Clear()
        {
            MatchmakingChatBacklog.Clear();
        }

        void OnJoinedRoom()
        {
            AddLocalMessage(string.Empty, StringTable.Strings.MP_MSG_LOBBY_ENTERED_THE_ROOM);
        }

        /// <summary>
        /// Only appends to this client's backlog and notifies listeners; nothing is sent over the
        /// network.
        /// </summary>
        public void AddLocalMessage(string sender, string message)
        {
            MatchmakingChatBacklog.Add(new MatchmakingChatItem { Sender = sender, Message = message });
            // The event is null when it has no subscribers, so it is checked before it is raised.
            if (OnMatchmakingChatUpdated != null)
            {
                OnMatchmakingChatUpdated(sender, message);
            }
        }

        public void RPCMatchmakingChatMessage(ChatMessage message)
        {
            NetworkMessage<NetworkMessages.MatchmakingChatMessage, string, ChatMessage>.SendToAll(Matchmaking.Player.Name, message);
        }

        void OnMatchmakingChatMessage(string sender, ChatMessage message)
        {
            var stringId = ChatMessageCenter.GetStringKeyForMessage(message);
            // The sender's name fills the {0} placeholder of the chosen variant, so the same
            // ChatMessage can produce different text on each client.
            string text = string.Format(MonoBehaviourSingleton<StringTable>.Instance.GetRandomTextVariant(stringId), sender);
            AddLocalMessage(sender, text);
            Message.MatchmakingMessageSent.Send(sender, message, LogTag.Matchmaking);
        }
    }
}
