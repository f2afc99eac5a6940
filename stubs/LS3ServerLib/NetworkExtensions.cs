// Replacement for the game server's protocol library: message frames over a TCP stream.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace LS3ServerLib
{
    /// <summary>
    /// A frame is a little-endian int32 length of what follows, then a little-endian int32 message
    /// type, then the data as UTF-8 (nothing when the message has no data).
    /// </summary>
    public static class NetworkExtensions
    {
        /// <summary>Frames longer than this are refused as garbage.</summary>
        public const int MaxFrameLength = 16 * 1024 * 1024;

        /// <summary>
        /// Blocks until one whole frame is read. Throws EndOfStreamException if the other end closes
        /// the connection, before or inside a frame.
        /// </summary>
        public static Message ReadRawMessage (this NetworkStream stream)
        {
            byte[] header = new byte[4];
            ReadExactly (stream, header, 4);
            int length = BinaryPrimitives.ReadInt32LittleEndian (header);
            if (length < 4 || length > MaxFrameLength) {
                throw new InvalidDataException ("Bad frame length " + length);
            }

            byte[] body = new byte[length];
            ReadExactly (stream, body, length);
            MessageType type = (MessageType)BinaryPrimitives.ReadInt32LittleEndian (body);
            string data = length > 4 ? Encoding.UTF8.GetString (body, 4, length - 4) : null;
            return new Message (type, data);
        }

        /// <summary>
        /// Writes the whole frame in one write while holding the stream's lock, so frames sent from
        /// two threads never interleave.
        /// </summary>
        public static void SendMessage (this NetworkStream stream, Message msg)
        {
            byte[] data = msg.HasData ? Encoding.UTF8.GetBytes (msg.DataAsString) : Array.Empty<byte> ();
            byte[] frame = new byte[8 + data.Length];
            BinaryPrimitives.WriteInt32LittleEndian (frame.AsSpan (0), 4 + data.Length);
            BinaryPrimitives.WriteInt32LittleEndian (frame.AsSpan (4), (int)msg.Type);
            data.CopyTo (frame, 8);
            lock (stream) {
                stream.Write (frame, 0, frame.Length);
                stream.Flush ();
            }
        }

        /// <summary>
        /// True while the socket is connected and the other end has not closed it (a socket that
        /// polls readable with nothing to read has been closed). Never throws.
        /// </summary>
        public static bool IsConnected (this TcpClient client)
        {
            try {
                if (client == null || client.Client == null || !client.Client.Connected) {
                    return false;
                }
                if (client.Client.Poll (0, SelectMode.SelectRead)) {
                    return client.Client.Available > 0;
                }
                return true;
            } catch (SocketException) {
                return false;
            } catch (ObjectDisposedException) {
                return false;
            }
        }

        private static void ReadExactly (NetworkStream stream, byte[] buffer, int count)
        {
            int offset = 0;
            while (offset < count) {
                int read = stream.Read (buffer, offset, count - offset);
                if (read <= 0) {
                    throw new EndOfStreamException ("Connection closed");
                }
                offset += read;
            }
        }
    }
}
