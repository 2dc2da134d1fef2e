/*
 * Shows the cash-out panel: the player's gold and its cash value, whether a WeChat account is
 * bound for withdrawal, and a scrolling list of withdrawal tasks. On enable it resets the scroll,
 * sends task check, list and detail requests for task type 11, and registers handlers. Task detail
 * success, task gain success, money refresh and WeChat bind success all rebuild the panel through
 * Refresh. Refresh reads PlayerInfo and UIDataManager.getCashTaskIDList and builds rows from
 * pooled GetCashRender prefabs. Newbie guide steps 7 and 8 point the hand at the bind and guide
 * buttons, and reaching step 7 starts the bind flow.
 */
using System.Collections.Generic;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GetCashPanelController : MonoBehaviour
{
    Transform content;
    Transform scrollContent;
    Button buttonBack;
    Button buttonRecord;
    Button buttonBindWeiXin;
    Button buttonNewbieGuide;
    TextMeshProUGUI textRedEnvelope0;
    TextMeshProUGUI textCash0;
    TextMeshProUGUI textRedEnvelope;
    TextMeshProUGUI textCash;
    TextMeshProUGUI textBindWeiXin0;
    TextMeshProUGUI textBindWeiXin;

    QMsgReceiver msgReceiver;

    private void Awake()
    {
        this.content = transform.GetChildByName("Content");
        this.scrollContent = transform.GetChildByName("ScrollContent");
        this.buttonBack = transform.GetChildByName("ButtonBack").GetComponent<Button>();
        this.buttonRecord = transform.GetChildByName("ButtonRecord").GetComponent<Button>();
        this.buttonBindWeiXin = transform.GetChildByName("ButtonBindWeiXin").GetComponent<Button>();
        this.buttonNewbieGuide = transform.GetChildByName("ButtonNewbieGuide").GetComponent<Button>();
        this.textRedEnvelope0 = transform.GetChildByName("TextRedEnvelope0").GetComponent<TextMeshProUGUI>();
        this.textRedEnvelope = transform.GetChildByName("TextRedEnvelope").GetComponent<TextMeshProUGUI>();
        this.textBindWeiXin0 = transform.GetChildByName("TextBindWeiXin0").GetComponent<TextMeshProUGUI>();
        this.textBindWeiXin = transform.GetChildByName("TextBindWeiXin").GetComponent<TextMeshProUGUI>();
        this.textCash0 = transform.GetChildByName("TextCash0").GetComponent<TextMeshProUGUI>();
        this.textCash = transform.GetChildByName("TextCash").GetComponent<TextMeshProUGUI>();

        msgReceiver = new QMsgReceiver();
    }

    void OnEnable()
    {
        UIDataManager.Instance.isGetCashPanelOpen = true;

        (this.scrollContent as RectTransform).anchoredPosition = Vector2.zero;

        // Task type 11 is sent in the list and detail requests; the rendered list comes from
        // UIDataManager.getCashTaskIDList instead.
        List<int> taskTypeIDList = new List<int>();
        taskTypeIDList.Add(11);
        // No text or rows change here. They change only when a registered message calls Refresh,
        // so a reused panel shows its previous contents until then.
        HttpManager.Instance.RequestCheckFinishTask(11, 0, -1);
        HttpManager.Instance.RequestTaskList(1, 100, taskTypeIDList);
        HttpManager.Instance.RequestTaskDetail(1, 100, taskTypeIDList);

        // Four message types share one handler and all rebuild the panel the same way. Each
        // registration has a matching removal in OnDisable.
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RequestTaskDetailSuccess, OnRequestTaskDetailSuccess);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RequestTaskGainSuccess, OnRequestTaskDetailSuccess);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RefreshMoney, OnRequestTaskDetailSuccess);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.WeiXinBindSuccess, OnRequestTaskDetailSuccess);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Goto_Next_Guide_Step, OnGotoNextGuideStep);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Newbie_Guide_Get_Hand_Position, OnNewbieGuideGetHandPosition);

        SoundEffectManager.Instance.PlayOpenPanel2Audio();
    }

    void OnNewbieGuideGetHandPosition(params object[] paramList)
    {
        // Responds only to step 8 and only during the newbie guide. It sends the guide button's
        // screen position back with the same step number.
        int step = (int)paramList[0];
        if (step == 8)
        {
            if (UIDataManager.Instance.isInNewbieGuide)
            {
                Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(MainUIManager.Instance.UICamera, this.buttonNewbieGuide.transform.position);
                QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Newbie_Guide_Show_Hand, screenPos, step);
            }
        }
    }

    void OnGotoNextGuideStep(params object[] paramList)
    {
        int step = (int)paramList[0];
        // Reaching step 7 runs the bind button's handler, including its click sound and the
        // already-bound check.
        if (step == 7)
        {
            OnButtonBindWeiXinClick();
        }
    }

    void OnRequestTaskDetailSuccess(params object[] paramList)
    {
        Refresh();
    }

    void Start()
    {
        this.buttonBack.onClick.AddListener(OnButtonBackClick);
        this.buttonRecord.onClick.AddListener(OnButtonRecordClick);
        this.buttonBindWeiXin.onClick.AddListener(OnButtonBindWeiXinClick);

        // Start runs once per instance, so the step 7 hand on the bind button is sent only when
        // this pooled panel is first created, not on later re-enables.
        if (UIDataManager.Instance.isInNewbieGuide)
        {
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(MainUIManager.Instance.UICamera, this.buttonBindWeiXin.transform.position);
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Newbie_Guide_Show_Hand, screenPos, 7);
        }
    }

    private void Refresh()
    {
        Debug.LogError("GetCashPanel Refresh!!");
        
        // Both pairs of texts show identical values. The cash figure is gold divided by 10000,
        // passed through FormatFloatDot2 and wrapped in a green color tag.
        this.textRedEnvelope0.text = "" + PlayerInfo.Instance.gold;
        this.textCash0.text = "约 <color=#49bc54>" + StaticFunction.Instance.FormatFloatDot2(PlayerInfo.Instance.gold / 10000) + "</color> 元";
        this.textRedEnvelope.text = "" + PlayerInfo.Instance.gold;
        this.textCash.text = "约 <color=#49bc54>" + StaticFunction.Instance.FormatFloatDot2(PlayerInfo.Instance.gold / 10000) + "</color> 元";

        // A wxopenId equal to the empty string selects the unbound texts and shows the bind
        // button. Any other value shows the bound texts and hides the button.
        if (PlayerInfo.Instance.wxopenId == "")
        {
            this.textBindWeiXin0.text = "您尚未绑定提现微信";
            this.textBindWeiXin.text = "您尚未绑定提现微信";
            this.buttonBindWeiXin.gameObject.SetActive(true);
        }
        else
        {
            this.textBindWeiXin0.text = "您已绑定提现微信";
            this.textBindWeiXin.text = "您已绑定提现微信";
            this.buttonBindWeiXin.gameObject.SetActive(false);
        }
        
        List<TaskInfo> taskInfoList = new List<TaskInfo>();
        List<int> taskIDList = UIDataManager.Instance.getCashTaskIDList;
        for (int i = 0; i < taskIDList.Count; i++)
        {
            // Each ID must be a key of taskInfoDic; a missing ID throws KeyNotFoundException and
            // stops the rebuild. An empty ID list leaves the scroll view with no rows.
            TaskInfo taskInfo = DataManager.Instance.taskInfoDic[taskIDList[i]];
            taskInfoList.Add(taskInfo);
        }

        // Existing rows go back to the pool before new ones are taken, so each refresh replaces
        // the list instead of appending to it.
        for (int i = 0; i < this.scrollContent.childCount; i++)
        {
            Transform child = this.scrollContent.GetChild(i);
            XAssetPoolManager.Instance.ReturnObject(child.gameObject);
        }
        for (int i = 0; i < taskInfoList.Count; i++)
        {
            TaskInfo taskInfo = taskInfoList[i];

            GameObject getCashRender = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/GetCash/GetCashRender.prefab");
            // Passing false keeps the prefab's local layout values when it is placed under the
            // scroll content.
            getCashRender.transform.SetParent(this.scrollContent, false);
            getCashRender.GetComponent<GetCashRenderController>().SetData(taskInfo);
        }
    }

    void OnDisable()
    {
        UIDataManager.Instance.isGetCashPanelOpen = false;

        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RequestTaskDetailSuccess, OnRequestTaskDetailSuccess);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RequestTaskGainSuccess, OnRequestTaskDetailSuccess);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RefreshMoney, OnRequestTaskDetailSuccess);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.WeiXinBindSuccess, OnRequestTaskDetailSuccess);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Goto_Next_Guide_Step, OnGotoNextGuideStep);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Newbie_Guide_Get_Hand_Position, OnNewbieGuideGetHandPosition);
    }

    void OnDestroy()
    {
        this.buttonBack.onClick.RemoveListener(OnButtonBackClick);
        this.buttonRecord.onClick.RemoveListener(OnButtonRecordClick);
        this.buttonBindWeiXin.onClick.RemoveListener(OnButtonBindWeiXinClick);
    }

    void OnButtonBackClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        Close();
    }

    void OnButtonRecordClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        GameObject getCashRecordPanel = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/GetCash/GetCashRecordPanel.prefab");
        MainUIManager.Instance.AddPopup(getCashRecordPanel);
    }

    void OnButtonBindWeiXinClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        // A non-empty wxopenId counts as already bound: the panel shows a tip and skips the WeChat
        // login.
        if (PlayerInfo.Instance.wxopenId != "")
        {
            AlertManager.Instance.ShowTips("您已绑定过微信！");
            return;
        }

        WeChatManager.Instance.WeChatLogin();
    }

    void Close()
    {
        XAssetPoolManager.Instance.ReturnObject(gameObject);
    }
}
