/*
 * Loads and shows Google Mobile Ads interstitial and rewarded video ads as a singleton component.
 * Awake reads the persisted ad switch, initializes the SDK, then creates and loads one ad of each
 * kind; each ad is loaded again after it closes. Showing starts a coroutine that waits in real
 * time for the ad to finish loading. The persisted switch gates only the interstitial; rewarded
 * video loads and shows regardless of it.
 */
using System;
using System.Collections;
using UnityEngine;
using GoogleMobileAds.Api;
using CodeStage.AntiCheat.ObscuredTypes;

public class AdController : MonoBehaviourSingleton<AdController>
{
    #region Interstitial
    private InterstitialAd m_interstitial;
    private AdRequest m_interstitialAdRequest;
    private Coroutine m_showInterstitialCoroutine;
    #endregion

    #region RewardVideo
    /// <summary>
    /// Public so other components can subscribe to its events; it holds the SDK's shared rewarded
    /// video instance.
    /// </summary>
    public RewardBasedVideoAd RewardVideo;
    private AdRequest m_rewardVideoAdRequest;
    private Coroutine m_showRewardedVideoCoroutine;
    #endregion

    //if allow ad
    public bool AllowAD = true;
    /// <summary>
    /// Key under which the ad switch is kept in obscured player prefs; reading it gives true when
    /// it was never written.
    /// </summary>
    private static string allowAdPrefName = "ada";

    #region Unity Functions
    public string appID = "YOUR_ADMOB_APP_ID";
    #region Interstitial ID
    public string interstitialAndroid = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    public string interstitialIOS = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    #endregion
    #region Rewarded Video ID
    public string rewardVideoAndroid = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";
    public string rewardVideoIOS = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";
    #endregion
    // Use this for initialization
    void Awake()
    {
        // The switch is read before any request, so a player who turned ads off never loads an
        // interstitial.
        AllowAD = ObscuredPrefs.GetBool(allowAdPrefName, true);
        MobileAds.Initialize(this.appID);
        #region Interstitial
        CreateInterstitial();
        RequestInterstitial();
        #endregion
        #region Rewarded Video
        CreateRewardVideoAD();
        RequestRewardVideoAD();
        #endregion
    }

    #region Interstitial
    void CreateInterstitial()
    {
        // The iOS unit ID is used on iPhone players and the Android one on every other platform,
        // the editor included.
        string adMobUnitId = Application.platform == RuntimePlatform.IPhonePlayer ? this.interstitialIOS : this.interstitialAndroid;
        m_interstitial = new InterstitialAd(adMobUnitId);
        // One built request is kept and reused for every later load.
        m_interstitialAdRequest = new AdRequest.Builder().Build();
        m_interstitial.OnAdClosed += OnInterstitialClosed;
        m_interstitial.OnAdOpening += OnInterstitialOpening;
    }
    void RequestInterstitial()
    {
        if (m_interstitial == null)
        {
            Debug.Log("Interstitial is not created");
            return;
        }
        if (!AllowAD)
        {
            return;
        }
        m_interstitial.LoadAd(m_interstitialAdRequest);
    }
    public void DisallowAd()
    {
        // Persisting false keeps interstitials off in later sessions; an interstitial already
        // loaded is not shown, because ShowInterstitial checks the flag.
        AllowAD = false;
        ObscuredPrefs.SetBool(allowAdPrefName, false);
    }
    void OnInterstitialClosed(object sender, EventArgs args)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ad:interstitial:closed", Player.Instance.Day);
        // Loading the next interstitial right after a close keeps one ready for the following
        // show.
        RequestInterstitial();
    }
    void OnInterstitialOpening(object sender, EventArgs e)
    {
        // Handle interstitial ad Opening
    }
    public void ShowInterstitial()
    {
        // A pending show loop is stopped, so repeated calls never queue more than one show.
        if (m_showInterstitialCoroutine != null)
        {
            StopCoroutine(m_showInterstitialCoroutine);
            m_showInterstitialCoroutine = null;
        }
        if (m_interstitial == null)
        {
            Debug.Log("Interstitial ad is not created");
            return;
        }
        if (!AllowAD)
        {
            return;
        }
        // An ad not loaded, as after a failed load, is asked for again, so the show below does not
        // wait forever.
        if (!m_interstitial.IsLoaded())
            RequestInterstitial();
        m_showInterstitialCoroutine = StartCoroutine(ShowInterstitialCoroutine());
    }

    IEnumerator ShowInterstitialCoroutine()
    {
        // Polls once a second in real time, so it keeps waiting while the game is paused or
        // timescale is zero, until the load asked for succeeds or a new show replaces it.
        while (!m_interstitial.IsLoaded())
        {
            yield return new WaitForSecondsRealtime(1);
        }
        m_interstitial.Show();
    }
    #endregion
    #region Rewarded Video
    void CreateRewardVideoAD()
    {
        // The SDK shares a single rewarded video object, and the close handler added here is not
        // removed anywhere in this class.
        RewardVideo = RewardBasedVideoAd.Instance;
        m_rewardVideoAdRequest = new AdRequest.Builder().Build();
        RewardVideo.OnAdClosed += OnRewardedVideoCLose;
    }

    void RequestRewardVideoAD()
    {
        string adUnitId = Application.platform == RuntimePlatform.IPhonePlayer ? this.rewardVideoIOS : this.rewardVideoAndroid;
        RewardVideo.LoadAd(this.m_rewardVideoAdRequest, adUnitId);
    }

    void OnRewardedVideoCLose(object sender, EventArgs args)
    {
        // A new rewarded video is requested after each close, so the next show has one to wait
        // for.
        RequestRewardVideoAD();
    }

    public void ShowRewardedVideo()
    {
        // Only one show loop runs at a time, as for the interstitial.
        if (m_showRewardedVideoCoroutine != null)
            StopCoroutine(m_showRewardedVideoCoroutine);
        m_showRewardedVideoCoroutine = StartCoroutine(ShowRewardedVideoCoroutine());
    }
    IEnumerator ShowRewardedVideoCoroutine()
    {
        while (!RewardVideo.IsLoaded())
        {
            yield return new WaitForSecondsRealtime(1);
        }
        RewardVideo.Show();
    }
    #endregion
    #endregion
}
