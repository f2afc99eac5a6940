// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): a load makes the ad ready at once; Show raises
// opening (interstitial) or the reward (video), then closed, and the ad is no longer loaded. Every step is logged.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("Ads: initialized for app " + appId);
        }
    }

    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class InterstitialAd
    {
        private readonly string m_adUnitId;
        private bool m_loaded;

        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            m_adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            m_loaded = true;
            Debug.Log("Ads: interstitial " + m_adUnitId + " loaded");
        }

        public bool IsLoaded()
        {
            return m_loaded;
        }

        public void Show()
        {
            if (!m_loaded)
            {
                Debug.Log("Ads: interstitial " + m_adUnitId + " is not loaded");
                return;
            }
            m_loaded = false;
            Debug.Log("Ads: interstitial " + m_adUnitId + " shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Debug.Log("Ads: interstitial " + m_adUnitId + " closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd s_instance = new RewardBasedVideoAd();
        private string m_adUnitId;
        private bool m_loaded;

        public static RewardBasedVideoAd Instance => s_instance;

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        private RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            m_adUnitId = adUnitId;
            m_loaded = true;
            Debug.Log("Ads: reward video " + m_adUnitId + " loaded");
        }

        public bool IsLoaded()
        {
            return m_loaded;
        }

        public void Show()
        {
            if (!m_loaded)
            {
                Debug.Log("Ads: reward video is not loaded");
                return;
            }
            m_loaded = false;
            Debug.Log("Ads: reward video " + m_adUnitId + " shown and watched to the end");
            // Type and amount are fixed here; the real SDK takes them from the ad unit's reward
            // settings.
            OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 });
            Debug.Log("Ads: reward video " + m_adUnitId + " closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
