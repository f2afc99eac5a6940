/*
 * Shows the ban screen on a Ban message. It disconnects, fades the screen in, activates m_content
 * and prints the JSON "Reason" field after a fixed heading. The device identifier is filled in on
 * every enable.
 */
using System;
using LS3ServerLib;
using LS3Client;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using TMPro;

public class OnPlayerBan : MonoBehaviour
{
    [SerializeField] public GameObject m_content;
    [SerializeField] public Text m_text;
    public TextMeshProUGUI DeviceID;


    /* Mono behaviour */

    void OnEnable ()
    {
        Client.OnServerMessage += OnMessage;
        DeviceID.text = SystemInfo.deviceUniqueIdentifier;
    }

    void OnDisable ()
    {
        Client.OnServerMessage -= OnMessage;
    }

    /* Event listeners */

    public void OnMessage (Message msg)
    {
        if (msg.Type == MessageType.Ban) {
            Client.Instance.Disconnect ();
            MonoBehaviourSingleton<ScreenFader>.Instance.FadeIn ();
            m_content.SetActive (true);
            // A missing Reason key yields null, which appends nothing after the heading.
            m_text.text = "You are banned\n" + JObject.Parse (msg.DataAsString)["Reason"];
        }
    }
}
