// Replacement for the game server's protocol library: one message, a kind and optional text data.
namespace LS3ServerLib
{
    public class Message
    {
        private readonly MessageType m_type;
        private readonly string m_data;

        public Message (MessageType type) : this (type, null)
        {
        }

        public Message (MessageType type, string data)
        {
            m_type = type;
            m_data = data;
        }

        public MessageType Type {
            get { return m_type; }
        }

        /// <summary>
        /// An empty string travels as no data at all, so it reads back as no data.
        /// </summary>
        public bool HasData {
            get { return !string.IsNullOrEmpty (m_data); }
        }

        /// <summary>
        /// The data as sent, or null when the message carries none.
        /// </summary>
        public string DataAsString {
            get { return HasData ? m_data : null; }
        }

        public override string ToString ()
        {
            return HasData ? m_type + " " + m_data : m_type.ToString ();
        }
    }
}
