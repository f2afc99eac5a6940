/*
 * Shows a notification for mentions while the chat panel is closed, using Chat.OnNewMessages,
 * which only carries messages in the current channel or channel 0.
 */
using LS3Client;
using UnityEngine;

public class ChatNotificationListener : MonoBehaviour
{
    public Color SenderColor = Color.white;

    private void Awake()
    {
        Chat.Instance.OnNewMessages += OnNewMessages;
    }

    private void OnNewMessages(LS3ServerLib.ChatMessage msg)
    {
        if (Chat.Instance.IsOpen)
        {
            return;
        }
        // Case-insensitive match on @ followed by the local player's name anywhere in the text.
        if (msg.Text.ToLower().Contains("@" + LoginController.GetName().ToLower()))
        {
            MonoBehaviourSingleton<NotificationCenter>.Instance.MakeCommonNotification(
               string.Format("<b><color=#{0}>{1}:</color></b> {2}", DescriptionHelpers.ColorToHex(SenderColor), msg.PlayerName, msg.Text)
               );
        }
    }
}
