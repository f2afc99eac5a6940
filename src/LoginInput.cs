/*
 * Drives the nickname registration panel. A Register message waits until the game is unpaused,
 * then fades in and shows all child objects. Each edit asks the server to check the name and
 * disables saving until a CheckNicknameResult for the current text arrives. Saving sends the
 * player record with the chosen name and sex, and the later button disconnects; both hide the
 * panel again.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using LS3ServerLib;
using LS3Client;
using System.Collections;
using TMPro;

public class LoginInput : MonoBehaviour
{
    [SerializeField]
    private Button m_saveButton;

    [SerializeField]
    private InputField m_inputField;

    [SerializeField]
    private TextMeshProUGUI m_wrongNicknameText;

    private bool isEnabled = false;

    private int m_sex = 0;

    string m_name = string.Empty;

    void OnEnable ()
    {
        // The panel starts hidden; Disable fades out only if this panel had faded in.
        Disable ();
        m_wrongNicknameText.gameObject.SetActive (false);
        m_saveButton.interactable = false;
        Client.OnServerMessage += OnMessage;
    }

    private void Disable ()
    {
        // isEnabled keeps every FadeOut paired with an earlier FadeIn.
        if (isEnabled) {
            isEnabled = false;
            MonoBehaviourSingleton<ScreenFader>.Instance.FadeOut ();
        }
        foreach (Transform child in transform) {
            child.gameObject.SetActive (false);
        }
    }

    private void Enable ()
    {
        // If the game is paused at this moment nothing is shown and isEnabled stays false.
        if (!MonoBehaviourSingleton<GameController>.Instance.IsPaused ()) {
            isEnabled = true;
            MonoBehaviourSingleton<ScreenFader>.Instance.FadeIn ();
            foreach (Transform child in transform) {
                child.gameObject.SetActive (true);
            }
        }
    }

    /* Events */

    public void OnNicknameInputEnd (string name)
    {
    }

    public void OnNicknameInputChanged (string name)
    {
        JObject args = new JObject {
            { "name", name}
        };
        m_saveButton.interactable = false;
        Client.Instance.SendServerMessage (new Message (MessageType.CheckNickname, args.ToString ()));
    }

    public void OnSaveButtonClick ()
    {
        if (!string.IsNullOrEmpty (m_inputField.text)) {
            var pi = LoginController.GetPlayerInfo ();
            pi.Name = m_inputField.text;
            pi.Sex = m_sex;
            string data = Newtonsoft.Json.JsonConvert.SerializeObject (pi);

            Client.Instance.SendServerMessage (new Message (MessageType.SetPlayerInfo, data));
        }

        // An empty name sends nothing but still closes the panel.
        Disable ();
    }

    public void OnLaterButtonClick ()
    {
        Client.Instance.Disconnect ();
        Disable ();
    }

    public void OnSexToggleChanged (string value)
    {
        // The toggle supplies a numeric string such as "1"; a non-numeric value throws.
        m_sex = System.Convert.ToInt16 (value);
    }

    IEnumerator ProcessLogin ()
    {
        while (MonoBehaviourSingleton<GameController>.Instance.IsPaused ()) {
            // Polls once a second in real time, which Time.timeScale does not affect.
            yield return new WaitForSecondsRealtime (1.0f);
        }

        Enable ();
        yield return null;
    }

    public void OnMessage (Message msg)
    {
        if (msg.Type == MessageType.Register) {
            StartCoroutine (ProcessLogin ());
        } else if (msg.Type == MessageType.CheckNicknameResult) {
            JObject json = JObject.Parse (msg.DataAsString);
            // A result for an older spelling counts as rejected, so only the answer for the text
            // now in the field can enable saving.
            bool nameAccepted = System.Convert.ToBoolean (json["result"]) && json["name"].ToString () == m_inputField.text;
            m_saveButton.interactable = nameAccepted;
            m_wrongNicknameText.gameObject.SetActive (!nameAccepted);
        }
    }
}
