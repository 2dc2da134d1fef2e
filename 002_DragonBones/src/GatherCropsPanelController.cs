/*
 * Shows the crop-harvest choice popup. It has a pop-in animation, a plain collect button, a double
 * button that plays a rewarded video, and a close button. Both collect paths send Farm_Gather_Crop
 * and then return the panel to XAssetPoolManager: the plain collect sends false, and a finished
 * rewarded video sends true. The rewarded-video listener is registered in OnEnable and removed in
 * OnDisable. Button listeners are added once in Start and removed in OnDestroy, so a pooled panel
 * that is enabled many times keeps one set of listeners.
 */
using System.Collections.Generic;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

public class GatherCropsPanelController : MonoBehaviour
{
    Transform content;
    Button buttonGet;
    Button buttonDouble;
    Button buttonClose;

    QMsgReceiver msgReceiver;

    void Awake()
    {
        msgReceiver = new QMsgReceiver();

        this.content = transform.GetChildByName("Content");
        this.buttonGet = transform.GetChildByName("ButtonGet").GetComponent<Button>();
        this.buttonDouble = transform.GetChildByName("ButtonDouble").GetComponent<Button>();
        this.buttonClose = transform.GetChildByName("ButtonClose").GetComponent<Button>();
    }

    void OnEnable()
    {
        UIDataManager.Instance.isGatherCropsPanelOpen = true;

        // The content starts at 0.4 scale, grows to 1.1 over 0.3 s, then settles to 1.0 over 0.1
        // s, giving a 0.4 s overshoot pop.
        content.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        Sequence mySquence = DOTween.Sequence();
        mySquence.Append(content.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f));
        mySquence.Append(content.DOScale(new Vector3(1f, 1f, 1f), 0.1f));

        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);

        SoundEffectManager.Instance.PlayOpenPanelAudio();

        // GatherCropsSuccessPanelController increments this same counter, so opening either panel
        // advances it. Here each value divisible by 4 (4, 8, 12...) schedules a half interstitial
        // 0.8 s later.
        UIDataManager.Instance.gatherCropsSuccessPanelOpenCount++;
        if (UIDataManager.Instance.gatherCropsSuccessPanelOpenCount % 4 == 0)
        {
            Invoke("ShowHalfInterstitialAd", 0.8f);
        }
    }

    void ShowHalfInterstitialAd()
    {
        AnyThinkManager.Instance.ShowHalfInterstitialAd();
    }

    void OnRewardedVideoClosed(params object[] paramList)
    {
        // The first parameter is compared as a string with the Gather_Crops type, so closings of
        // rewarded videos shown for any other type are ignored.
        if (paramList[0].ToString() == ShowRewardedVideoType.Gather_Crops.ToString())
        {
            // GatherCropsSuccessPanelController reads this flag to fly an extra exp icon for red
            // envelope rewards, and clears it in its own Close.
            UIDataManager.Instance.gatherCropsRewardWithExpFlag = true;
            HttpManager.Instance.RequestProfitTaskGain(DataManager.Instance.currentRedEnvelopeInfo.redEnvelopeInfoID, 1);
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Gather_Crop, true);
            Close();
        }
    }

    void Start()
    {
        this.buttonGet.onClick.AddListener(OnButtonGetClick);
        this.buttonDouble.onClick.AddListener(OnButtonDoubleClick);
        this.buttonClose.onClick.AddListener(OnButtonCloseClick);
    }

    void OnDisable()
    {
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);

        UIDataManager.Instance.isGatherCropsPanelOpen = false;
    }

    void OnDestroy()
    {
        this.buttonGet.onClick.RemoveListener(OnButtonGetClick);
        this.buttonDouble.onClick.RemoveListener(OnButtonDoubleClick);
        this.buttonClose.onClick.RemoveListener(OnButtonCloseClick);
    }

    void OnButtonGetClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Gather_Crop, false);

        Close();
    }

    void OnButtonDoubleClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        // The ad is checked for readiness only on Android. Other platforms go straight to tracking
        // and ShowRewardedVideo.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (!AnyThinkManager.Instance.isRewardedVideoReady())
            {
                AlertManager.Instance.ShowTips("视频尚未准备好！");
                return;
            }
        }

        Dictionary<string, object> data = new Dictionary<string, object>()
        {
            {"farm_gather_crops", 1},
        };
        BIManager.Instance.Track(BIEventName.farm_gather_crops.ToString(), data);

        AnyThinkManager.Instance.ShowRewardedVideo(ShowRewardedVideoType.Gather_Crops.ToString());
    }

    void OnButtonCloseClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        Close();
    }

    void Close()
    {
        // The panel is handed back to the pool rather than destroyed, which is why the
        // Start/OnDestroy and OnEnable/OnDisable pairings above matter.
        XAssetPoolManager.Instance.ReturnObject(gameObject);
    }
}
