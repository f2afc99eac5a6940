/*
 * Subscribes to the client's static events on construction and keeps the first message of the
 * requested type, exposed through IsDone and Message for a caller to poll. Dispose must be called
 * to unsubscribe, or the static events keep this object alive and receiving.
 */
using LS3ServerLib;
using LS3Client;
using UnityEngine;

public class WaitServerMessage : System.IDisposable
{
    public WaitServerMessage (MessageType type)
    {
        m_type = type;
        Client.OnServerMessage += OnMessage;
        Client.OnConnectedEvent += OnConnected;
        Client.OnConnectionLostEvent += OnConnectionLost;
    }

    MessageType m_type;
    bool m_isDone;
    Message m_message;

    /* Public methods */

    public bool IsDone {
        get { return m_isDone; }
    }

    public Message Message {
        get { return m_message; }
    }

    /// <summary>
    /// Connection changes are subscribed to but ignored.
    /// </summary>
    public void OnConnected ()
    {
    }

    public void OnConnectionLost ()
    {
    }

    public void OnMessage (Message msg)
    {
        // A later message of the same type leaves the first one stored.
        if (msg.Type == m_type && !m_isDone) {
            m_isDone = true;
            m_message = msg;
        }
    }

    public void Dispose ()
    {
        LS3Client.Client.OnServerMessage -= OnMessage;
        LS3Client.Client.OnConnectedEvent -= OnConnected;
        LS3Client.Client.OnConnectionLostEvent -= OnConnectionLost;
    }
}
