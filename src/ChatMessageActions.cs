using LS3Client;
using LS3ServerLib;
using TMPro;
using UnityEngine;

/// <summary>
/// The panel Chat opens for one message of another player: reply to the sender, show the sender's
/// profile and, for players with privileges (admins), ban the sender. Its buttons call the public
/// click methods.
/// </summary>
public class ChatMessageActions : MonoBehaviour
{
    [SerializeField] private GameObject m_container;
    [SerializeField] private TextMeshProUGUI m_playerName;
    [SerializeField] private GameObject m_banButton;

    private ChatMessage m_message;

    public void SetChatMessage(ChatMessage msg)
    {
        m_message = msg;
        m_playerName.text = msg.PlayerName;
    }

    public void Open()
    {
        // The ban action is offered only to players whose privileges are above 0.
        m_banButton.SetActive(LoginController.GetPrivilegies() > 0);
        m_container.SetActive(true);
    }

    public void Close()
    {
        m_container.SetActive(false);
    }

    /// <summary>
    /// Puts "@name, " into the chat input, the form MessageBubble's reply uses.
    /// </summary>
    public void ReplyClick()
    {
        Close();
        MonoBehaviourSingleton<Chat>.Instance.InsertIntoInputField(string.Format("@{0}, ", m_message.PlayerName));
    }

    public void ProfileClick()
    {
        Close();
        MonoBehaviourSingleton<PlayerInfoScreen>.Instance.Show(m_message.PlayerID);
    }

    public void BanClick()
    {
        Close();
        MonoBehaviourSingleton<BanPlayerScreen>.Instance.Open(m_message.PlayerName);
    }
}
