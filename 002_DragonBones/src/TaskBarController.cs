/*
 * Shows one task from today's task list in a compact bar and lets the player act on it. Refresh
 * picks the list by day parity, resolves each ID through DataManager, and keeps the first task
 * whose reward is not collected in selectedTaskInfo. The open-bar handler and the Go button both
 * read that field. The Go button routes the task to a panel, a rewarded video or a farm-land
 * selection. When the video closes, OnRewardedVideoClosed grants the reward and requests fresh
 * task details, whose success message calls Refresh again.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using QFramework;

public class TaskBarController : MonoBehaviour
{
    #region Compenent

    /// <summary>
    /// Holds the visible parts of the bar. Refresh and the open/close messages toggle only this
    /// child, so the component's own object keeps receiving messages.
    /// </summary>
    Transform content;

    /// <summary>
    /// Shown only while the selected task is finished, alongside the gift package image.
    /// </summary>
    Transform hand;
    /// <summary>
    /// The Animation component on this same object; it plays the short and long layout clips by
    /// name.
    /// </summary>
    Animation anim;

    /// <summary>
    /// Refresh fills this text from the task description after turning its colour markers into
    /// rich-text tags.
    /// </summary>
    TextMeshProUGUI textTaskDec;
    /// <summary>
    /// Each pair, this one and textTaskProgress0/textTaskProgress, is written with identical
    /// strings by Refresh.
    /// </summary>
    TextMeshProUGUI textProgress0;
    TextMeshProUGUI textProgress;

    TextMeshProUGUI textTaskProgress0;
    TextMeshProUGUI textTaskProgress;

    Image imageIcon;
    Image imageGiftPackage;

    Button buttonGo;
    Button buttonGoToShort;
    Button buttonGoToLong;

    #endregion

    #region Property

    /// <summary>
    /// One receiver is used for every registration, and OnDestroy must pass the same instance to
    /// unregister.
    /// </summary>
    QMsgReceiver msgReceiver;

    /// <summary>
    /// The first task of today's list with an uncollected reward, or null when all are collected.
    /// </summary>
    TaskInfo selectedTaskInfo;

    #endregion

 
    void Awake()
    {
        // Created before the registrations at the end of Awake, which need it.
        msgReceiver = new QMsgReceiver();
        anim = transform.GetComponent<Animation>();

        content = transform.GetChildByName("Content");
        hand = transform.GetChildByName("Hand");

        textTaskDec = transform.GetChildByName("TextTaskDec").GetComponent<TextMeshProUGUI>();
        textProgress0 = transform.GetChildByName("TextProgress0").GetComponent<TextMeshProUGUI>();
        textProgress = transform.GetChildByName("TextProgress").GetComponent<TextMeshProUGUI>();

        textTaskProgress0 = transform.GetChildByName("TextTaskProgress0").GetComponent<TextMeshProUGUI>();
        textTaskProgress = transform.GetChildByName("TextTaskProgress").GetComponent<TextMeshProUGUI>();

        imageIcon = transform.GetChildByName("ImageIcon").GetComponent<Image>();
        imageGiftPackage = transform.GetChildByName("ImageGiftPackage").GetComponent<Image>();

        buttonGo = transform.GetChildByName("ButtonGO").GetComponent<Button>();
        buttonGoToShort = transform.GetChildByName("ButtonGoToShort").GetComponent<Button>();
        buttonGoToLong = transform.GetChildByName("ButtonGoToLong").GetComponent<Button>();
        // Open and close are registered in Awake, so they are handled even before Start runs. The
        // remaining two messages are registered in Start.
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Open_TaskBar, OnOpenTaskBar);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Close_TaskBar, OnCloseTaskBar);
    }

    void Start()
    {
        buttonGo.onClick.AddListener(OnButtonGoClick);
        buttonGoToShort.onClick.AddListener(OnButtonGoToShortClick);
        buttonGoToLong.onClick.AddListener(OnButtonGoToLongClick);
        // A successful detail request anywhere triggers Refresh, so the bar follows the server
        // state without polling.
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RequestTaskDetailSuccess, OnRequestTaskDetailSuccess);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);
        // The first draw uses whatever task data DataManager holds at this moment.
        Refresh();
    }

    void OnOpenTaskBar(params object[] paramList)
    {
        // With every reward collected there is no task to show or go to.
        content.gameObject.SetActive(selectedTaskInfo != null);
    }

    void OnCloseTaskBar(params object[] paramList)
    {
        content.gameObject.SetActive(false);
    }

    void OnRewardedVideoClosed(params object[] paramList)
    {
        // Only the video started by this bar's Go button is handled. The task panel's video type
        // is handled by that panel.
        if (paramList[0].ToString() == ShowRewardedVideoType.Task_Bar_Add_Diamond.ToString())
        {
            // The reward panel is shown locally with ID 200 and amount 300, the same pair that
            // RequestAddProp sends below.
            RewardInfo rewardInfo = new RewardInfo();
            rewardInfo.rewardID = 200;
            rewardInfo.rewardNum = 300;
            MainUIManager.Instance.ShowGatherCropsSuccessPanel(rewardInfo);

            // The last argument is the same task ID that OnButtonGoClick routes to the rewarded
            // video.
            HttpManager.Instance.RequestCheckFinishTask(-1, 1, 12040);

            List<int> channelTypes = new List<int>(){16, 17};
            HttpManager.Instance.RequestTaskDetail(0,100,channelTypes,true,null);//更新任务列表奖励可领取状态

            HttpManager.Instance.RequestAddProp(200, 300);
        }
    }

    void OnRequestTaskDetailSuccess(params object[] paramList)
    {
        Refresh();
    }

    /// <summary>
    /// Builds today's task list, selects the first uncollected task and redraws every bar element
    /// from it.
    /// </summary>
    void Refresh()
    {
        List<TaskInfo> taskInfoList = new List<TaskInfo>();

        List<int> todayTaskIDList;
        // Odd days of the month use day1TaskIDList and even days use day2TaskIDList. For example,
        // the 3rd selects day1 and the 4th selects day2. The 31st and the following 1st are both
        // odd, so both select day1.
        if (System.DateTime.Now.Day % 2 == 1)
        {
            todayTaskIDList = UIDataManager.Instance.day1TaskIDList;
        }
        else
        {
            todayTaskIDList = UIDataManager.Instance.day2TaskIDList;
        }

        for (int index = 0; index < todayTaskIDList.Count; index++)
        {
            // An ID missing from the dictionary is logged and skipped, so the tasks after it are
            // still considered.
            if (DataManager.Instance.taskInfoDic.ContainsKey(todayTaskIDList[index]))
            {
                TaskInfo taskInfo = DataManager.Instance.taskInfoDic[todayTaskIDList[index]];
                taskInfoList.Add(taskInfo);
            }
            else
            {
                Debug.LogError("taskID:" + todayTaskIDList[index]);
            }
        }

        // Cleared first, so when every reward is collected the field ends up null.
        selectedTaskInfo = null;
        for (int index = 0; index < taskInfoList.Count; index++)
        {
            TaskInfo taskInfo = taskInfoList[index];
            // The order of today's ID list decides which task is chosen. A finished task later in
            // the list does not win over an earlier unfinished one.
            if (!taskInfo.isTaskRewardGeted)
            {
                selectedTaskInfo = taskInfo;
                break;
            }
        }

        // When every task is collected only the content is hidden; the root object stays active so
        // a later refresh that finds a task shows it again.
        if (selectedTaskInfo == null)
        {
            content.gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        content.gameObject.SetActive(true);

        // A finished task shows the gift package and the pointing hand. An unfinished task shows
        // its item icon with no hand.
        if (selectedTaskInfo.isTaskFinished)
        {
            imageGiftPackage.gameObject.SetActive(true);
            imageIcon.gameObject.SetActive(false);
            hand.gameObject.SetActive(true);
        }
        else
        {
            imageGiftPackage.gameObject.SetActive(false);
            imageIcon.gameObject.SetActive(true);
            hand.gameObject.SetActive(false);
        }



        // %C opens an orange colour tag and %E closes it. For example, "Plant %C3%E seeds" becomes
        // "Plant <color=#CB3601>3</color> seeds".
        string textString = selectedTaskInfo.taskDec.Replace("%C", "<color=#CB3601>");
        textString = textString.Replace("%E", "</color>");

        Debug.LogError("dec:" + textString);
        textTaskDec.text = textString;

        //进度表现
        textProgress0.text = selectedTaskInfo.taskCurrentItemCount + "/" + selectedTaskInfo.taskNeedItemCount;
        // Written as current/need, so 2 of 5 items reads "2/5".
        textProgress.text = selectedTaskInfo.taskCurrentItemCount + "/" + selectedTaskInfo.taskNeedItemCount;

        // The item name is followed by the green count. An ID with no name mapping yields an empty
        // name, so the text begins with a space.
        textTaskProgress0.text = GetTaskItemNameByTaskID(selectedTaskInfo.taskID) + " <color=#88B50C>" + selectedTaskInfo.taskCurrentItemCount + "/" + selectedTaskInfo.taskNeedItemCount + "</color>";
        textTaskProgress.text = GetTaskItemNameByTaskID(selectedTaskInfo.taskID) + " <color=#88B50C>" + selectedTaskInfo.taskCurrentItemCount + "/" + selectedTaskInfo.taskNeedItemCount + "</color>";

        // IDs without their own icon fall back to the first crop sprite.
        imageIcon.sprite = GetTaskItemIconByTaskID(selectedTaskInfo.taskID);
    }

    /// <summary>
    /// Reachable only while Refresh has found a task: with all rewards collected the content that
    /// holds the button stays hidden.
    /// </summary>
    void OnButtonGoClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        // A finished task opens the task panel, where the reward is collected.
        if (selectedTaskInfo.isTaskFinished)
        {
            GameObject taskPanelObj = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/Task/TaskPanel.prefab");
            MainUIManager.Instance.AddPopup(taskPanelObj);
        }
        else
        {
            if (selectedTaskInfo.taskID == 12030)
            {
                GameObject lotteryPanelObj = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/Lottery/LotteryPanel.prefab");
                MainUIManager.Instance.AddPopup(lotteryPanelObj);
            }
            else if (selectedTaskInfo.taskID == 12040)
            {
                //广告未准备好时弹提示
                if (Application.platform == RuntimePlatform.Android && !AnyThinkManager.Instance.isRewardedVideoReady())
                {
                    AlertManager.Instance.ShowTips("视频尚未准备好！");
                    return;
                }
                //BI埋点
                Dictionary<string, object> dic = new Dictionary<string, object> { { BIEventName.farm_task_add_diamond.ToString(),1} };
                BIManager.Instance.Track(BIEventName.farm_task_add_diamond.ToString(), dic);
                // This type string comes back as paramList[0] in OnRewardedVideoClosed, which is
                // how the bar recognises its own video.
                AnyThinkManager.Instance.ShowRewardedVideo(ShowRewardedVideoType.Task_Bar_Add_Diamond.ToString());
            }
            else
            {
                // A negative index means no blank land is available, which leads to the fallback
                // branch below.
                int index = FarmLandManager.Instance.GetBlankFarmLandIndex();
                if (index >= 0)
                {
                    //地面移动
                    Transform landTransform = FarmLandManager.Instance.farmLandList[index];
                    // The target is the negated local position of the land. For example, a land at
                    // (3, -2, 0) gives an end position of (-3, 2, 0).
                    Vector3 endPosition = Vector3.zero - landTransform.localPosition;
                    GroundController.Instance.StartAutoMove(endPosition);

                    // The flag stops a second plant panel from opening if one is already showing.
                    if (!UIDataManager.Instance.isPlantCropsPanelOpen)
                    {
                        GameObject obj = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/PlantCrops/PlantCropsPanel.prefab");
                        MainUIManager.Instance.AddPopup(obj);
                    }

                    // The index is stored before the selection message is sent, because that
                    // message carries no index of its own.
                    FarmLandManager.Instance.selectedFarmLandIndex = index;
                    QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Selected);

                    QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Close_AccelerateCropsPanel);
                    QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Hide_Hand);//1.隐藏正常种植手
                    QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Show_Hand, index);//2.显示可种植位置                                                                                                    

                }
                else
                {
                    // With no blank land, the ground moves toward the first land only; no panel
                    // opens and no land is selected.
                    Transform landTransform = FarmLandManager.Instance.farmLandList[0];
                    Vector3 endPosition = Vector3.zero - landTransform.localPosition;
                    GroundController.Instance.StartAutoMove(endPosition);
                }
            }
        }

    }

    void OnButtonGoToShortClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        // The clip names must match clips on anim.
        anim.Play("TaskBarGotoShort");
    }

    void OnButtonGoToLongClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        anim.Play("TaskBarGotoLong");
    }

    /// <summary>
    /// Maps a task ID to the item name shown in the progress text. Unlisted IDs return an empty
    /// string.
    /// </summary>
    string GetTaskItemNameByTaskID(int taskID)
    {
        switch (taskID)
        {
            case 12015:
                return "玉米";
            case 12016:
                return "小麦";
            case 12017:
                return "胡萝卜";
            case 12018:
                return "土豆";
            case 12019:
                return "花生";
            case 12020:
                return "豌豆";
            case 12021:
                return "甘蔗";
            case 12022:
                return "茄子";
            case 12023:
                return "草莓";
            case 12024:
                return "辣椒";
            case 12025:
                return "南瓜";
            case 12026:
                return "西红柿";
            case 12027:
                return "菠萝";
            case 12028:
                return "西瓜";
            case 12029:
                return "丁香花";
            case 12030:
                return "转盘";
            case 12040:
                return "视频";
        }

        return "";
    }

    /// <summary>
    /// IDs 12015 to 12029 map in order to crop1 through crop15. The two special tasks use their own
    /// icons, and any other ID falls back to crop1.
    /// </summary>
    Sprite GetTaskItemIconByTaskID(int taskID)
    {
        switch (taskID)
        {
            case 12015:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop1.png");
            case 12016:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop2.png");
            case 12017:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop3.png");
            case 12018:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop4.png");
            case 12019:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop5.png");
            case 12020:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop6.png");
            case 12021:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop7.png");
            case 12022:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop8.png");
            case 12023:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop9.png");
            case 12024:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop10.png");
            case 12025:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop11.png");
            case 12026:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop12.png");
            case 12027:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop13.png");
            case 12028:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop14.png");
            case 12029:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop15.png");
            case 12030:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MainUIImage/MainPage/Farm/LotteryIcon.png");
            case 12040:
                return XAssetResourceManager.Instance.GetSprite("Sprites/MainUIImage/MainPage/Farm/VideoIcon.png");
        }

        return XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop1.png");
    }

    /// <summary>
    /// Removes every listener and message registered in Start and Awake, using the same receiver
    /// instance.
    /// </summary>
    private void OnDestroy()
    {
        buttonGo.onClick.RemoveListener(OnButtonGoClick);
        buttonGoToShort.onClick.RemoveListener(OnButtonGoToShortClick);
        buttonGoToLong.onClick.RemoveListener(OnButtonGoToLongClick);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RequestTaskDetailSuccess, OnRequestTaskDetailSuccess);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Open_TaskBar, OnOpenTaskBar);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Close_TaskBar, OnCloseTaskBar);
    }
}
