// Stand-in for the AnyThink (TopOn) ads SDK's Api types: ads are "loaded" at once and shown as closed at once (no network).
using System.Collections.Generic;
using UnityEngine;

namespace AnyThinkAds.Api
{
    /// <summary>
    /// The real SDK's listener also declares load-fail and play start, end, fail and click
    /// callbacks, so classes built against this interface need not define them.
    /// </summary>
    public interface ATRewardedVideoListener
    {
        void onRewardedVideoAdLoaded(string placementId);
        void onReward(string placementId);
        void onRewardedVideoAdPlayClosed(string placementId, bool isReward);
    }

    public interface ATInterstitialAdListener
    {
        void onInterstitialAdLoad(string placementId);
        void onInterstitialAdClose(string placementId);
    }

    public interface ATNativeBannerAdListener
    {
        void onAdLoaded(string placementId);
    }

    public class ATRect
    {
        public int x, y, width, height;

        public ATRect(int x, int y, int width, int height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }
    }

    public class ATNativeItemProperty
    {
        public int x, y, width, height, textSize;
        public string backgroundColor, textColor;

        public ATNativeItemProperty(int x, int y, int width, int height, string backgroundColor, string textColor, int textSize)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
            this.backgroundColor = backgroundColor; this.textColor = textColor; this.textSize = textSize;
        }
    }

    /// <summary>config is an ATNativeConfig (that SDK type sits in the game's own assembly).</summary>
    public class ATNativeAdView
    {
        public object config;

        public ATNativeAdView(object config) { this.config = config; }
    }

    /// <summary>Placement ids loaded and not shown yet; cleared by Engine.Reset.</summary>
    internal static class ATAdCache
    {
        public static readonly HashSet<string> ready = new HashSet<string>();

        static ATAdCache()
        {
            Engine.OnReset += () => ready.Clear();
        }
    }

    public class ATRewardedVideo
    {
        public static readonly ATRewardedVideo Instance = new ATRewardedVideo();
        ATRewardedVideoListener listener;

        public void setListener(ATRewardedVideoListener listener) { this.listener = listener; }

        public void loadVideoAd(string placementId, Dictionary<string, string> pairs)
        {
            // The placement becomes ready and the loaded callback runs before this call returns,
            // whereas the real SDK loads over the network, reports later and can report a load
            // failure instead.
            ATAdCache.ready.Add(placementId);
            if (listener != null) listener.onRewardedVideoAdLoaded(placementId);
        }

        public bool hasAdReady(string placementId) { return ATAdCache.ready.Contains(placementId); }

        /// <summary>A ready video "plays" to its end at once: onReward, then onRewardedVideoAdPlayClosed.</summary>
        public void showAd(string placementId)
        {
            if (!ATAdCache.ready.Remove(placementId)) return;
            Debug.Log("ATRewardedVideo: show " + placementId);
            if (listener == null) return;
            listener.onReward(placementId);
            listener.onRewardedVideoAdPlayClosed(placementId, true);
        }
    }

    public class ATInterstitialAd
    {
        public static readonly ATInterstitialAd Instance = new ATInterstitialAd();
        ATInterstitialAdListener listener;

        public void setListener(ATInterstitialAdListener listener) { this.listener = listener; }

        public void loadInterstitialAd(string placementId, Dictionary<string, object> pairs)
        {
            ATAdCache.ready.Add(placementId);
            if (listener != null) listener.onInterstitialAdLoad(placementId);
        }

        public bool hasInterstitialAdReady(string placementId) { return ATAdCache.ready.Contains(placementId); }

        /// <summary>A ready interstitial shows and is closed at once.</summary>
        public void showInterstitialAd(string placementId)
        {
            if (!ATAdCache.ready.Remove(placementId)) return;
            Debug.Log("ATInterstitialAd: show " + placementId);
            if (listener != null) listener.onInterstitialAdClose(placementId);
        }
    }

    public class ATNativeAd
    {
        public static readonly ATNativeAd Instance = new ATNativeAd();

        public void loadNativeAd(string placementId, Dictionary<string, object> pairs) { ATAdCache.ready.Add(placementId); }

        public bool hasAdReady(string placementId) { return ATAdCache.ready.Contains(placementId); }

        /// <summary>Shows (logs) the loaded native ad in the view; it stays until cleanAdView.</summary>
        public void renderAdToScene(string placementId, ATNativeAdView anyThinkNativeAdView)
        {
            if (!ATAdCache.ready.Remove(placementId)) return;
            Debug.Log("ATNativeAd: show " + placementId);
        }

        /// <summary>
        /// This stub's body is empty, while the SDK's call removes the native ad view it rendered.
        /// </summary>
        public void cleanAdView(string placementId, ATNativeAdView anyThinkNativeAdView) { }
    }
}
