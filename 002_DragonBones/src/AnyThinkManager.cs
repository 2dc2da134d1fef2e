/*
 * Wraps the AnyThink SDK for all of the game's ads. Awake registers this object as listener and
 * preloads the rewarded video, both interstitial placements and the native ad. Each show method
 * checks readiness first and, when nothing is ready, only starts a load. For a rewarded video, the
 * type and callback given to ShowRewardedVideo are kept until the SDK's close callback, which
 * decides from the reward flags whether to report, call back and broadcast. A native view lives in
 * ATManager.anyThinkNativeAdView from showNative until cleanView.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QFramework;
using AnyThinkAds.Api;

/// <summary>
/// Rewarded video, interstitial (full and half screen) and native ads through the AnyThink SDK. A
/// rewarded video closed with its reward is told to the server (ad/finish), runs its callback and
/// sends QMsgType.RewardedVideoClosed with the type that opened it and the callback; every shown ad
/// is loaded again for the next time.
/// </summary>
public class AnyThinkManager : MonoBehaviour, ATRewardedVideoListener, ATInterstitialAdListener
{
    /// <summary>
    /// Set in Awake; with more than one instance, the last one to wake wins.
    /// </summary>
    public static AnyThinkManager Instance;

    private const string rewardedVideoPlacementId = "b5f7c3b2e4f1a1";
    private const string interstitialPlacementId = "b5f7c3b2e5a2b2";
    private const string halfInterstitialPlacementId = "b5f7c3b2e6b3c3";
    private const string nativePlacementId = "b5f7c3b2e7c4d4";

    /// <summary>
    /// Set only by a ShowRewardedVideo that actually shows, and read on close; it keeps the last
    /// type after a close.
    /// </summary>
    private string rewardedVideoType = ShowRewardedVideoType.None.ToString();
    /// <summary>
    /// Cleared on every close, so one show runs its callback at most once.
    /// </summary>
    private Action rewardedVideoCallback;
    /// <summary>
    /// Reset to false on each show and set by onReward, so a reward from an earlier show does not
    /// count for the next one.
    /// </summary>
    private bool isRewarded;

    void Awake()
    {
        Instance = this;
        // Keeps the SDK listener alive across scene loads.
        DontDestroyOnLoad(this);

        ATManager.loadToolsPlugins();
        // Listeners are set before the first loads so that their load callbacks reach this object.
        ATRewardedVideo.Instance.setListener(this);
        ATInterstitialAd.Instance.setListener(this);
        loadRewardedVideo();
        ATInterstitialAd.Instance.loadInterstitialAd(interstitialPlacementId, new Dictionary<string, object>());
        loadHalfInterstitialAd();
        ATNativeAd.Instance.loadNativeAd(nativePlacementId, new Dictionary<string, object>());
    }

    // 激励视频
    void loadRewardedVideo()
    {
        ATRewardedVideo.Instance.loadVideoAd(rewardedVideoPlacementId, new Dictionary<string, string>());
    }

    public bool isRewardedVideoReady()
    {
        return ATRewardedVideo.Instance.hasAdReady(rewardedVideoPlacementId);
    }

    /// <summary>
    /// type comes back as the first parameter of RewardedVideoClosed, the callback as the second.
    /// Nothing is sent when no video is ready; it is loaded again instead.
    /// </summary>
    public void ShowRewardedVideo(string type, Action callback = null)
    {
        // On every platform an unready video only logs and starts a load; the callback is never
        // called and no message is sent, so callers that need feedback check isRewardedVideoReady
        // first.
        if (!isRewardedVideoReady())
        {
            Debug.Log("AnyThinkManager: rewarded video not ready");
            loadRewardedVideo();
            return;
        }
        rewardedVideoType = type;
        rewardedVideoCallback = callback;
        isRewarded = false;
        // Tracked before the SDK call, so the event counts shows that passed the readiness check.
        Track(BIEventName.show_ad, "type", type);
        ATRewardedVideo.Instance.showAd(rewardedVideoPlacementId);
    }

    public void onRewardedVideoAdLoaded(string placementId)
    {
        ATManager.printLogI("onRewardedVideoAdLoaded: " + placementId);
    }

    public void onReward(string placementId)
    {
        isRewarded = true;
    }

    public void onRewardedVideoAdPlayClosed(string placementId, bool isReward)
    {
        // Type and callback are copied and the callback cleared before the reload and the early
        // return, so a close without reward also drops the pending callback.
        string type = rewardedVideoType;
        Action callback = rewardedVideoCallback;
        rewardedVideoCallback = null;
        loadRewardedVideo();
        // Either an earlier onReward or the SDK's own isReward flag counts as rewarded; with
        // neither, nothing is reported, called or sent.
        if (!isRewarded && !isReward)
        {
            return;
        }
        // The order is server report, then the callback, then the broadcast; listeners such as the
        // lottery panel filter the message by its type string, e.g. "Lottery".
        HttpManager.Instance.RequestADFinish();
        if (callback != null)
        {
            callback();
        }
        QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.RewardedVideoClosed, type, callback);
    }

    // 插屏
    public void ShowInterstitialAd()
    {
        ShowInterstitial(interstitialPlacementId);
    }

    public void ShowHalfInterstitialAd()
    {
        ShowInterstitial(halfInterstitialPlacementId);
    }

    public bool IsHalfInterstitialAdReady()
    {
        return ATInterstitialAd.Instance.hasInterstitialAdReady(halfInterstitialPlacementId);
    }

    public void loadHalfInterstitialAd()
    {
        ATInterstitialAd.Instance.loadInterstitialAd(halfInterstitialPlacementId, new Dictionary<string, object>());
    }

    void ShowInterstitial(string placementId)
    {
        // An unready placement only starts a load, and nothing is tracked.
        if (!ATInterstitialAd.Instance.hasInterstitialAdReady(placementId))
        {
            ATInterstitialAd.Instance.loadInterstitialAd(placementId, new Dictionary<string, object>());
            return;
        }
        Track(BIEventName.show_interstitial_ad, "placementId", placementId);
        ATInterstitialAd.Instance.showInterstitialAd(placementId);
    }

    public void onInterstitialAdLoad(string placementId)
    {
        ATManager.printLogI("onInterstitialAdLoad: " + placementId);
    }

    public void onInterstitialAdClose(string placementId)
    {
        // The half-screen one is loaded again by its panels (loadHalfInterstitialAd).
        if (placementId == interstitialPlacementId)
        {
            ATInterstitialAd.Instance.loadInterstitialAd(placementId, new Dictionary<string, object>());
        }
    }

    // 原生
    public void showNative()
    {
        // With no native ad ready, one is loaded and the call returns; showNative must be called
        // again to show it.
        if (!ATNativeAd.Instance.hasAdReady(nativePlacementId))
        {
            ATNativeAd.Instance.loadNativeAd(nativePlacementId, new Dictionary<string, object>());
            return;
        }
        ATNativeConfig config = new ATNativeConfig();
        config.parentProperty = new ATNativeItemProperty(0, 1280, 1080, 640, "#ffffff", "", 0);
        config.titleProperty = new ATNativeItemProperty(20, 20, 1040, 60, "", "#000000", 16);
        config.ctaButtonProperty = new ATNativeItemProperty(20, 540, 1040, 80, "#ff0000", "#ffffff", 16);
        // The view is stored in ATManager so that cleanView can remove it later.
        ATManager.anyThinkNativeAdView = new ATNativeAdView(config);
        Track(BIEventName.show_native_ad, "placementId", nativePlacementId);
        ATNativeAd.Instance.renderAdToScene(nativePlacementId, ATManager.anyThinkNativeAdView);
    }

    public void cleanView()
    {
        // Without a shown view there is nothing to clean, and no new load starts.
        if (ATManager.anyThinkNativeAdView == null)
        {
            return;
        }
        ATNativeAd.Instance.cleanAdView(nativePlacementId, ATManager.anyThinkNativeAdView);
        ATManager.anyThinkNativeAdView = null;
        // Cleaning also preloads the next native ad.
        ATNativeAd.Instance.loadNativeAd(nativePlacementId, new Dictionary<string, object>());
    }

    void Track(BIEventName eventName, string key, string value)
    {
        // Tracking is skipped when BIManager has no instance, so ads still work without it.
        if (BIManager.Instance == null)
        {
            return;
        }
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add(key, value);
        BIManager.Instance.Track(eventName.ToString(), data);
    }
}
