/*
 * Shows a blocking panel when the server reports a game version different from the running build.
 * On a GameVersion message it compares the JSON "version" field with Application.version, then
 * disconnects, fades the screen in and activates m_content. Close fades out and hides this object.
 */
using LS3ServerLib;
using LS3Client;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class GameVersionController : MonoBehaviour
{
    [SerializeField] public GameObject m_content;


    /* Mono behaviour */

    void OnEnable ()
    {
        LS3Client.Client.OnServerMessage += OnMessage;
    }

    void OnDisable ()
    {
        LS3Client.Client.OnServerMessage -= OnMessage;
    }

    /* Public methods */

    public void Close ()
    {
        MonoBehaviourSingleton<ScreenFader>.Instance.FadeOut ();
        gameObject.SetActive (false);
    }

    /* Event listeners */

    public void OnMessage (Message msg)
    {
        if (msg.Type == MessageType.GameVersion) {
            JObject json = JObject.Parse (msg.DataAsString);
            string version = (string)json["version"];
            string currentVersion = UnityEngine.Application.version;

            // Inside the editor a mismatch is ignored, so development builds keep their
            // connection.
            if (version != currentVersion && !Application.isEditor) {
                Client.Instance.Disconnect ();
                MonoBehaviourSingleton<ScreenFader>.Instance.FadeIn ();
                m_content.SetActive (true);
            }
        }
    }
}
