/*
 * Builds the list of channel toggles. On enable it subscribes to server messages and asks the
 * server for channel info. On a ChatChannelsList reply it creates one ChatChannelToggle for each
 * channel it does not already show. The first toggle created is switched on, which through
 * ChatChannelToggle selects that channel in Chat.
 */
using UnityEngine;
using System.Collections.Generic;
using LS3Client;
using LS3ServerLib;
using Newtonsoft.Json;
using UnityEngine.UI;

public class ChatChannelList : MonoBehaviour
{
    [SerializeField]
    private ChatChannelToggle m_togglePrefab;
    [SerializeField]
    private RectTransform m_parent;
    private List<ChatChannelList> m_list = new List<ChatChannelList>();
    private List<ChatChannelToggle> m_togglesList = new List<ChatChannelToggle>();

    private void OnEnable()
    {
        Client.OnServerMessage += OnMessage;
        MonoBehaviourSingleton<Client>.Instance.SendServerMessage(new Message(MessageType.ChatChannelInfo));
    }

    private void OnDisable()
    {
        Client.OnServerMessage -= OnMessage;
    }

    private void CreateChannel(ChatChannelInfo c)
    {
        var toggle = Instantiate(m_togglePrefab, m_parent, false);
        toggle.ToggleChannel = c;
        // Only the first toggle ever added is switched on.
        if (m_togglesList.Count == 0)
        {
            toggle.SetToggled();
        }
        m_togglesList.Add(toggle);
    }

    public void OnMessage(Message msg)
    {
        if (msg.Type == MessageType.ChatChannelsList)
        {
            var channels = JsonConvert.DeserializeObject<List<ChatChannelInfo>>(msg.DataAsString);
            foreach (var chatChannelInfo in channels)
            {
                // Non-public channels are listed only for users with privileges of 1 or more.
                if (!chatChannelInfo.IsPublic && LoginController.GetPrivilegies() < 1)
                {
                    continue;
                }
                // Channels already present by ID are skipped, so repeated replies add only new
                // channels.
                if (m_togglesList.Find(r => r.ToggleChannel.ID == chatChannelInfo.ID) == null)
                {
                    CreateChannel(chatChannelInfo);
                }
            }
        }
    }
}
