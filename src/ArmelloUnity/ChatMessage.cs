namespace RaldeRa.ArmelloUnity
{
    /// <summary>The canned lines of the lobby chat; each name is its string table key.</summary>
    public enum ChatMessage
    {
        MP_CHAT_GREETING,
    }

    public static class ChatMessageCenter
    {
        public static string GetStringKeyForMessage(ChatMessage message)
        {
            return message.ToString();
        }
    }

    /// <summary>A line of the lobby chat's backlog.</summary>
    public class MatchmakingChatItem
    {
        public string Sender { get; set; }
        public string Message { get; set; }
    }
}
