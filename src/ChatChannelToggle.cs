/*
 * Shows one chat channel as a UI Toggle; when the toggle is switched on, it tells Chat to show
 * that channel.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using LS3ServerLib;

public class ChatChannelToggle : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_text;
    [SerializeField]
    private TextMeshProUGUI m_backgroundText;
    private Toggle m_toggle;
    private ChatChannelInfo m_channel;
    public ChatChannelInfo ToggleChannel
    {
        set
        {
            // Assigning a channel also writes its upper-cased name to both text labels.
            m_channel = value;
            m_backgroundText.text =
            m_text.text = m_channel.Name.ToUpper();
        }
        get
        {
            return m_channel;
        }
    }

    private void Awake()
    {
        m_toggle = GetComponent<Toggle>();
        m_toggle.onValueChanged.AddListener(OnValueChnged);
    }

    public void SetToggled()
    {
        m_toggle.isOn = true;
    }

    private void OnValueChnged(bool v)
    {
        // Switching the toggle off does nothing.
        if (v)
        {
            Chat.Instance.SetChannel(m_channel);
        }
    }
}
