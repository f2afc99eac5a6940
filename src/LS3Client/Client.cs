/*
 * Keeps one TCP connection to a fixed host and port on a background thread and hands received
 * messages to the Unity main thread. ProcessClient reconnects while unconnected, reads each
 * available raw message into a locked queue, and disposes the stream and socket when it ends.
 * Update drains that queue into OnServerMessage and raises OnConnectedEvent or
 * OnConnectionLostEvent when Connected differs from the value it saw last. Disconnect only clears
 * the run flag, so the thread stops at its next loop check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Linq;
using LS3ServerLib;

namespace LS3Client
{
    public class Client : MonoBehaviourSingleton<Client>
    {
        [SerializeField] private string Host = "127.0.0.1";

        [SerializeField] private int Port = 3333;
        /// <summary>
        /// Incremented before each connect, so with the default maximum of 10 there are ten
        /// attempts, and the eleventh increment reaches 11 and stops the thread without trying
        /// again.
        /// </summary>
        public int m_conntectionAttempts = 0;
        public int m_maxConnectionAttempts = 10;
        /// <summary>
        /// Static, so listeners subscribe without a Client reference; OnServerMessage is raised
        /// from Update, never from the network thread.
        /// </summary>
        public static Action<Message> OnServerMessage;
        public static Action OnConnectedEvent;
        public static Action OnConnectionLostEvent;

        /// <summary>
        /// Filled by the network thread and emptied by Update; every access locks on the list
        /// itself.
        /// </summary>
        private List<Message> m_messagesQueue = new List<Message>();

        public TcpClient TcpClient { get; private set; }
        public NetworkStream NetworkStream { get; private set; }
        public bool Connected { get; private set; }

        /// <summary>
        /// Last Connected value handled by Update; a difference fires the connect or lost event
        /// once.
        /// </summary>
        private bool m_prevConnectedState;
        private bool m_running;

        private Thread m_processThread;

        void Start ()
        {
            m_running = true;
            Connected = false;
            m_processThread = new Thread (ProcessClient);
            m_processThread.Start ();
        }

        void ProcessClient ()
        {
            try {
                while (m_running) {
                    if (TcpClient == null || !TcpClient.IsConnected ()) {
                        // The counter is reset by a successful connect, so it counts the failed
                        // attempts in a row.
                        m_conntectionAttempts++;
                        if (m_conntectionAttempts > m_maxConnectionAttempts) {
                            Debug.LogWarning ("Too much connection attempts!");
                            break;
                        }

                        Connect ();

                        if (!Connected) {
                            // A failed connect waits 3 seconds before the next try, so ten
                            // failures in a row span about 30 seconds.
                            Thread.Sleep (3000);
                            continue;
                        }
                    }

                    // Reads every message already buffered before sleeping again; with nothing
                    // available it polls every 300 ms.
                    if (TcpClient != null && TcpClient.Available > 0) {
                        while (TcpClient.Available > 0) {
                            var msg = NetworkStream.ReadRawMessage ();
                            lock (m_messagesQueue) {
                                m_messagesQueue.Add (msg);
                            }
                        }
                    } else {
                        Thread.Sleep (300);
                    }
                }
            } catch (ThreadAbortException) {
            } catch (Exception e) {
                Debug.LogWarning ("Client error: " + e.ToString ());
            } finally {
                // Clearing Connected here lets the next Update raise OnConnectionLostEvent.
                m_running = false;
                Connected = false;
                if (NetworkStream != null) {
                    NetworkStream.Dispose ();
                    NetworkStream = null;
                }

                if (TcpClient != null) {
                    TcpClient.Close ();
                    TcpClient = null;
                }
            }
        }

        /// <summary>
        /// Replaces any previous socket with a fresh TcpClient and connects synchronously; a
        /// failure is only logged, and the outcome is reported through Connected.
        /// </summary>
        private void Connect ()
        {
            // Host must be a literal IP address; a host name makes Parse throw outside the try
            // below, which ends the processing thread through its catch.
            IPAddress ip = IPAddress.Parse (Host);

            if (TcpClient != null) {
                TcpClient.Close ();
                TcpClient = null;
            }

            TcpClient = new TcpClient ();
            try {
                Debug.LogWarning ("Connecting");
                TcpClient.Connect (ip, Port);
            } catch (Exception e) {
                Debug.LogWarning ("Unable to connect: " + e.ToString ());
            }

            if (TcpClient.IsConnected ()) {
                Debug.Log ("Connected to server");
                NetworkStream = TcpClient.GetStream ();
                Connected = true;
                m_conntectionAttempts = 0;
                // Forcing the previous state to false makes Update raise OnConnectedEvent after
                // every successful connect, even one it never saw drop.
                m_prevConnectedState = false;
            } else {
                Connected = false;
            }
        }

        private void StopListening ()
        {
            m_running = false;
        }

        void Update ()
        {
            // The lock is held while listeners run, so the network thread cannot enqueue until
            // every handler returns.
            lock (m_messagesQueue) {
                // The queue is drained front to back, so listeners get messages in order of arrival.
                while (m_messagesQueue.Count > 0) {
                    if (OnServerMessage != null) {
                        OnServerMessage (m_messagesQueue [0]);
                    }
                    m_messagesQueue.RemoveAt (0);
                }
            }

            // Only the value at this frame is compared, so each observed transition is reported
            // once.
            if (Connected != m_prevConnectedState) {
                if (Connected && OnConnectedEvent != null) {
                    OnConnectedEvent ();
                } else if (!Connected && OnConnectionLostEvent != null) {
                    OnConnectionLostEvent ();
                }
                m_prevConnectedState = Connected;
            }
        }

        void OnDisable ()
        {
            Disconnect ();
        }

        void OnApplicationQuit ()
        {
            StopListening ();
            // Waits at most half a second for the thread to see the cleared flag; a thread inside
            // its 3-second sleep can still be running afterwards.
            m_processThread.Join (500);
        }

        public void Disconnect ()
        {
            StopListening ();
        }

        public void SendServerMessage (Message msg)
        {
            // While not connected the message is dropped without error.
            if (TcpClient != null && TcpClient.IsConnected ()) {
                MonoBehaviourSingleton<Client>.Instance.NetworkStream.SendMessage (msg);
            }
        }
    }
}
