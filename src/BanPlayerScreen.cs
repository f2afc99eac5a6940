/*
 * Admin popup that takes a reason for banning the named player and sends an AdminBanPlayer message
 * to the server, whose JSON body has Player_name and Reason fields. Opening clears the previous
 * reason. Holding the left mouse button anywhere outside the container closes it without sending.
 */
using LS3ServerLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BanPlayerScreen : MonoBehaviourSingleton<BanPlayerScreen> {
    [SerializeField] private InputField m_reasonInput;
    [SerializeField] private Text m_name;
    [SerializeField] private GameObject m_container;

    public void Open(string name) {
        m_name.text = name;
        m_container.gameObject.SetActive(true);
        m_reasonInput.text = string.Empty;
    }

    public void Close() {
        m_container.gameObject.SetActive(false);
    }

    public void OnBanPlayerClick() {
        // Closing only hides the container, so the name and reason fields can still be read
        // afterwards.
        Close();
        JObject json = new JObject {
            {"Player_name", m_name.text},
            {"Reason", m_reasonInput.text}
        };
        LS3Client.Client.Instance.SendServerMessage(new Message(MessageType.AdminBanPlayer,
            json.ToString(Formatting.None)));
    }

    private void Update() {
        HideIfClickedOutside();
    }

    private void HideIfClickedOutside() {
        if (Input.GetMouseButton(0)
            && m_container.activeSelf
            && !RectTransformUtility.RectangleContainsScreenPoint(
                m_container.GetComponent<RectTransform>(),
                Input.mousePosition,
                Camera.main)) {
            Close();
        }
    }
}
