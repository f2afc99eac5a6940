// Replacement for the game server's protocol library: a chat channel as the server lists it.
namespace LS3ServerLib
{
    public class ChatChannelInfo
    {
        public int ID { get; set; }
        public string Name { get; set; } = string.Empty;
        /// <summary>A channel that is not public is for players with privileges only.</summary>
        public bool IsPublic { get; set; }
    }
}
