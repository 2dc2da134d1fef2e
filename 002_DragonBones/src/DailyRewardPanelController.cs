/*
 * Runs the daily reward popup. On each enable it resets the scroll list, fills the experience bar,
 * asks the server for task progress, the task list and task details, and subscribes to the
 * replies. A detail, gain or cost success rebuilds the task rows in Refresh from UIDataManager's
 * task id list. After a rewarded video closes, it spends one of prop 220 and sends random progress
 * for the daily task and for ids 12043, 12044 and 12045. Handlers are paired between OnEnable and
 * OnDisable because the panel is pooled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using QFramework;

public class DailyRewardPanelController : MonoBehaviour
{
    private Transform content;

    private Transform scrollContent;

    private Button buttonBack;

    private Button buttonWatchVideo;

    private Button buttonGet;

    private TextMeshProUGUI texRemainTimes;

    private TextMeshProUGUI textLevel0;

    private TextMeshProUGUI textExpProgress0;

    private TextMeshProUGUI textLevel;

    private TextMeshProUGUI textExpProgress;

    private Image expBarMask;

    private QMsgReceiver msgReceiver;

    private void Awake()
    {
        content = transform.GetChildByName("Content");

        scrollContent = transform.GetChildByName("ScrollContent");

        buttonBack = transform.GetChildByName("ButtonBack").GetComponent<Button>();

        expBarMask = transform.GetChildByName("ImageExpBarMask").GetComponent<Image>();

        buttonWatchVideo = transform.GetChildByName("ButtonWatchVideo").GetComponent<Button>();

        buttonGet = transform.GetChildByName("ButtonGet").GetComponent<Button>();

        texRemainTimes = transform.GetChildByName("TexRemainTimes").GetComponent<TextMeshProUGUI>();

        textLevel0 = transform.GetChildByName("TextLevel0").GetComponent<TextMeshProUGUI>();

        textExpProgress0 = transform.GetChildByName("TextExpProgress0").GetComponent<TextMeshProUGUI>();

        textLevel = transform.GetChildByName("TextLevel").GetComponent<TextMeshProUGUI>();

        textExpProgress = transform.GetChildByName("TextExpProgress").GetComponent<TextMeshProUGUI>();

        msgReceiver = new QMsgReceiver();
    }

    private void OnEnable()
    {
        UIDataManager.Instance.isDailyRewardPanelOpen = true;

        (scrollContent as RectTransform).anchoredPosition = Vector2.zero;

        int haveExp = PlayerInfo.Instance.GetPropCount(1);

        int needExp = DataManager.Instance.GetExpByLevel(PlayerInfo.Instance.playerLevel);

        // Integer math scales the width from 0 to 876: 25 of 50 exp gives 876*25/50 = 438.
        // Multiplying first keeps small ratios from dropping to 0.
        int expBarValue = 876 * haveExp / needExp;

        expBarMask.rectTransform.sizeDelta = new Vector2(expBarValue, 42);

        textLevel.text = "LV." + PlayerInfo.Instance.playerLevel;
        // The same ratio as a float percentage: 25 of 50 gives 50.
        textExpProgress.text = StaticFunction.Instance.FormatFloatDot2((haveExp * 100f / needExp)) + "%";

        List<int> requestTaskType = new List<int>();
        requestTaskType.Add((int)TaskType.Daily_Reward_Task);

        HttpManager.Instance.RequestCheckFinishTask((int)TaskType.Daily_Reward_Task, 0);
        HttpManager.Instance.RequestTaskList((int)TaskBusinessType.Daily_Reward, 100, requestTaskType);
        HttpManager.Instance.RequestTaskDetail((int)TaskBusinessType.Daily_Reward, 100, requestTaskType);

        // Replies to detail, gain and cost requests all go to Refresh, so the rows rebuild after
        // any of them.
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RequestTaskDetailSuccess, OnRequestTaskDetailSuccess);

        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RequestTaskGainSuccess, OnRequestTaskDetailSuccess);

        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RequestCostPropSuccess, OnRequestTaskDetailSuccess);

        // Video close messages carry the video type string as their first parameter, which
        // OnRewardedVideoClosed filters on.
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);

        SoundEffectManager.Instance.PlayOpenPanel2Audio();
    }

    private void OnRequestTaskDetailSuccess(params object[] paramList)
    {
        Refresh();
    }

    // Start is called before the first frame update
    void Start()
    {
        buttonBack.onClick.AddListener(OnButtonBackClick);

        buttonGet.onClick.AddListener(OnButtonGetClick);

        buttonWatchVideo.onClick.AddListener(OnButtonWatchVideoClick);
    }

    private void Refresh()
    {
        Debug.LogError("DailyRewardPanel Refresh!!");

        // Shows the remaining video count from prop 220, the same count OnButtonWatchVideoClick
        // checks before showing a video.
        texRemainTimes.text = "" + PlayerInfo.Instance.GetPropCount(220);

        List<TaskInfo> taskList = new List<TaskInfo>();

        List<int> taskIDList = UIDataManager.Instance.dailyRewardTaskIDList;

        for (int i = 0; i < taskIDList.Count; i++)
        {
            // The indexer throws KeyNotFoundException if a listed id is missing from taskInfoDic.
            TaskInfo taskInfo = DataManager.Instance.taskInfoDic[taskIDList[i]];

            taskList.Add(taskInfo);
        }

        // Existing rows go back to the pool before rows for the current list are taken from it.
        for (int i = 0; i < scrollContent.childCount; i++)
        {
            Transform child = scrollContent.GetChild(i);

            XAssetPoolManager.Instance.ReturnObject(child.gameObject);
        }

        for (int i = 0; i < taskList.Count; i++)
        {
            TaskInfo taskInfo = taskList[i];

            GameObject dailyRewardRender = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/DailyReward/DailyRewardRender.prefab");

            // Passing false for worldPositionStays keeps the prefab's own layout values under the
            // scroll content.
            dailyRewardRender.transform.SetParent(scrollContent, false);

            dailyRewardRender.GetComponent<DailyRewardRenderController>().SetData(taskInfo);
        }
    }

    private void OnRewardedVideoClosed(params object[] paramList)
    {
        // Acts only on videos opened with the Daily_Reward type; other video closes are ignored.
        if(paramList[0].ToString() == ShowRewardedVideoType.Daily_Reward.ToString())
        {
            HttpManager.Instance.RequestCostProp(220, 1);

            // The int overload of Range excludes the upper bound, so taskRate is 4 to 12.
            int taskRate = UnityEngine.Random.Range(4, 13);
            HttpManager.Instance.RequestCheckFinishTask((int)TaskType.Daily_Reward_Task, taskRate);

            // For each id, a prop count below 1 doubles the progress, a count of exactly 1 gives
            // the normal rate, and at 2 or more nothing is sent. Example: taskRate 7 with prop 301
            // at 0 sends 14 for 12043. Claiming a row raises these props by one.
            if (PlayerInfo.Instance.GetPropCount(301) < 1)
            {
                HttpManager.Instance.RequestCheckFinishTask(-1, taskRate*2, 12043);
            }
            else if (PlayerInfo.Instance.GetPropCount(301) < 2)
            {
                HttpManager.Instance.RequestCheckFinishTask(-1, taskRate, 12043);
            }

            if (PlayerInfo.Instance.GetPropCount(302) < 1)
            {
                HttpManager.Instance.RequestCheckFinishTask(-1, taskRate*2, 12044);
            }
            else if (PlayerInfo.Instance.GetPropCount(302) < 2)
            {
                HttpManager.Instance.RequestCheckFinishTask(-1, taskRate, 12044);
            }

            if (PlayerInfo.Instance.GetPropCount(303) < 1)
            {
                HttpManager.Instance.RequestCheckFinishTask(-1, taskRate*2, 12045);
            }
            else if (PlayerInfo.Instance.GetPropCount(303) < 2)
            {
                HttpManager.Instance.RequestCheckFinishTask(-1, taskRate, 12045);
            }

            List<int> requestTaskType = new List<int>();
            requestTaskType.Add((int)TaskType.Daily_Reward_Task);
            // Requests details with business type 0; the reply triggers Refresh through the detail
            // success handler.
            HttpManager.Instance.RequestTaskDetail(0, 100, requestTaskType);

            MainUIManager.Instance.ShowHappyTipPanel("恭喜提升奖励进度！", "温馨提示");
        }
    }

    /// <summary>
    /// The open flag is cleared here rather than in Close, so it follows the panel's enabled state.
    /// </summary>
    private void OnDisable()
    {
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);

        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RequestTaskDetailSuccess, OnRequestTaskDetailSuccess);

        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RequestTaskGainSuccess, OnRequestTaskDetailSuccess);

        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RequestCostPropSuccess, OnRequestTaskDetailSuccess);

        UIDataManager.Instance.isDailyRewardPanelOpen = false;
    }

    private void OnDestroy()
    {
        buttonBack.onClick.RemoveListener(OnButtonBackClick);

        buttonGet.onClick.RemoveListener(OnButtonGetClick);

        buttonWatchVideo.onClick.RemoveListener(OnButtonWatchVideoClick);
    }

    private void OnButtonBackClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        Close();
    }

    private void OnButtonGetClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        // Only shows a tip; claims go through each row's own button.
        AlertManager.Instance.ShowTips("尚未获得领取资格");
    }

    private void OnButtonWatchVideoClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        // Checks the remaining count first, then ad readiness on Android only; other platforms
        // skip the readiness check.
        if (PlayerInfo.Instance.GetPropCount(220) <= 0)
        {
            AlertManager.Instance.ShowTips("今日次数已用完，请明日再来！");

            return;
        }

        if (Application.platform == RuntimePlatform.Android && !AnyThinkManager.Instance.isRewardedVideoReady())
        {
            AlertManager.Instance.ShowTips("视频尚未准备好！");

            return;
        }

        Dictionary<string, object> args = new Dictionary<string, object>()
        {
            { "farm_daily_reward", 1}
        };

        BIManager.Instance.Track(BIEventName.farm_daily_reward.ToString(), args);

        // This type string is what OnRewardedVideoClosed later compares against.
        AnyThinkManager.Instance.ShowRewardedVideo(ShowRewardedVideoType.Daily_Reward.ToString(), null);
    }

    /// <summary>
    /// Only returns the object to the pool; OnDisable resets the open flag.
    /// </summary>
    private void Close()
    {
        XAssetPoolManager.Instance.ReturnObject(gameObject);
    }
}
