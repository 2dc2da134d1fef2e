/*
 * Shows the full daily task panel: a scrolling list of today's tasks, four reward boxes, a red
 * envelope, a progress bar with six stars and a countdown to midnight. Each time the panel is
 * enabled it registers its messages and requests the task list and task details. Refresh runs when
 * a detail or gain success message arrives. Progress comes from collected rewards: each collected
 * task adds 10 stars, and every 20 stars unlock one more box slot and light one more star image.
 * Closing returns the object to the asset pool, and OnDisable removes the registrations made in
 * OnEnable.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using QFramework;

public class TaskPanelController : MonoBehaviour
{
    #region Compenent

    Transform content;
    Transform scrollContent;

    /// <summary>
    /// Box0 to Box3, in index order. These indexes match animationBoxList, boxState and the first
    /// four entries of boxRewardTaskIDList.
    /// </summary>
    List<Button> buttonBoxList;
    List<Animation> animationBoxList;
    /// <summary>
    /// ImageStar0 to ImageStar5. Star 0 is always lit, and star i+1 lights when box slot i unlocks.
    /// </summary>
    List<Transform> starList;
    /// <summary>
    /// Tied to entry 4 of boxRewardTaskIDList and to boxState[4].
    /// </summary>
    Button buttonRedEnvelope;
    Button buttonClose;
    Image progressMask;

    QMsgReceiver msgReceiver;
    TextMeshProUGUI textRemainTime;

    #endregion

    #region Property

    /// <summary>
    /// Midnight of the day after the panel was enabled; Update counts down to it.
    /// </summary>
    System.DateTime tomorrow;

    /// <summary>
    /// Ten per collected task in today's list, recomputed from zero on every Refresh.
    /// </summary>
    int starCount;

    #endregion

    void Awake()
    {
        //获取初始化Box
        InitStarList();
        InitBoxList();

        content = transform.GetChildByName("Content");
        scrollContent = transform.GetChildByName("ScrollContent");

        progressMask = transform.GetChildByName("ProgressMask").GetComponent<Image>();

        buttonRedEnvelope = transform.GetChildByName("RedEnvelope").GetComponent<Button>();
        buttonClose = transform.GetChildByName("ButtonClose").GetComponent<Button>();

        textRemainTime = transform.GetChildByName("TextRemainTime").GetComponent<TextMeshProUGUI>();

        msgReceiver = new QMsgReceiver();
    }

    void InitBoxList()
    {
        buttonBoxList = new List<Button>();
        animationBoxList = new List<Animation>();
        for (int index = 0; index < 4; index++)
        {
            Transform boxTransform = transform.GetChildByName("Box" + index);
            Button buttonBox = boxTransform.GetComponent<Button>();

            // The handler passes the button's name, and OnButtonBoxClick parses the box index back
            // out of it. buttonBox is declared inside the loop, so each lambda captures its own
            // button.
            buttonBox.onClick.AddListener(() => { OnButtonBoxClick(buttonBox.name); });

            buttonBoxList.Add(buttonBox);
            Animation animationBox = boxTransform.GetComponent<Animation>();
            animationBoxList.Add(animationBox);
        }
    }

    void InitStarList()
    {
        starList = new List<Transform>();
        for (int index = 0; index < 6; index++)
        {
            Transform starObject = transform.GetChildByName("ImageStar" + index);
            starList.Add(starObject);
        }
    }

    /// <summary>
    /// Rebuilds the list rows, box states, stars, envelope visibility and progress bar from current
    /// task data.
    /// </summary>
    void Refresh()
    {
        starCount = 0;
        List<TaskInfo> taskInfoList = new List<TaskInfo>();

        List<int> todayTaskIDList;
        // Uses the same parity rule as the task bar, so both views show the same day's list.
        if (System.DateTime.Now.Day % 2 == 1)
        {
            todayTaskIDList = UIDataManager.Instance.day1TaskIDList;
        }
        else
        {
            todayTaskIDList = UIDataManager.Instance.day2TaskIDList;
        }

        //今天的任务组
        for (int index = 0; index < todayTaskIDList.Count; index++)
        {
            TaskInfo taskInfo = DataManager.Instance.taskInfoDic[todayTaskIDList[index]];

            taskInfoList.Add(taskInfo);
        }

        //taskInfoList排序
        taskInfoList.Sort();

        //清空Content下全部预制体对象
        for (int index = 0; index < scrollContent.childCount; index++)
        {
            Transform oldChild = scrollContent.GetChild(index);
            XAssetPoolManager.Instance.ReturnObject(oldChild.gameObject);
        }

        for (int index = 0; index < taskInfoList.Count; index++)
        {
            TaskInfo taskInfo = taskInfoList[index];
           
            GameObject taskRenderObj = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/Task/TaskRender.prefab");
            // Passing false keeps the prefab's local layout under the scroll content.
            taskRenderObj.transform.SetParent(scrollContent, false);

            TaskRenderController taskRender = taskRenderObj.GetComponent<TaskRenderController>();

            taskRender.SetData(taskInfo);

            //统计已完成的任务,1个10个星星
            if (taskInfo.isTaskRewardGeted)
            {
                starCount += 10;
            }
        }

        //记录BoxReward获取的状态
        for (int index = 0; index < UIDataManager.Instance.boxRewardTaskIDList.Count; index++)
        {
            if (DataManager.Instance.taskInfoDic[UIDataManager.Instance.boxRewardTaskIDList[index]].isTaskRewardGeted)
            {
                UIDataManager.Instance.taskBoxOpenedFlagList[index] = true;
            }
            else
            {
                UIDataManager.Instance.taskBoxOpenedFlagList[index] = false;
            }
        }

        //记录箱子动画状态
        List<int> boxState = new List<int>(){0, 0, 0, 0, 0};

        //默认进度条第一颗星亮着
        for (int index = 0; index < 6; index++)
        {
            starList[index].gameObject.SetActive(false);
        }
        starList[0].gameObject.SetActive(true);

        //每20个star亮一个
        int addCount = starCount / 20;
        // For example, 5 collected tasks give 50 stars and addCount 2. Boxes 0 and 1 get state 1
        // or 2, and stars 1 and 2 light.
        for (int index = 0; index < addCount; index++)
        {
            if (UIDataManager.Instance.taskBoxOpenedFlagList[index])
            {
                boxState[index] = 2;
            }
            else
            {
                boxState[index] = 1;
            }

            starList[index + 1].gameObject.SetActive(true);
        }

        //根据箱子状态播放箱子动画
        for (int index = 0; index < 4; index++)
        {
            if (boxState[index] == 0)
            {//播放关闭动画
                animationBoxList[index].Play("TaskBoxCanNotGet");
            }
            else if (boxState[index] == 1)
            {//播放开启动画
                animationBoxList[index].Play("TaskBoxCanGet");
            }
            else if (boxState[index] == 2)
            {//播放已打开动画
                animationBoxList[index].Play("TaskBoxGeted");
            }
        }

        //根据红包状态隐藏红包
        if (boxState[4] == 2)
        {
            buttonRedEnvelope.gameObject.SetActive(false);
        }
        else
        {
            buttonRedEnvelope.gameObject.SetActive(true);
        }

        //starCount:1个10颗星星
        //progressMask:完成100颗星星的宽度为:822
        int width = starCount * 822 / 100;
        if (width > 822)
        {
            width = 822;
        }

        progressMask.rectTransform.sizeDelta = new Vector2(width, 30);
    }

    void OnEnable()
    {
        UIDataManager.Instance.isTaskPanelOpen = true;

        //动画表现
        content.localScale = new Vector3(0.4f, 0.4f, 0.4f);

		var mySequence = DOTween.Sequence();
        mySequence.Append(content.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f));
        mySequence.Append(content.DOScale(new Vector3(1f, 1f, 1f), 0.1f));

        (scrollContent as RectTransform).anchoredPosition = Vector2.zero;

        List<int> channelTypes = new List<int>() { 16, 17 };
        // Refresh does not run here. It waits for the success messages registered below.
        HttpManager.Instance.RequestTaskList(1, 100, channelTypes);
        HttpManager.Instance.RequestTaskDetail(1, 100, channelTypes);//更新任务列表

        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RequestTaskDetailSuccess, OnRequestTaskDetailSuccess);
        // A successful reward claim goes to the same handler, so collecting a reward redraws the
        // panel.
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RequestTaskGainSuccess, OnRequestTaskDetailSuccess);//领取成功刷新
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Close_TaskPanel, OnFarmCloseTaskPanel);//可以领取箱子时关闭
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);
        // The time of day is dropped, keeping only the date of now plus one day.
        System.DateTime tomorrowTime = System.DateTime.Now.AddDays(1);
        tomorrow = new System.DateTime(tomorrowTime.Year, tomorrowTime.Month, tomorrowTime.Day, 0, 0, 0);
        SoundEffectManager.Instance.PlayOpenPanelAudio();
        SoundEffectManager.Instance.PlayDailyTaskVoiceAudio();

        {
            // The counter increases on every opening. On openings 4, 8, 12 and so on, the ad is
            // shown 0.8 s later. Invoke finds the method by name, so the string must match it.
            UIDataManager.Instance.taskPanelOpenCount++;
            if ( UIDataManager.Instance.taskPanelOpenCount % 4 == 0 )
            {
                Invoke("ShowHalfInterstitialAd", 0.8f);
            }
        }
    }

    void ShowHalfInterstitialAd()
    {
        AnyThinkManager.Instance.ShowHalfInterstitialAd();
    }

    void Update()
    {
        //剩余时间
        int remainTime = StaticFunction.Instance.ConvertDateTimeToInt(tomorrow) - StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);

        textRemainTime.text = StaticFunction.Instance.GetRemainTimeString(remainTime);
    }

    void OnRewardedVideoClosed(params object[] paramList)
    {
        // Only the video type started for this panel is handled. The panel grants the same reward
        // pair as the task bar and then closes.
        if (paramList[0].ToString() == ShowRewardedVideoType.Task_Panel_Add_Diamond.ToString())
        {
            RewardInfo rewardInfo = new RewardInfo();
            rewardInfo.rewardID = 200;
            rewardInfo.rewardNum = 300;
            MainUIManager.Instance.ShowGatherCropsSuccessPanel(rewardInfo);

            HttpManager.Instance.RequestCheckFinishTask(-1, 1, 12040);

            List<int> channelTypes = new List<int>() { 16, 17 };
            HttpManager.Instance.RequestTaskDetail(0, 100, channelTypes, true, null);//更新任务列表奖励可领取状态

            HttpManager.Instance.RequestAddProp(200, 300);

            Close();
        }
    }

    void OnFarmCloseTaskPanel(params object[] paramList)
    {
        Close();
    }

    void OnRequestTaskDetailSuccess(params object[] paramList)
    {
        //刷新
        Refresh();
    }

    void Start()
    {
        buttonClose.onClick.AddListener(OnButtonCloseClick);
        buttonRedEnvelope.onClick.AddListener(OnButtonRedEnvelopeClick);
    }

    /// <summary>
    /// Removes exactly the four registrations made in OnEnable, so each activation registers once.
    /// </summary>
    void OnDisable()
    {
        UIDataManager.Instance.isTaskPanelOpen = false;

        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RequestTaskDetailSuccess, OnRequestTaskDetailSuccess);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RequestTaskGainSuccess, OnRequestTaskDetailSuccess);//领取成功刷新
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Close_TaskPanel, OnFarmCloseTaskPanel);//可以领取箱子时关闭
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);
    }

    void OnDestroy()
    {
        buttonClose.onClick.RemoveListener(OnButtonCloseClick);
        buttonRedEnvelope.onClick.RemoveListener(OnButtonRedEnvelopeClick);
        // The box listeners are lambdas with no stored reference, so all listeners are removed
        // instead of one named handler.
        for (int index = 0; index < 4; index++)
        {
            Transform boxTransform = transform.GetChildByName("Box" + index);
            Button buttonBox = boxTransform.GetComponent<Button>();

            buttonBox.onClick.RemoveAllListeners();
        }
    }

    void OnButtonBoxClick(string boxName )
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        // The index is the fourth character of the name. For example, "Box2" gives Substring(3, 1)
        // = "2", which becomes index 2. This works only with single-digit box names.
        int boxIndex = int.Parse(boxName.Substring(3, 1));
        TaskInfo taskInfo = DataManager.Instance.taskInfoDic[UIDataManager.Instance.boxRewardTaskIDList[boxIndex]];

        // A request is sent only when the reward is finished and not yet collected. In every case
        // the panel closes afterwards.
        if (!taskInfo.isTaskRewardGeted)
        {
            if (taskInfo.isTaskFinished)
            {
                HttpManager.Instance.RequestTaskGain(taskInfo.id);

                List<int> channelTypes = new List<int>() { 16, 17 };
                HttpManager.Instance.RequestTaskDetail(0, 100, channelTypes);//更新任务列表
            }
        }

        Close();
    }

    void OnButtonRedEnvelopeClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        // The red envelope uses entry 4 of the reward list. Unlike the boxes, it shows a tip when
        // not finished or already collected, and the panel stays open.
        TaskInfo taskInfo = DataManager.Instance.taskInfoDic[UIDataManager.Instance.boxRewardTaskIDList[4]];

        if (!taskInfo.isTaskRewardGeted)
        {
            if (taskInfo.isTaskFinished)
            {
                HttpManager.Instance.RequestTaskGain(taskInfo.id);

                List<int> channelTypes = new List<int>() { 16, 17 };
                HttpManager.Instance.RequestTaskDetail(0, 100, channelTypes);//更新任务列表
            }
            else
            {
                AlertManager.Instance.ShowTips("当前进度未达标！");
            }
        }
		else
		{
			AlertManager.Instance.ShowTips("该奖励已经领取过了！");
		}
    }

    void OnButtonCloseClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        Close();
    }

    /// <summary>
    /// The object is handed back to the pool instead of being destroyed, so its components remain
    /// for the next opening.
    /// </summary>
    void Close()
    {
        XAssetPoolManager.Instance.ReturnObject(gameObject);
    }
}
