/*
 * Offers a rewarded video through a button and, when the video rewards the player, doubles
 * PlayerCommand.MoneyMultiplier for a set number of seconds while showing a countdown. A coroutine
 * enables the button once a video is loaded. Clicking shows the video and disables the button. The
 * reward handler starts a once-a-second timer that halves the multiplier again when time runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GoogleMobileAds.Api;
using System;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class WatchVideoButton : MonoBehaviour
{
    public ObscuredInt BonusDurationInSeconds = 300;
    private Button m_btn;
    [SerializeField] private TextMeshProUGUI m_timerText;
    private ObscuredInt m_bonusTimeElapsed = 0;
    private ObscuredBool m_started = false;

    void Awake()
    {
        m_btn = GetComponent<Button>();
        m_btn.onClick.AddListener(OnClick);

        // Stays disabled until the polling coroutine sees a loaded video.
        m_btn.interactable = false;
    }

    // Use this for initialization
    void Start()
    {
        MonoBehaviourSingleton<AdController>.Instance.RewardVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        UpdateInteractibleColor();
    }
    private void OnDestroy()
    {
        RewardBasedVideoAd.Instance.OnAdRewarded -= HandleRewardBasedVideoRewarded;
    }
    private void OnEnable()
    {
        // Coroutines stop when the object is deactivated, so polling restarts on each enable.
        StartCoroutine(CheckIsRewardVideoLoaded());
        UpdateInteractibleColor();
    }
    IEnumerator CheckIsRewardVideoLoaded()
    {
        while (true)
        {
            // Polling is skipped while the bonus runs or while the button is already enabled.
            if (!m_started && !m_btn.interactable && MonoBehaviourSingleton<AdController>.Instance.RewardVideo!=null)
            {
                bool loaded = MonoBehaviourSingleton<AdController>.Instance.RewardVideo.IsLoaded();
                if (m_btn.interactable != loaded)
                {
                    m_btn.interactable = loaded;
                    UpdateInteractibleColor();
                }
            }

            yield return new WaitForSecondsRealtime(2);
        }
    }

    void TimeCounter()
    {
        // The first tick shows the full time, 05:00 for 300 seconds, and the last shows 00:01
        // before the bonus ends.
        TimeSpan timeSpan = TimeSpan.FromSeconds(BonusDurationInSeconds - m_bonusTimeElapsed);
        m_timerText.text = String.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
        m_bonusTimeElapsed++;

        if (m_bonusTimeElapsed >= BonusDurationInSeconds)
        {
            // The method name string must match this method for the repeating call to stop.
            CancelInvoke("TimeCounter");
            m_started = false;
            PlayerCommand.MoneyMultiplier /= 2;
        }
    }

    void OnClick()
    {
        MonoBehaviourSingleton<AdController>.Instance.RewardVideo.Show();
        m_btn.interactable = false;
        UpdateInteractibleColor();
    }

    protected virtual void UpdateInteractibleColor()
    {
        if (m_timerText != null)
        {
            // The timer text shows while the button is disabled and hides once it can be pressed.
            m_timerText.gameObject.SetActive(!m_btn.interactable);
        }
    }

    #region Reward Video Handlers
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        m_started = true;
        m_bonusTimeElapsed = 0;
        PlayerCommand.MoneyMultiplier *= 2;
        InvokeRepeating("TimeCounter", 0.0f, 1.0f);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ad:videoRewarded", Player.Instance.Day);
    }
    #endregion
}
