/*
 * A button component that, when tapped, shares a store link through the Facebook SDK and gives the
 * player one gold on a completed share.
 */
using System;
using Facebook.Unity;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
[RequireComponent(typeof(Button))]
public class FacebookShare : MonoBehaviour
{
    public Button m_btn;
    private string m_text = string.Empty;

    public void Start()
    {
        m_btn = GetComponent<Button>();
        m_btn.onClick.AddListener(OnClick);
        // The button starts hidden; GreatNotification shows it once its text is set.
        gameObject.SetActive(false);
    }

    public void SetText(string t)
    {
        m_text = t;
    }

    /// <summary>
    /// The button hides while the share is in progress, so a second tap cannot start another share;
    /// ShareResult decides whether it comes back.
    /// </summary>
    private void OnClick()
    {
        FB.ShareLink(contentURL: new Uri("https://play.google.com/store/apps/details?id=com.example.game"), callback: ShareResult);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A cancelled share counts as a failure and brings the button back for a retry.
    /// </summary>
    private void ShareResult(IShareResult result)
    {
        if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
        {
            Debug.LogWarning("Failed to facebook share " + result.Error);
            GameAnalytics.NewDesignEvent("social:FacebookShareFailed");
            gameObject.SetActive(true);
        }
        else
        {
            GameAnalytics.NewDesignEvent("social:FacebookShare");
            State s = Player.Instance.GetPlayerState("gold");
            s.Value = s.Value + 1f;
            gameObject.SetActive(false);
        }
    }
}
