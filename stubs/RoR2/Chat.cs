// Stand-in for the game (RoR2)'s RoR2.Chat: the members the mod calls, not the real library.
using System.Collections.Generic;
using RoR2;

namespace RoR2
{
    // Chat: a broadcast message is recorded in sentMessages, in order, for the host to read.
    public partial class Chat
    {
        public static readonly List<ChatMessageBase> sentMessages = new List<ChatMessageBase>();

        public static void SendBroadcastChat(ChatMessageBase message)
        {
            if (message != null) sentMessages.Add(message);
        }

        public partial class ChatMessageBase
        {
        }

        public partial class SimpleChatMessage : ChatMessageBase
        {
            public SimpleChatMessage() { }
            public string baseToken;
        }
    }
}
