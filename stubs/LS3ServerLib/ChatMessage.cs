// Replacement for the game server's protocol library: a chat message as the server sends it.
using System;

namespace LS3ServerLib
{
    /// <summary>
    /// Two messages are the same message when their IDs are equal, whatever else they hold.
    /// PlayerID 0 marks a system message; Channel 0 is shown in every channel.
    /// </summary>
    public class ChatMessage
    {
        public int ID { get; set; }
        public int PlayerID { get; set; }
        public string PlayerName { get; set; } = string.Empty;
        public string Prefix { get; set; } = string.Empty;
        /// <summary>The name's colour as RRGGBB hex digits, or empty for the default colour.</summary>
        public string ColorHEX { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
        /// <summary>UTC time the server took the message.</summary>
        public DateTime Time { get; set; }
        public int Channel { get; set; }

        public override bool Equals (object obj)
        {
            ChatMessage other = obj as ChatMessage;
            return other != null && other.ID == ID;
        }

        public override int GetHashCode ()
        {
            return ID.GetHashCode ();
        }
    }
}
