/*
 * Shows a new-messages badge on the chat button when a message arrives while the chat is closed,
 * and hides the badge once the button is clicked.
 */
using LS3ServerLib;
using UnityEngine;
using UnityEngine.UI;

public class OpenChatButton : MonoBehaviour {
    Chat m_chat;
    Button m_button;

    public Image m_newMessagesImage;

    void Awake() {
        Chat.Instance.OnNewMessages += OnNewMessages;
        m_newMessagesImage.gameObject.SetActive(false);
        m_button = GetComponent<Button>();

        m_button.onClick.AddListener(() => {
            m_newMessagesImage.gameObject.SetActive(false);
        });
    }

    void OnNewMessages(ChatMessage msg) {
        if (Chat.Instance.IsOpen)
            return;
        m_newMessagesImage.gameObject.SetActive(true);
    }
}
