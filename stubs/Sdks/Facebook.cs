// Stand-in for the Facebook SDK for Unity (Facebook.Unity): Init initializes at once and calls back; a share
// completes at once, not cancelled and without error. Each step is written to the log; nothing is sent.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result);

    public interface IShareResult
    {
        bool Cancelled { get; }
        string Error { get; }
    }

    public static class FB
    {
        private class ShareResult : IShareResult
        {
            public bool Cancelled { get; set; }
            public string Error { get; set; }
        }

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            Debug.Log("FB: initialized");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            Debug.Log("FB: app activated");
        }

        public static void ShareLink(Uri contentURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            var result = new ShareResult();
            if (!IsInitialized)
            {
                result.Error = "FB.Init() has not been called";
                Debug.Log("FB: share of " + contentURL + " failed: " + result.Error);
            }
            else
            {
                Debug.Log("FB: shared " + contentURL);
            }
            callback?.Invoke(result);
        }
    }
}
