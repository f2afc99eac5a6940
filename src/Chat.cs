/*
 * Runs the in-game chat panel. It listens to the client's server messages and keeps every received
 * chat message in a set. It shows bubbles only for the selected channel plus channel 0, capped at
 * m_maxMessageCount. OnMessage stores each new message, raises OnNewMessages and spawns a bubble,
 * while SetChannel rebuilds the visible bubbles from the stored set. Typing and sending are
 * enabled only after the client reports a connection, and Update lifts the panel above the
 * on-screen keyboard while the input has focus.
 */
using UnityEngine;
using TMPro;
using LS3ServerLib;
using LS3Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class Chat : MonoBehaviourSingleton<Chat>
{
    public bool IsOpen { get; private set; }
    [SerializeField]
    private Transform m_messagesContent;
    [SerializeField]
    private int m_maxMessageCount = 40;
    [SerializeField]
    private MessageBubble m_messagePrefab;
    [SerializeField]
    private InputField m_textInput;
    [SerializeField]
    private RectTransform m_container;
    [SerializeField]
    private Canvas m_canvas;
    [SerializeField]
    private Button m_sendTextButton;
    [SerializeField]
    private ChatMessageActions m_chatMessageActions;

    private AudioSource m_sound;
    /// <summary>
    /// Bubbles currently shown, oldest first; CreateMessage trims from index 0 to keep the count at
    /// m_maxMessageCount.
    /// </summary>
    private List<MessageBubble> m_pool = new List<MessageBubble>();
    private ChatChannelInfo m_currentChannel;
    /// <summary>
    /// Every message received across all channels, which SetChannel filters; duplicates are judged
    /// by ChatMessage equality.
    /// </summary>
    private HashSet<ChatMessage> m_allMessages = new HashSet<ChatMessage>();

    /// <summary>
    /// Raised only for messages in the current channel or channel 0, before their bubble is
    /// created.
    /// </summary>
    public Action<ChatMessage> OnNewMessages;

    private void Awake()
    {
        m_sound = GetComponent<AudioSource>();
    }

    private void OnEnable()
    {
        // Input and the send button stay disabled until OnConnected runs.
        m_textInput.DeactivateInputField();
        m_sendTextButton.interactable = false;
        Client.OnServerMessage += OnMessage;
        Client.OnConnectedEvent += OnConnected;
        Client.OnConnectionLostEvent += OnConnectionLost;
    }

    private void OnDisable()
    {
        Client.OnServerMessage -= OnMessage;
        Client.OnConnectedEvent -= OnConnected;
        Client.OnConnectionLostEvent -= OnConnectionLost;
    }

    public void Open()
    {
        // The panel does not open while the game is paused.
        if (!GameController.Instance.IsPaused())
        {
            ScreenFader.Instance.FadeIn();
            m_container.gameObject.SetActive(true);
            IsOpen = true;
        }
    }

    public void SendText()
    {
        if (string.IsNullOrEmpty(m_textInput.text))
            return;
        var data = new JObject
        {
            { "text", m_textInput.text },
            { "channel", m_currentChannel == null ? 1 : m_currentChannel.ID }
        };
        MonoBehaviourSingleton<Client>.Instance.SendServerMessage(new Message(MessageType.SendMessageInChat, data.ToString()));
        m_textInput.text = string.Empty;
    }

    public void OpenChatActions(ChatMessage msg)
    {
        // No actions are offered for messages with player ID 0 or sent under the local player's
        // own name.
        if (msg.PlayerID == 0 || msg.PlayerName == LS3Client.LoginController.GetName())
        {
            return;
        }
        m_chatMessageActions.SetChatMessage(msg);
        m_chatMessageActions.Open();
    }

    public void SetChannel(ChatChannelInfo c)
    {
        if (m_currentChannel != c)
        {
            m_currentChannel = c;
            foreach (MessageBubble messageBubble in m_pool)
            {
                DestroyImmediate(messageBubble.gameObject);
            }
            m_pool.Clear();
            // Messages with channel 0 appear in every channel. Sorting newest first lets Take keep
            // the latest, and Reverse then creates them oldest first: 50 matches with a cap of 40
            // give the 40 newest, with the newest as the last sibling.
            IEnumerable<ChatMessage> messages = m_allMessages.OrderByDescending(m => m.Time).Where(m => m.Channel == c.ID || m.Channel == 0);
            foreach (ChatMessage msg in messages.Take(m_maxMessageCount).Reverse())
            {
                CreateMessage(msg);
            }
        }
    }

    public void Close()
    {
        ScreenFader.Instance.FadeOut();
        m_container.gameObject.SetActive(false);
        m_textInput.text = string.Empty;
        IsOpen = false;
    }

    /// <summary>
    /// Waits one frame before moving the caret, so the move runs after the activation and selection
    /// requested in InsertIntoInputField.
    /// </summary>
    private IEnumerator MoveTextEnd_NextFrame()
    {
        yield return 0;
        m_textInput.MoveTextEnd(false);
    }

    private void CreateMessage(ChatMessage m)
    {
        // At the cap the oldest bubble is removed first, so at most m_maxMessageCount bubbles
        // exist.
        if (m_pool.Count >= m_maxMessageCount)
        {
            DestroyImmediate(m_pool[0].gameObject);
            m_pool.RemoveAt(0);
        }
        MessageBubble messageBubble = Instantiate(m_messagePrefab, m_messagesContent, false);
        m_pool.Add(messageBubble);
        messageBubble.SetMessage(m);
        messageBubble.transform.SetAsLastSibling();
    }

    public void InsertIntoInputField(string s)
    {
        m_textInput.text += s;
        m_textInput.ActivateInputField();
        m_textInput.Select();
        StartCoroutine(MoveTextEnd_NextFrame());
    }

    void Update()
    {
        if (IsOpen)
        {

            if (m_textInput.isFocused)
            {
                // An offset at or below 5 means the panel is still lowered; once it is raised this
                // branch is skipped.
                if (m_container.offsetMin.y <= 5f)
                {
                    int s = GetKeyboardSize();
                    if (s != 0)
                    {
                        // Keyboard height is in screen pixels, so it is divided by the canvas
                        // scale and padded by 30; for example, 900 px at scale 2 gives 480.
                        m_container.offsetMin = new Vector2(m_container.offsetMin.x, s/m_canvas.scaleFactor + 30f);
                    }
                    return;
                }
            }
            if (!m_textInput.isFocused)
            {
                // Once focus is lost the panel drops back to the bottom.
                if (m_container.offsetMin.y > 5f)
                {
                    m_container.offsetMin = new Vector2(m_container.offsetMin.x, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Uses Android's Java API: the result is the screen height minus the height of the activity
    /// view's visible frame, and Update treats 0 as no keyboard.
    /// </summary>
    public int GetKeyboardSize()
    {
        int result;
        using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using AndroidJavaObject activity = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
            using AndroidJavaObject unityPlayer = activity.Get<AndroidJavaObject>("mUnityPlayer");
            using AndroidJavaObject view = unityPlayer.Call<AndroidJavaObject>("getView");
            using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect"))
            {
                view.Call("getWindowVisibleDisplayFrame", rect);
                result = Screen.height - rect.Call<int>("height");
            }
        }
        return result;
    }

    public void OnConnected()
    {
        m_sendTextButton.interactable = true;
        m_textInput.ActivateInputField();
    }

    public void OnConnectionLost()
    {
        m_sendTextButton.interactable = false;
        m_textInput.DeactivateInputField();
    }

    public void OnMessage(Message msg)
    {
        if (msg.Type == MessageType.MessageInChat && msg.HasData)
        {
            ChatMessage data = JsonConvert.DeserializeObject<ChatMessage>(msg.DataAsString);
            // Messages already stored, judged by ChatMessage equality, are dropped so they are
            // neither shown nor announced twice.
            if (m_allMessages.Contains(data))
                return;
            m_allMessages.Add(data);
            // Messages for other channels are kept for SetChannel but not shown; with no channel
            // selected nothing is shown.
            if (m_currentChannel != null && (m_currentChannel.ID == data.Channel || data.Channel == 0))
            {
                OnNewMessages?.Invoke(data);
                if (SwitchSound.AllowSounds)
                {
                    m_sound.Play();
                }
                CreateMessage(data);
            }
        }
        else if (msg.Type == MessageType.DeleteChatMessage)
        {
            // The deleted ID is read from the JSON field ID; the message is removed from storage
            // and, if shown, its bubble is destroyed.
            int id = Convert.ToInt32(JObject.Parse(msg.DataAsString)["ID"]);
            m_allMessages.RemoveWhere(x => x.ID == id);
            var message = m_pool.FirstOrDefault(x => x.Message.ID == id);
            if (message != null)
            {
                m_pool.Remove(message);
                Destroy(message.gameObject);
            }
        }
    }
}
