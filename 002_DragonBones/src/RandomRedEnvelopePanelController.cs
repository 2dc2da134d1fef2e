/*
 * Shows a panel with a pop-in animation and marks it open in UIDataManager while it is enabled.
 * The Open button runs a readiness check on Android, logs a BI event and asks AnyThinkManager for
 * a rewarded video tagged Random_Red_Envelope. When a RewardedVideoClosed message with that tag
 * arrives, the current red envelope is claimed over HTTP and the panel goes back to the pool. The
 * Close button returns it to the pool without claiming anything.
 */
using System.Collections.Generic;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Red envelope the farm HUD offers every 90 s; opening it plays a video that claims the current
/// red envelope. Closing restarts the HUD's wait.
/// </summary>
public class RandomRedEnvelopePanelController : MonoBehaviour
{
    Transform content;
    Button buttonOpen;
    Button buttonClose;

    /// <summary>
    /// One receiver serves both the registration in OnEnable and the removal in OnDisable, so the
    /// video handler is attached only while the panel is enabled.
    /// </summary>
    QMsgReceiver msgReceiver;

    void Awake()
    {
        msgReceiver = new QMsgReceiver();

        this.content = transform.GetChildByName("Content");
        this.buttonOpen = transform.GetChildByName("ButtonOpen").GetComponent<Button>();
        this.buttonClose = transform.GetChildByName("ButtonClose").GetComponent<Button>();
    }

    void OnEnable()
    {
        UIDataManager.Instance.isRandomRedEnvelopePanelOpen = true;
        UIDataManager.Instance.randomRedEnvelopePanelOpenCount++;

        // Scale restarts at 0.4 on every enable, grows to 1.1 over 0.3 s and settles at 1 over 0.1
        // s, 0.4 s in all.
        content.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        Sequence mySquence = DOTween.Sequence();
        mySquence.Append(content.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f));
        mySquence.Append(content.DOScale(new Vector3(1f, 1f, 1f), 0.1f));

        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);

        SoundEffectManager.Instance.PlayOpenPanelAudio();
    }

    void OnRewardedVideoClosed(params object[] paramList)
    {
        // Videos shown with any other tag are ignored here.
        if (paramList[0].ToString() == ShowRewardedVideoType.Random_Red_Envelope.ToString())
        {
            HttpManager.Instance.RequestProfitTaskGain(DataManager.Instance.currentRedEnvelopeInfo.redEnvelopeInfoID, 1);
            Close();
        }
    }

    void Start()
    {
        // Button listeners are added once in Start and removed in OnDestroy, so repeated enable
        // and disable cycles do not add them twice.
        this.buttonOpen.onClick.AddListener(OnButtonOpenClick);
        this.buttonClose.onClick.AddListener(OnButtonCloseClick);
    }

    void OnDisable()
    {
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);

        // Records when the panel went away, whichever path closed it: the claimed video or the
        // Close button.
        UIDataManager.Instance.lastRandomRedEnvelopeTime = Time.time;
        UIDataManager.Instance.isRandomRedEnvelopePanelOpen = false;
    }

    void OnDestroy()
    {
        this.buttonOpen.onClick.RemoveListener(OnButtonOpenClick);
        this.buttonClose.onClick.RemoveListener(OnButtonCloseClick);
    }

    void OnButtonOpenClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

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
            {BIEventName.farm_random_envelope.ToString(), 1},
        };
        BIManager.Instance.Track(BIEventName.farm_random_envelope.ToString(), data);

        AnyThinkManager.Instance.ShowRewardedVideo(ShowRewardedVideoType.Random_Red_Envelope.ToString());
    }

    void OnButtonCloseClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        Close();
    }

    void Close()
    {
        XAssetPoolManager.Instance.ReturnObject(gameObject);
    }
}
