/*
 * Shows the harvest result popup. It pops in, shows the icon and "x" count for the reward type
 * stored in UIDataManager, and on disable flies the matching icon toward its main UI counter. The
 * close button, the mask and newbie guide step 5 all close it by returning it to
 * XAssetPoolManager. While the newbie guide is on, it points the guide hand at the close button
 * once the pop-in ends. It also drives ads from an open counter it shares with the gather panel:
 * ads are shown on open, and on disable the native view is cleared and a half interstitial is
 * preloaded.
 */
using DG.Tweening;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GatherCropsSuccessPanelController : MonoBehaviour
{
    Transform content;
    Button buttonClose;
    Button buttonMask;
    Image imageRedEnvelope;
    Image imageDiamond;
    Image imageStar;
    TextMeshProUGUI textRedEnvelopeCount;

    QMsgReceiver msgReceiver;
    int getRedEnvelopeCount;

    private void Awake()
    {
        msgReceiver = new QMsgReceiver();

        this.content = transform.GetChildByName("Content");
        this.buttonClose = transform.GetChildByName("ButtonClose").GetComponent<Button>();
        this.buttonMask = transform.GetChildByName("Mask").GetComponent<Button>();
        this.imageRedEnvelope = transform.GetChildByName("ImageRedEnvelope").GetComponent<Image>();
        this.imageDiamond = transform.GetChildByName("ImageDiamond").GetComponent<Image>();
        this.imageStar = transform.GetChildByName("ImageStar").GetComponent<Image>();
        this.textRedEnvelopeCount = transform.GetChildByName("TextRedEnvelopeCount").GetComponent<TextMeshProUGUI>();
    }

    void OnEnable()
    {
        UIDataManager.Instance.isGatherCropsSuccessPanelOpen = true;

        content.localScale = new Vector3(0.4f, 0.4f, 0.4f);

        // ani
        Sequence mySquence = DOTween.Sequence();
        mySquence.Append(content.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f));
        mySquence.Append(content.DOScale(new Vector3(1f, 1f, 1f), 0.1f));
        // DoTweenComplete runs only after the 0.4 s scale sequence has finished, so it reads the
        // close button's position at final scale.
        mySquence.AppendCallback(DoTweenComplete);

        // All three icons are hidden first so that a reused pooled panel never keeps a previous
        // reward's icon. A reward type matching none of the three shows no icon, but the count
        // text is still set.
        this.imageRedEnvelope.gameObject.SetActive(false);
        this.imageDiamond.gameObject.SetActive(false);
        this.imageStar.gameObject.SetActive(false);
        if (UIDataManager.Instance.gatherCropsRewardType == GatherCropsRewardType.RedEnvelope)
        {
            this.imageRedEnvelope.gameObject.SetActive(true);
        }
        else if (UIDataManager.Instance.gatherCropsRewardType == GatherCropsRewardType.Diamond)
        {
            this.imageDiamond.gameObject.SetActive(true);
        }
        else if (UIDataManager.Instance.gatherCropsRewardType == GatherCropsRewardType.Exp)
        {
            this.imageStar.gameObject.SetActive(true);
        }
        this.textRedEnvelopeCount.text = "x" + UIDataManager.Instance.gatherCropsRewardCount;

        SoundEffectManager.Instance.PlayGatherPlantSuccessAudio();

        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Goto_Next_Guide_Step, OnGotoNextGuideStep);

        // This counter is shared with GatherCropsPanelController. Counts 5, 10, 15... schedule a
        // half interstitial in 0.8 s. Remainders 2 and 4 (counts 2, 4, 7, 9...) show a native ad,
        // and remainders 1 and 3 show nothing.
        UIDataManager.Instance.gatherCropsSuccessPanelOpenCount++;
        if (UIDataManager.Instance.gatherCropsSuccessPanelOpenCount % 5 == 0)
        {
            Invoke("ShowHalfInterstitialAd", 0.8f);
        }
        else if (UIDataManager.Instance.gatherCropsSuccessPanelOpenCount % 5 == 2 || UIDataManager.Instance.gatherCropsSuccessPanelOpenCount % 5 == 4)
        {
            // 显示信息流广告
            AnyThinkManager.Instance.showNative();
        }
    }
    
    void ShowHalfInterstitialAd()
    {
        AnyThinkManager.Instance.ShowHalfInterstitialAd();
    }

    void DoTweenComplete()
    {
        if (UIDataManager.Instance.isInNewbieGuide)
        {
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(MainUIManager.Instance.UICamera, this.buttonClose.transform.position);
            // The hand is tagged with step 5, the same step on which OnGotoNextGuideStep closes
            // this panel.
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Newbie_Guide_Show_Hand, screenPos, 5);
        }
    }

    void Start()
    {
        this.buttonClose.onClick.AddListener(OnButtonCloseClick);
        this.buttonMask.onClick.AddListener(OnButtonCloseClick);
    }

    void OnDestroy()
    {
        this.buttonClose.onClick.RemoveListener(OnButtonCloseClick);
        this.buttonMask.onClick.RemoveListener(OnButtonCloseClick);
    }

    void OnButtonCloseClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        Close();
    }

    void OnGotoNextGuideStep(params object[] paramList)
    {
        // Only step 5 closes the panel; every other step number is ignored.
        int step = (int)paramList[0];
        if (step == 5)
        {
            Close();
        }
    }

    void OnDisable()
    {
        // Each reward type flies its icon from the matching main UI screen position, carrying the
        // reward count. The extra exp icon is added only for red envelope rewards while the
        // rewarded-video flag is set.
        if (UIDataManager.Instance.gatherCropsRewardType == GatherCropsRewardType.RedEnvelope)
        {
            FlyIconManager.Instance.FlyRedEnvelopeIcon(MainUIManager.Instance.redEnvelopeScreenPosition, UIDataManager.Instance.gatherCropsRewardCount);
            if (UIDataManager.Instance.gatherCropsRewardWithExpFlag)
            {
                FlyIconManager.Instance.FlyExpIcon(MainUIManager.Instance.expScreenPosition);
            }
            SoundEffectManager.Instance.PlayGetRedEnvelopeAudio();
        }
        else if (UIDataManager.Instance.gatherCropsRewardType == GatherCropsRewardType.Diamond)
        {
            FlyIconManager.Instance.FlyDiamondIcon(MainUIManager.Instance.diamondScreenPosition, UIDataManager.Instance.gatherCropsRewardCount);
            SoundEffectManager.Instance.PlayGetDiamondAudio();
        }
        else if (UIDataManager.Instance.gatherCropsRewardType == GatherCropsRewardType.Exp)
        {
            FlyIconManager.Instance.FlyStarIcon(MainUIManager.Instance.expScreenPosition, UIDataManager.Instance.gatherCropsRewardCount);
            SoundEffectManager.Instance.PlayGetExpAudio();
        }

        // This is sent on every disable, whatever the reward type, including none of the three.
        QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.LaterRefreshUserInfo);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Goto_Next_Guide_Step, OnGotoNextGuideStep);

        // 隐藏信息流
        AnyThinkManager.Instance.cleanView();
        //预加载插屏广告
        if (!AnyThinkManager.Instance.IsHalfInterstitialAdReady())
        {
            // A half interstitial is loaded only when none is already ready.
            AnyThinkManager.Instance.loadHalfInterstitialAd();
        }

        UIDataManager.Instance.isGatherCropsSuccessPanelOpen = false;
    }

    void Close()
    {
        XAssetPoolManager.Instance.ReturnObject(gameObject);

        // The flag is cleared after the pool call, so anything that runs during ReturnObject still
        // sees it set. That includes OnDisable, if the pool deactivates the object there.
        UIDataManager.Instance.gatherCropsRewardWithExpFlag = false;
    }
}
