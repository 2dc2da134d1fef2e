/*
 * Runs the main menu panel. It shows gold, vitality with a countdown until the next point comes
 * back, the user's level and photo, red-dot badges for tasks, and a withdraw progress bar, and it
 * also starts a battle. Most data arrives through HttpManager callbacks or QMsgDispatcher messages
 * as LitJson data. The handlers parse it and write to UI children that they find by name. Awake
 * registers three messages for the whole lifetime of the panel, and OnEnable registers two more
 * that OnDisable removes. A stage starts through a chain: the click runs checks, then vitality is
 * reduced by one, and FightScene loads only after that reduction succeeds. The withdraw bar is
 * built from repeated polls that feed a three-step task lookup in updateTxt.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements IMsgReceiver so the panel can register with QMsgDispatcher as a receiver. The static
/// Instance lets other code reach the live panel.
/// </summary>
public class MainPanelController : BasePanelController,QFramework.IMsgReceiver
{
    #region Editor properties

    public Button buttonStart;

    public Button buttonSelect;

    public Button buttonChangeColor;

    public Transform topPanel;

    public Transform MiddlePanel;

    public Transform newGuide;

    public Transform CashProgress;

    public Image imageVitalityTimeBG;

    public TMP_Text textVitality;

    public TMP_Text textVitalityTime;

    #endregion

    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened panel.
    /// </summary>
    public static MainPanelController Instance;

    /// <summary>
    /// Task id lists parsed from gameCfg in Start. They are sent as request arguments, and in
    /// setTaskState their joined form is the key used to read the response.
    /// </summary>
    List<int> day_task = new List<int>();
    List<int> target_task = new List<int>();

    /// <summary>
    /// Seconds left on the reservation countdown. setSubscribe sets it and runTime lowers it by one
    /// each second.
    /// </summary>
    private int subscribeTime;

    /// <summary>
    /// 1-based. ButtonStartClickHandler combines it with selectedLittleStageIndex into a flat stage
    /// number, with seven little stages per big stage.
    /// </summary>
    public int selectedBigStageIndex = 1;

    /// <summary>
    /// 1-based position inside the selected big stage, from 1 to 7 in the stage formula.
    /// </summary>
    public int selectedLittleStageIndex = 1;
    
    // 红包提现任务
    private Dictionary<string, LitJson.JsonData> withdrawTaskInfo = new Dictionary<string, LitJson.JsonData>();

    // 任务列表
    private Dictionary<string, LitJson.JsonData> withdrawTaskList = new Dictionary<string, LitJson.JsonData>();
    
    // 提现条件
    private Dictionary<string, string> withdrawTask = new Dictionary<string, string>();
    
    #region Private traces

    /// <summary>
    /// Its screen position is stored for other UI once, in Start.
    /// </summary>
    public Image imageRedEnvelope;

    /// <summary>
    /// Receives the plane model render texture in Start.
    /// </summary>
    public RawImage imagePlaneModel;

    #endregion

    /// <summary>
    /// Set true just before the -1 vitality request, so OnAddVitalitySuccess loads the fight scene
    /// for that request only and ignores other vitality successes.
    /// </summary>
    bool isReduceVitality; //是否在状态改变体力

    /// <summary>
    /// One shared handle passed to vp_Timer.In, so both the next poll and OnDisable can cancel the
    /// pending one.
    /// </summary>
    vp_Timer.Handle videoTimer = new vp_Timer.Handle(); //提现任务轮询

    /// <summary>
    /// These three registrations cover the panel's whole lifetime and pair with the unregistrations
    /// in OnDestroy. The two in OnEnable pair with OnDisable instead.
    /// </summary>
    void Awake()
    {
        Instance = this;
        QFramework.QMsgDispatcher.RegisterLogicMsg(this,QMsgType.sign_list, setSing);
        QFramework.QMsgDispatcher.RegisterLogicMsg(this,QMsgType.RefreshVitality, Refresh);
        QFramework.QMsgDispatcher.RegisterLogicMsg(this,QMsgType.MainPanel_UpdateGold, updateGold);
    }

    /// <summary>
    /// No range check is made. Both values go straight into the stage index formula in
    /// ButtonStartClickHandler.
    /// </summary>
    public void SetSelectedStageIndex(int bigStageIndex, int littleStageIndex)
    {
        selectedBigStageIndex = bigStageIndex;
        selectedLittleStageIndex = littleStageIndex;
    }

    // Use this for initialization
    void Start()
    {
        // All three listeners are removed again in OnDestroy.
        buttonStart.onClick.AddListener(OnButtonStartClick);
        buttonSelect.onClick.AddListener(OnButtonSelectClick);
        buttonChangeColor.onClick.AddListener(OnButtonChangeColorClick);
        // getArr expects a bracketed comma list such as "[1,2,3]". The delayed updateTaskState
        // that OnEnable schedules reads day_task and target_task, which are filled here.
        day_task = getArr(PlayerInfo.Instance.gameCfg["day_task"].ToString());
        target_task = getArr(PlayerInfo.Instance.gameCfg["target_task"].ToString());
        // Also called from OnEnable, so the daily box reset runs both on first start and on each
        // re-show.
        updateGiftbox();
        HttpManager.Instance.RequestProfitTaskDetail(setProfitTaskDetail);
        string withdrawCfgStr = PlayerInfo.Instance.gameCfg["withdrawTask"].ToString();
        // withdrawTask holds keys "2", "3" and "5", which updateTxt reads as bracketed,
        // dash-separated task id lists.
        withdrawTask = PlayerInfo.Instance.getCfgData(withdrawCfgStr);
        Refresh();
        imagePlaneModel.texture = ResourceManager.Instance.GetTexture("PlaneModelTexture/planeModelRenderTexture");
        
        // Computed once. If the red envelope image moves later, the stored position is not
        // refreshed.
        MainUIDataManager.Instance.MainPanel_RedEnvelopeScreenPosition = GetRedEnvelopeScreenPosition();
    }

    /// <summary>
    /// On an object that starts active, Unity runs OnEnable before Start. That is why the requests
    /// that need Start's lists are delayed with Invoke.
    /// </summary>
    void OnEnable()
    {
        Debug.LogError("MainPanel OnEnable!!");
        Show();
        updateGold();
        // Invoke looks methods up by their string name. Renaming sign, updateSingState,
        // updateTargetState or updateTaskState stops these calls with no compile error. The delays
        // stagger the requests across 1 to 2.5 seconds.
        Invoke("sign",1);
        Invoke("updateSingState",2);
        Invoke("updateTargetState",2.5f);
        Invoke("updateTaskState",1.5f);
        updateuser();
        List<int> taskIds = new List<int>() { 11 };
        // The detail comes back in getTaskInfo, which decides whether the reservation button stays
        // visible.
        HttpManager.Instance.RequestTaskDetail(0, 10, taskIds, false, getTaskInfo);
        isNewGuide();
        updateHeadIcon();
        updateGiftbox();
        getVideo();
        
        //注册
        QFramework.QMsgDispatcher.RegisterLogicMsg(this, QMsgType.RequestAddVitalitySuccess, OnAddVitalitySuccess);
        QFramework.QMsgDispatcher.RegisterLogicMsg(this, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);
    }

    private void getVideo()
    {
        // setVideoNum receives these details and merges them into withdrawTaskInfo.
        List<int> taskIds = new List<int>() { 37,17 };
        HttpManager.Instance.RequestTaskDetail(0, 20, taskIds, false, setVideoNum);
        // The task detail is polled again every 20 s while the panel is enabled. One handle holds
        // the poll, so a new call replaces a pending one and OnDisable stops it.
        vp_Timer.In(20, () =>
        {
            videoTimer.Cancel();
            getVideo();
        }, videoTimer);
    }
    
    // 红包
    void setProfitTaskDetail(string jsonStr)
    {
        JsonData data = JsonMapper.ToObject(jsonStr);
        // The result is cast to IDictionary to test for the "data" key. A response without it
        // shows a tip instead of storing a profit task id.
        if (((IDictionary)data).Contains("data"))
        {
            // Expects data.id to parse as an int, otherwise int.Parse throws.
            PlayerInfo.Instance.profitTaskID = int.Parse(data["data"]["id"].ToString());
        }
        else
        {
            MainUIManager.Instance.ShowTips( "无红包可领取，谢谢！");
        }
    }
    
    // 红包盒子天数

    void updateGiftbox()
    {
        // Without a giftBoxTime instance the daily reset and the init are both skipped.
        if ((giftBoxTime.Instance == null))
        {
            return;
        }

        // GetString gives an empty string when the key is missing. That case is handled by the
        // HasKey branch below.
        string savedDate = PlayerPrefs.GetString("giftBox_time");
        string today = System.DateTime.Now.ToString("yyyy-MM-dd");
        // The saved count is loaded first, so a reset below overwrites the loaded value and saves
        // it.
        PlayerInfo.Instance.LoadBoxCount();
        
        if (PlayerPrefs.HasKey("giftBox_time"))
        {
            // Dates are compared as local "yyyy-MM-dd" strings. Any difference, past or future,
            // resets boxCount to 0 and stores today, so the reset happens once per calendar day.
            if (today != savedDate)
            {
                PlayerInfo.Instance.boxCount = 0;
                PlayerInfo.Instance.SaveBoxCount();
                    PlayerPrefs.SetString("giftBox_time", today);
            }
        }
        else
        {
            // On the very first run the date is only stored. The loaded count is kept.
            PlayerPrefs.SetString("giftBox_time", today);
        }
		
        giftBoxTime.Instance.init();
    }
    
    private void Update()
    {
        //体力恢复
        var nowtime = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
        // addVitalityInterval is in minutes and the time values in seconds. With an interval of 5,
        // CalculateVitality runs once more than 300 s have passed since lastAddVitlityTime.
        if (nowtime - PlayerInfo.Instance.lastAddVitlityTime > PlayerInfo.Instance.addVitalityInterval * 60)
        {
            PlayerInfo.Instance.CalculateVitality();
        }

        // At or above the maximum the countdown and its background are hidden.
        if (PlayerInfo.Instance.vitality >= PlayerInfo.Instance.maxVitality)
        {
            textVitalityTime.gameObject.SetActive(false);
            imageVitalityTimeBG.gameObject.SetActive(false);
        }
        else
        {
            textVitalityTime.gameObject.SetActive(true);
            imageVitalityTimeBG.gameObject.SetActive(true);
            // Seconds until the next point comes back. With an interval of 5 and 120 s elapsed,
            // this shows 180 s.
            var haveTime = PlayerInfo.Instance.addVitalityInterval * 60 - (nowtime - PlayerInfo.Instance.lastAddVitlityTime);
            textVitalityTime.text = StaticFunction.Instance.GetRemainTimeString(haveTime);
        }
    }
    
    /// <summary>
    /// Takes params object[] to match the dispatcher handler signature. It writes the same
    /// formatted gold text to the top bar and to the copy on the guide overlay.
    /// </summary>
    public void updateGold(params object[] paramList)
    {
        (topPanel.GetChildByName("Diamond").GetChildByName("TextDiamond").GetComponent<TextMeshProUGUI>()).text = StaticFunction.Instance.FormatFloatDot2(PlayerInfo.Instance.gold) + "元";
        (newGuide.GetChildByName("Diamond").GetChildByName("TextDiamond").GetComponent<TextMeshProUGUI>()).text = StaticFunction.Instance.FormatFloatDot2(PlayerInfo.Instance.gold) + "元";
    }
    
    public void updateuser()
    {
        Transform rank = topPanel.GetChildByName("Rank").GetChildByName("TextRank");
        string userLevel = PlayerInfo.Instance.getUserData("level");
        string levelCfgStr = PlayerInfo.Instance.gameCfg["level_name"].ToString();
        Dictionary<string, string> cfgInfo = PlayerInfo.Instance.getCfgData(levelCfgStr);
        if (cfgInfo.ContainsKey(userLevel))
        {
            // Drops the first and last character of the configured name. For example, a value
            // "[Knight]" becomes "Knight". The value needs at least two characters, or Remove
            // throws.
            string trimmedStart = cfgInfo[userLevel].Remove(0, 1);
            string levelName = trimmedStart.Remove(trimmedStart.Length - 1, 1);
            rank.GetComponent<TextMeshProUGUI>().text = "Lv." + userLevel + levelName;
        }
        else
        {
            // A level with no configured name gets a fixed fallback label after the level number.
            rank.GetComponent<TextMeshProUGUI>().text = "Lv." + userLevel + "超神";
        }
    }
    
    public void updateHeadIcon()
    {
        StartCoroutine(DownSprite());
    }
    
    private IEnumerator DownSprite()
    {
        UnityEngine.Networking.UnityWebRequest wr = new UnityEngine.Networking.UnityWebRequest(PlayerInfo.Instance.wxImgUrl);
        UnityEngine.Networking.DownloadHandlerTexture textureHandler = new UnityEngine.Networking.DownloadHandlerTexture(true);
        wr.downloadHandler = textureHandler;
        // The coroutine pauses here until the download ends.
        yield return wr.SendWebRequest();
        // Only a network error is tested. Otherwise the downloaded texture becomes a sprite that
        // covers the whole image, with a centred pivot.
        if (!wr.isNetworkError)
        {
            Texture2D t = textureHandler.texture;
            Sprite createdSprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height),
                new Vector2(0.5f, 0.5f));
            topPanel.GetChildByName("Photo").GetChildByName("mask")
                .GetChildByName("ImagePhoto").GetComponent<Image>().sprite = createdSprite;
        }
        // Runs on both branches, so the request is released whether or not the photo was set.
        wr.Dispose();
    }
    
    
    // 提现  看视频
    
    void getTaskInfo(string jsonStr)
    {
        // Expects data to be an array. Each entry must have "gain" and "finish" fields that parse
        // as int.
        JsonData data = JsonMapper.ToObject(jsonStr);
        JsonData taskInfo = data["data"];
        bool isClose = false;
        // Cleared first so that setSubscribe can recompute it. If the button is hidden, it stays
        // false.
        PlayerInfo.Instance.isGetSubscribe = false;
        // The first task that is unfinished or not yet rewarded keeps the reservation button. With
        // an empty array, isClose stays false and the button is hidden.
        for (int i = 0; i < taskInfo.Count; i++)
        {
            int rewardStatus = int.Parse(taskInfo[i]["gain"].ToString());
            if (int.Parse(taskInfo[i]["finish"].ToString()) == 0 || rewardStatus == 0)
            {
                isClose = true;
                break;
            }
        }

        if (isClose)
        {
            setSubscribe();
            // isShowHand chooses between the hand hint on the red packet button and
            // worker.Instance.showHand.
            if (PlayerInfo.Instance.isShowHand)
            {
                MiddlePanel.GetChildByName("ButtonRedPacket").GetChildByName("hand").gameObject.SetActive(true);
            }
            else
            {
                worker.Instance.showHand();
            }
        }
        else
        {
            PlayerInfo.Instance.isShowSubscribe = false;
            MiddlePanel.GetChildByName("ButtonRedPacket").gameObject.SetActive(false);
        }
    }
    
    // 预约红包
    
    public void setSubscribe()
    {
        // Holds the reservation time as a DateTime string, or an empty string when none was ever
        // saved. In that case isGetSubscribe is left unchanged.
        string currentTime = PlayerPrefs.GetString("appointTime");
        PlayerInfo.Instance.isShowSubscribe = true;
        if (currentTime != "")
        {
            System.DateTime appointTime = System.DateTime.Parse(currentTime);
            // A reservation made on an earlier day makes the reward available at once. A
            // reservation made today starts a countdown.
            if (appointTime.Date == System.DateTime.Now.Date)
            {
                var start = System.DateTime.Parse(currentTime);
                // The countdown runs from now to 23:59:00 on the day it was booked. At 23:00:00
                // it gives 3540 s.
                var end = new System.DateTime(start.Year, start.Month, start.Day, 23, 59, 00);
                var haveTime = end - System.DateTime.Now;
                subscribeTime = (int)haveTime.TotalSeconds;
                // With 2 s or less remaining, the reward is marked available instead of starting
                // the ticker.
                if (subscribeTime > 2)
                {
                    PlayerInfo.Instance.isGetSubscribe = false;
                    // setSubscribe can run again on every OnEnable. Cancelling first keeps a
                    // single runTime chain, so the counter is not lowered twice a second.
                    CancelInvoke("runTime");
                    runTime();
                }
                else
                {
                    PlayerInfo.Instance.isGetSubscribe = true;
                }
            }
            else
            {
                PlayerInfo.Instance.isGetSubscribe = true;
            }
        }
    }
    
    /// <summary>
    /// Lowers subscribeTime by one and schedules itself again one second later until the count
    /// reaches 0. At 0 the text clears and the reward becomes available.
    /// </summary>
    void runTime()
    {
        // Found by a path from the panel root ("Middle"), not through the MiddlePanel field.
        var txt = transform.GetChildByName("Middle").GetChildByName("ButtonRedPacket").GetChildByName("txt");
        subscribeTime--;
        if (subscribeTime <= 0)
        {
            PlayerInfo.Instance.isGetSubscribe = true;
            txt.GetComponent<TextMeshProUGUI>().text = "";
        }
        else
        {
            txt.GetComponent<TextMeshProUGUI>().text = getCountdownString(subscribeTime);
            Invoke("runTime",1);
        }
    }
    
    /// <summary>
    /// Splits seconds into padded h:m:s. For 3725: hour 1, minute 62 - 60 = 2, second 3725 - 60*2 -
    /// 3600 = 5, giving "01:02:05" plus the suffix. Hours of 100 or more get no extra padding.
    /// </summary>
    string getCountdownString(int time)
    {
        int hour = Mathf.FloorToInt(time / 3600);
        int minute = Mathf.FloorToInt(time / 60 - hour * 60);
        int second = time - minute * 60 - hour * 3600;
        string hourS = hour.ToString();
        string minuteS = minute.ToString();
        string secondS = second.ToString();
        if (hour < 10)
        {
            hourS = "0" + hourS;
        }
        if (minute < 10)
        {
            minuteS = "0" + minuteS;
        }
        if (second < 10)
        {
            secondS = "0" + secondS;
        }
        return hourS + ":" + minuteS + ":" + secondS + "后提现";
    }
    
    // 签到
    
    void sign()
    {
        // No callback is passed. The list comes back through the sign_list message, which Awake
        // routes to setSing.
        HttpManager.Instance.RequestSignList(0, 7);
    }
    
    /// <summary>
    /// Scans up to seven sign records. Any record dated today sets needSign to false. At the first
    /// index past the returned records, if still needed, one gain request is sent. For example,
    /// with 3 records and none from today, the request is sent at i = 3.
    /// </summary>
    void setSing(params object[] paramList)
    {
        JsonData data = (JsonData)paramList[0];
        System.DateTime now = System.DateTime.Now;
        int nowYears = now.Year;
        int nowMonth = now.Month;
        int nowDay = now.Day;
        bool needSign = true;
        for (int i = 0; i < 7; i++)
        {
            if (i < data["data"].Count)
            {
                // Each record's "time" must parse as a DateTime. Only year, month and day are
                // compared, in local time.
                System.DateTime signDate = System.DateTime.Parse(data["data"][i]["time"].ToString());
                int years = signDate.Year;
                int month = signDate.Month;
                int day = signDate.Day;
                if (years == nowYears && month == nowMonth && nowDay == day)
                {
                    needSign = false;
                }
            }
            else if (needSign)
            {
                HttpManager.Instance.RequestSignGain();
                break;
            }
        }
    }
    
    
    // 点击

    public void onClickPrize()
    {
        // Each of these handlers loads its popup prefab synchronously through libx.Assets and
        // passes it to MainUIManager to show.
        GameObject go = libx.Assets.LoadAsset("Prefabs/MainUI/prize/UIPrize.prefab", typeof(GameObject)).asset as GameObject;
        MainUIManager.Instance.addPopupPanel(go);
    }

    public void onClickWelfare()
    {
        GameObject go= libx.Assets.LoadAsset("Prefabs/MainUI/dailyWelfare/UIDailyWelfare.prefab", typeof(GameObject)).asset as GameObject;
        MainUIManager.Instance.addPopupPanel(go);
    }
    
    public void onClickUserInfo()
    {
        GameObject go= libx.Assets.LoadAsset("Prefabs/MainUI/userInfo/UIUserInfo.prefab", typeof(GameObject)).asset as GameObject;
        MainUIManager.Instance.addPopupPanel(go);
    }
    
    public void onClicSubscribe()
    {
        GameObject go= libx.Assets.LoadAsset("Prefabs/MainUI/subscribe/UISubscribe.prefab", typeof(GameObject)).asset as GameObject;
        MainUIManager.Instance.addPopupPanel(go);
        // Hides the hand hint and clears isShowHand, so a later getTaskInfo calls
        // worker.Instance.showHand instead of re-showing this hand.
        MiddlePanel.GetChildByName("ButtonRedPacket").GetChildByName("hand").gameObject.SetActive(false);
        PlayerInfo.Instance.isShowHand = false;
        worker.Instance.showHand();
    }
    
    public void onClickBox()
    {
        // The box popup opens only while at least one box is counted. updateGiftbox resets the
        // count daily.
        if (PlayerInfo.Instance.boxCount < 1)
        {
            MainUIManager.Instance.ShowTips("无红包可领");
            return;
        }
        GameObject go= libx.Assets.LoadAsset("Prefabs/MainUI/giftBox/giftBox.prefab", typeof(GameObject)).asset as GameObject;
        MainUIManager.Instance.addPopupPanel(go);
    }

    public void onClickWithdraw()
    {
        // newGuideIndex is set to 1 by isNewGuide when the guide overlay is shown, so opening
        // withdraw also closes the overlay.
        if (PlayerInfo.Instance.newGuideIndex == 1)
        {
            newGuide.gameObject.SetActive(false);
        }
        GameObject go= libx.Assets.LoadAsset("Prefabs/MainUI/withdraw/UIWithdraw.prefab", typeof(GameObject)).asset as GameObject;
        MainUIManager.Instance.addPopupPanel(go);
    }

    public void onTargetTask()
    {
        GameObject go= libx.Assets.LoadAsset("Prefabs/MainUI/targetTask/UITargetTask.prefab", typeof(GameObject)).asset as GameObject;
        MainUIManager.Instance.addPopupPanel(go);
    }
    

    public void onTask()
    {
        GameObject go= libx.Assets.LoadAsset("Prefabs/MainUI/task/UITask.prefab", typeof(GameObject)).asset as GameObject;
        MainUIManager.Instance.addPopupPanel(go);
    }
    
    
    #region Event handlers

    /// <summary>
    /// Test button: shows a tip and then an interstitial ad.
    /// </summary>
    private void OnButtonSelectClick()
    {
        AlertManager.Instance.ShowTips("ShowInterstitialVideo!!!");
        AnyThinkManager.Instance.ShowInterstitialAd();
    }

    /// <summary>
    /// Test button: shows a rewarded video with type "None", which OnRewardedVideoClosed ignores.
    /// </summary>
    private void OnButtonChangeColorClick()
    {
        AlertManager.Instance.ShowTips("ShowRewardedVideo!!!");
        AnyThinkManager.Instance.ShowRewardedVideo("None", null);
    }

    /// <summary>
    /// Checks run in order: first fight of a new calendar day with progress past stage 1, then all
    /// stages cleared (both offer a reset), then vitality. The reset dialog's callback goes
    /// directly to ButtonStartClickHandler.
    /// </summary>
    public void OnButtonStartClick()
    {
        var nowTime = System.DateTime.Now;
        var lastFightTime = StaticFunction.Instance.ConvertIntToDateTime(DataManager.Instance.lastFightTime);
        // Compares the calendar date of the saved last fight time with now. Any difference in day,
        // month or year counts as a new day.
        if (lastFightTime.Day != nowTime.Day || lastFightTime.Month != nowTime.Month || lastFightTime.Year != nowTime.Year)
        {
            if (DataManager.Instance.currentUnLockStageIndex > 1)
            {
                ShowResetStagePanel(ResetStageHander);
                return;
            }
        }

        if (DataManager.Instance.allStageClear)
        {
            ShowResetStagePanel(ResetStageHander);
            return;
        }

        // At zero or below, the player is offered a rewarded video. Closing that video with the
        // AddVitality type starts the stage through OnRewardedVideoClosed.
        if (PlayerInfo.Instance.vitality <= 0)
        {
            AlertManager.Instance.ShowAlert("所需体力不足！观看视频可以继续闯关，确定观看？", AlertType.OkCancel, OkAlertHander, null);
            return;
        }

        ButtonStartClickHandler();
    }

    void OkAlertHander()
    {
        var param = new Dictionary<string, object>
        {
            {"vitality_ad", 1}
        };
        BIManager.Instance.Track(BIEventName.vitality_ad.ToString(), param);

        // The type string passed here is the one OnRewardedVideoClosed compares against.
        AnyThinkManager.Instance.ShowRewardedVideo(ShowRewardedVideoType.AddVitality.ToString(), null);
    }

    void ResetStageHander()
    {
        ButtonStartClickHandler();
    }

    void ButtonStartClickHandler()
    {
        // Saving now means later presses on the same day do not trigger the new-day reset prompt.
        DataManager.Instance.lastFightTime = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
        DataManager.Instance.SaveLastFightTime();
        Dictionary<string, object> param = new Dictionary<string, object>()
        {
            {"start_stage", 1},
        };
        BIManager.Instance.Track(BIEventName.start_stage.ToString(), param);
        HttpManager.Instance.RequestProfitTaskDetail(null);
        // Flat stage number. For big stage 2 and little stage 3: (2 - 1)*7 + 3 = 10.
        int stageIndex = (selectedBigStageIndex - 1) * 7 + selectedLittleStageIndex;
        var localStageInfo = DataManager.Instance.GetStageServerInfo(stageIndex);
        if (localStageInfo == null)
        {
            // Fetches the page of five stages that holds this stage when it has no local server
            // info. Stage 10 gives (10 - 1)/5 + 1 = 2, which covers stages 6 to 10.
            var page = (stageIndex - 1) / 5 + 1;
            HttpManager.Instance.RequestBattleList(page, 5);
        }

        // Must be set before the request. FightScene loads from OnAddVitalitySuccess, not here.
        isReduceVitality = true;
        HttpManager.Instance.RequestAddVitality(-1);
    }

    private void ShowResetStagePanel(ResetStageCallBack callBack = null)
    {
        // On OK the reset for stage 1 is requested and the callback then runs. The callback is
        // invoked unconditionally, and both callers pass one.
        AlertManager.Instance.ShowAlert("是否重置关卡，从第一关开始闯关？", AlertType.OkCancel, () =>
        {
            HttpManager.Instance.RequestBattleReset(1);
            callBack();
        });
    }

    void OnRewardedVideoClosed(params object[] paramList)
    {
        // Only a video shown with the AddVitality type starts the stage. Other rewarded videos are
        // ignored here.
        if (paramList[0].ToString() == ShowRewardedVideoType.AddVitality.ToString())
        {
            ButtonStartClickHandler();
        }
    }

    void OnAddVitalitySuccess(params object[] obj)
    {
        Debug.LogError("OnAddVitalitySuccess");
        // Vitality successes not caused by the stage start leave the scene unchanged. The flag
        // clears before the load, so one request loads the scene once.
        if (!isReduceVitality)
        {
            return;
        }
        isReduceVitality = false;
        Debug.LogError("Load FightScene");
        SceneLoadManager.Instance.LoadScene("FightScene");
    }

    #endregion
    // 新手引导
    
    public void updateSingState()
    {
        List<int> taskIds = new List<int>() { 1 };
        // setSingState receives the count of ungained rewards for task 1.
        HttpManager.Instance.RequestTaskUnGainNum(taskIds, setSingState); 
    }
    
    void setSingState(string jsonStr)
    {
        JsonData data = JsonMapper.ToObject(jsonStr);
        var anim = MiddlePanel.GetChildByName("ButtonNewbieGift").GetChildByName("icon");
        // The tween is paused and the tilt reset first, so the icon rests upright when nothing is
        // claimable.
        anim.GetComponent<DOTweenAnimation>().DOPause();
        anim.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, 0);
        // The response is keyed by the requested task id as a string. A missing key hides the red
        // dot, the same as a count of 0.
        if (((IDictionary)data["data"]).Contains("1"))
        {
            if (int.Parse(data["data"]["1"].ToString()) > 0)
            {
                MiddlePanel.GetChildByName("ButtonNewbieGift").GetChildByName("red").gameObject.SetActive(true);
                // A positive count tilts the icon to -20 degrees and restarts its tween, alongside
                // the red dot.
                anim.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, -20);
                anim.GetComponent<DOTweenAnimation>().DORestart(false);
            }
            else
            {
                MiddlePanel.GetChildByName("ButtonNewbieGift").GetChildByName("red").gameObject.SetActive(false);
            }
        }
        else
        {
               MiddlePanel.GetChildByName("ButtonNewbieGift").GetChildByName("red").gameObject.SetActive(false);
        }
    }
    
    // 闯关
    
    public void updateTargetState()
    {
        List<int> taskIds = new List<int>() { 10 };
        // setTargetState receives the ungained count for task 10. It toggles only the red dot on
        // the rank upgrade button.
        HttpManager.Instance.RequestTaskUnGainNum(taskIds, setTargetState); 
    }
    
    void setTargetState(string jsonStr)
    {
        JsonData data = JsonMapper.ToObject(jsonStr);
        if (((IDictionary)data["data"]).Contains("10"))
        {
            if (int.Parse(data["data"]["10"].ToString()) > 0)
            {
                topPanel.GetChildByName("TopMiddle").GetChildByName("ButtonRankUpGrade").GetChildByName("red").gameObject.SetActive(true);
            }
            else
            {
                topPanel.GetChildByName("TopMiddle").GetChildByName("ButtonRankUpGrade").GetChildByName("red").gameObject.SetActive(false);
            }
        }
        else
        {
            topPanel.GetChildByName("TopMiddle").GetChildByName("ButtonRankUpGrade").GetChildByName("red").gameObject.SetActive(false);
        }
    }
    
    
    // 每日
    
    public void updateTaskState()
    {
        // Starts a chain of two requests: daily tasks here, then the target tasks in
        // getTargetState. setTaskState uses both results.
        HttpManager.Instance.RequestTaskUnGainNum(day_task, getTargetState); 
    }
    
    void getTargetState(string jsonStr)
    {
        JsonData data = JsonMapper.ToObject(jsonStr);
        // Stored in MainUIDataManager before the second request, so setTaskState and other UI can
        // read it.
        MainUIDataManager.Instance.dayTaskState = data["data"];
        HttpManager.Instance.RequestTaskUnGainNum(target_task, setTaskState); 
    }
    
    void setTaskState(string jsonStr)
    {
        JsonData data = JsonMapper.ToObject(jsonStr);
        MainUIDataManager.Instance.targetTaskState = data["data"];
        // The counts are looked up under the joined task id lists. JoinListWithChar must produce
        // the key the server uses for the request.
        string day = StaticFunction.Instance.JoinListWithChar(day_task);
        string target = StaticFunction.Instance.JoinListWithChar(target_task);
        var anim = MiddlePanel.GetChildByName("ButtonDaily").GetChildByName("icon");
        anim.GetComponent<DOTweenAnimation>().DOPause();
        anim.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, 0);
        // A positive daily count shows the badge and returns early. Otherwise the target count
        // decides. A missing key counts as nothing claimable.
        if (((IDictionary)MainUIDataManager.Instance.dayTaskState).Contains(day))
        {
            if (int.Parse(MainUIDataManager.Instance.dayTaskState[day].ToString()) > 0)
            {
                MiddlePanel.GetChildByName("ButtonDaily").GetChildByName("red").gameObject.SetActive(true);
                anim.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, -20);
                anim.GetComponent<DOTweenAnimation>().DORestart(false);
                return;
            }
        }
        if (((IDictionary)MainUIDataManager.Instance.targetTaskState).Contains(target))
        {
            if (int.Parse(MainUIDataManager.Instance.targetTaskState[target].ToString()) > 0)
            {
                anim.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, -20);
                anim.GetComponent<DOTweenAnimation>().DORestart(false);
                MiddlePanel.GetChildByName("ButtonDaily").GetChildByName("red").gameObject.SetActive(true);
            }
            else
            {
                MiddlePanel.GetChildByName("ButtonDaily").GetChildByName("red").gameObject.SetActive(false);
            }
        }
        else
        {
            MiddlePanel.GetChildByName("ButtonDaily").GetChildByName("red").gameObject.SetActive(false);
        }
        
    }
    
    // 提现任务文字更新
    
    void setVideoNum(string jsonStr)
    {
        // Expects data to be an array of task details. Each detail must carry a "taskId".
        JsonData dic = JsonMapper.ToObject(jsonStr);
        // Each poll replaces the info of the tasks it brings; the stage tasks' info and the task
        // list are fetched once and then reused, since they are only filled while the list is empty.
        for (int i = 0; i < dic["data"].Count; i++)
        {
            string taskId = dic["data"][i]["taskId"].ToString();
            withdrawTaskInfo[taskId] = dic["data"][i];
        }
        // When the task list is still empty, the stage details and then the list are fetched
        // before the text is updated. Later polls go straight to updateTxt.
        if (withdrawTaskList.Count > 0)
        {
            // 更新文字
            updateTxt();
        }
        else
        {
            List<int> taskIds = new List<int>() { 31 };
            HttpManager.Instance.RequestTaskDetail(0, 20, taskIds, false, setStageInfo);
        }
    }
    
    void setStageInfo(string jsonStr)
    {
        JsonData dic = JsonMapper.ToObject(jsonStr);
        for (int i = 0; i < dic["data"].Count; i++)
        {
            string taskId = dic["data"][i]["taskId"].ToString();
            // Adds only ids not already present, so newer poll results for the same task are kept.
            if (!withdrawTaskInfo.ContainsKey(taskId))
            {
                withdrawTaskInfo.Add(taskId, dic["data"][i]);
            }
        }
        List<int> taskIds = new List<int>() { 17, 37, 31 };
        // Fetches the configuration entries, up to 50, for the three task groups. Their "content"
        // and "script" fields fill the bar.
        HttpManager.Instance.RequestTaskList(0, 50, taskIds, false, setWithdrawTask);
    }
    
    void setWithdrawTask(string jsonStr)
    {
        JsonData dic = JsonMapper.ToObject(jsonStr);
        for (int i = 0; i < dic["data"].Count; i++)
        {
            // The list is keyed by the entry's "id". updateTxt joins it to withdrawTaskInfo
            // through the detail's "taskId".
            string taskId = dic["data"][i]["id"].ToString();
            if (!withdrawTaskList.ContainsKey(taskId))
            {
                withdrawTaskList.Add(taskId, dic["data"][i]);
            }
        }
        // 更新文字
        updateTxt();
    }
    
    /// <summary>
    /// Walks three task groups in order: "2", then "3", then "5". A group is shown when its current
    /// task has gain 0. A gained task moves on to the next group. Group "5" is also skipped when
    /// its task is hidden. No current task in a group hides the bar.
    /// </summary>
    void updateTxt()
    {
        // Each id in these lists must exist in withdrawTaskInfo, and each chosen task must exist
        // in withdrawTaskList. Otherwise the dictionary lookups throw.
        string stageTaskIds = withdrawTask["2"];
        List<int> taskIds = getArr(stageTaskIds, '-');
        JsonData info = getNowTask(taskIds);
        if (info == null)
        {
            CashProgress.gameObject.SetActive(false);
            return;
        }
        JsonData taskCfgInfo = withdrawTaskList[info["taskId"].ToString()];
        // Found once and reused by all three groups.
        Transform txt = CashProgress.GetChildByName("TextTaskDes");
        if (int.Parse(info["gain"].ToString()) == 0)
        {
            CashProgress.gameObject.SetActive(true);
            CashProgress.GetChildByName("ImageRightRedEnvelope").GetChildByName("TextRightCash").GetComponent<TextMeshProUGUI>().text = taskCfgInfo["content"] + "元";
            CashProgress.GetChildByName("ImageLeftRedEnvelope").GetChildByName("TextLeftCash").GetComponent<TextMeshProUGUI>().text = taskCfgInfo["content"] + "元";
            if (int.Parse(info["finish"].ToString()) == 1)
            {
                txt.GetComponent<TextMeshProUGUI>().text = "可以提现" + taskCfgInfo["content"] + "元啦";
                // A finished task fills the bar to its full 500 px width.
                CashProgress.GetChildByName("ImageCashProgressMask").GetComponent<RectTransform>().sizeDelta = new Vector2(500, 39);
            }
            else
            {
                // The required count is read from the JSON in the entry's "script" field. Groups
                // "2" and "5" use eventDayCloseProp and group "3" uses eventDayCloseBattle.
                int day = int.Parse(JsonMapper.ToObject(taskCfgInfo["script"].ToString())["eventDayCloseProp"].ToString());
                int finishNum = int.Parse(info["finishNum"].ToString());
                if (finishNum >= day)
                {
                    txt.GetComponent<TextMeshProUGUI>().text = "可以提现" + taskCfgInfo["content"] + "元啦";
                    CashProgress.GetChildByName("ImageCashProgressMask").GetComponent<RectTransform>().sizeDelta = new Vector2(500, 39);
                }
                else
                {
                    // Width scales with "rate" as a percentage. A rate of 40 gives 500 * 0.4 = 200
                    // px at a height of 39.
                    CashProgress.GetChildByName("ImageCashProgressMask").GetComponent<RectTransform>().sizeDelta = new Vector2(500 * (float.Parse(info["rate"].ToString())/100), 39);
                    // Shows the remaining count. With day 5 and finishNum 3, the text asks for 2
                    // more.
                    txt.GetComponent<TextMeshProUGUI>().text = "再观看" + (day - finishNum) + "次视频又可提现啦";
                }
            }
        }
        else
        {
            stageTaskIds = withdrawTask["3"];
            taskIds = getArr(stageTaskIds, '-');
            info = getNowTask(taskIds);
            if (info == null)
            {
                CashProgress.gameObject.SetActive(false);
                return;
            }
            taskCfgInfo = withdrawTaskList[info["taskId"].ToString()];
            if (int.Parse(info["gain"].ToString()) == 0)
            {
                CashProgress.gameObject.SetActive(true);
                CashProgress.GetChildByName("ImageRightRedEnvelope").GetChildByName("TextRightCash").GetComponent<TextMeshProUGUI>().text = taskCfgInfo["content"] + "元";
                CashProgress.GetChildByName("ImageLeftRedEnvelope").GetChildByName("TextLeftCash").GetComponent<TextMeshProUGUI>().text = taskCfgInfo["content"] + "元";
                if (int.Parse(info["finish"].ToString()) == 1)
                {
                    txt.GetComponent<TextMeshProUGUI>().text = "可以提现" + taskCfgInfo["content"] + "元啦";
                    CashProgress.GetChildByName("ImageCashProgressMask").GetComponent<RectTransform>().sizeDelta = new Vector2(500, 39);
                }
                else
                {
                    int day = int.Parse(JsonMapper.ToObject(taskCfgInfo["script"].ToString())["eventDayCloseBattle"].ToString());
                    int finishNum = int.Parse(info["finishNum"].ToString());
                    if (finishNum >= day)
                    {
                        txt.GetComponent<TextMeshProUGUI>().text = "可以提现" + taskCfgInfo["content"] + "元啦";
                        CashProgress.GetChildByName("ImageCashProgressMask").GetComponent<RectTransform>().sizeDelta = new Vector2(500, 39);
                    }
                    else
                    {
                        CashProgress.GetChildByName("ImageCashProgressMask").GetComponent<RectTransform>().sizeDelta = new Vector2(500 * (float.Parse(info["rate"].ToString())/100), 39);
                        txt.GetComponent<TextMeshProUGUI>().text = "再闯关" + (day - finishNum) + "次又可提现啦";
                    }
                }
            }
            else
            {
                stageTaskIds = withdrawTask["5"];
                taskIds = getArr(stageTaskIds, '-');
                info = getNowTask(taskIds);
                if (info == null)
                {
                    CashProgress.gameObject.SetActive(false);
                    return;
                }
                taskCfgInfo = withdrawTaskList[info["taskId"].ToString()];
                // Needs "hidden" to be a JSON boolean, otherwise the cast throws.
                bool isHidden = (bool)info["hidden"];
                if (int.Parse(info["gain"].ToString()) == 0 && !isHidden)
                {
                    CashProgress.gameObject.SetActive(true);
                    CashProgress.GetChildByName("ImageRightRedEnvelope").GetChildByName("TextRightCash").GetComponent<TextMeshProUGUI>().text = taskCfgInfo["content"] + "元";
                    CashProgress.GetChildByName("ImageLeftRedEnvelope").GetChildByName("TextLeftCash").GetComponent<TextMeshProUGUI>().text = taskCfgInfo["content"] + "元";
                    if (int.Parse(info["finish"].ToString()) == 1)
                    {
                        txt.GetComponent<TextMeshProUGUI>().text = "可以提现" + taskCfgInfo["content"] + "元啦";
                        CashProgress.GetChildByName("ImageCashProgressMask").GetComponent<RectTransform>().sizeDelta = new Vector2(500, 39);
                    }
                    else
                    {
                        int day = int.Parse(JsonMapper.ToObject(taskCfgInfo["script"].ToString())["eventDayCloseProp"].ToString());
                        int finishNum = int.Parse(info["finishNum"].ToString());
                        if (finishNum >= day)
                        {
                            txt.GetComponent<TextMeshProUGUI>().text = "可以提现" + taskCfgInfo["content"] + "元啦";
                            CashProgress.GetChildByName("ImageCashProgressMask").GetComponent<RectTransform>().sizeDelta = new Vector2(500, 39);
                        }
                        else
                        {
                            CashProgress.GetChildByName("ImageCashProgressMask").GetComponent<RectTransform>().sizeDelta = new Vector2(500 * (float.Parse(info["rate"].ToString())/100), 39);
                            txt.GetComponent<TextMeshProUGUI>().text = "再观看" + (day - finishNum) + "次视频又可提现啦";
                        }
                    }
                }
                else
                {
                    // Both a gained task and a hidden task in the last group clear the text and
                    // hide the bar.
                    txt.GetComponent<TextMeshProUGUI>().text = "";
                    CashProgress.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first task, in list order, that is either visible and not gained (gain other
    /// than 1), or finished and gained with a ctime of today, whether visible or hidden. Returns
    /// null when none matches. For example, [a, b] where a is gained with yesterday's ctime and b
    /// has gain 0 returns b.
    /// </summary>
    JsonData getNowTask(List<int> list)
    {
        JsonData newInfo = null;
        for (int i = 0; i < list.Count; i++)
        {
            JsonData info = withdrawTaskInfo[list[i].ToString()];
            bool isHidden = (bool) info["hidden"];
            int rewardStatus = int.Parse(info["gain"].ToString());
            int finishStatus = int.Parse(info["finish"].ToString());
            // Evaluated for every task, so each entry needs a parsable "ctime" even when it is not
            // chosen.
            bool isGetRewards = this.isGetRewards(info);
            if (!isHidden)
            {
                if (finishStatus == 1 && rewardStatus == 1 && isGetRewards)
                {
                    newInfo = info;
                    break;
                }
                else if (rewardStatus != 1)
                {
                    newInfo = info;
                    break;
                }
            }
            else
            {
                if (finishStatus == 1 && rewardStatus == 1 && isGetRewards)
                {
                    newInfo = info;
                    break;
                }
            }
        }
        return newInfo;
    }
    
    /// <summary>
    /// True when ctime falls on today's local date. Both sides are compared as "yyyy-MM-dd"
    /// strings.
    /// </summary>
    bool isGetRewards(JsonData info)
    {
        string today = System.DateTime.Now.ToString("yyyy-MM-dd");
        System.DateTime date = System.DateTime.Parse(info["ctime"].ToString());
        string taskDay = date.ToString("yyyy-MM-dd");
        if (today == taskDay)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Drops the first and last character, then splits. For example, "[3-7-9]" with '-' gives [3,
    /// 7, 9]. A string such as "[]" leaves one empty part, which int.Parse rejects.
    /// </summary>
    List<int> getArr(string s, char separator = ',')
    {
        List<int> arr = new List<int>();
        var withoutFirst = s.Remove(0, 1);
        var inner = withoutFirst.Remove(withoutFirst.Length - 1, 1);
        string[] parts = inner.Split(separator);
        for (int k = 0; k < parts.Length; k++)
        {
            arr.Add(int.Parse(parts[k]));
        }
        return arr;
    }

    void isNewGuide()
    {
        // GetInt returns 0 when the key is unset, so a missing key counts as guide not yet done.
        int isNewGuide = PlayerPrefs.GetInt("isNewGuide");
        bool withdrawStatus = bool.Parse(PlayerInfo.Instance.getUserData("iswithdraw"));
        string cfgStr = PlayerInfo.Instance.gameCfg["user_withdraw_value"].ToString();
        Dictionary<string, string> cfgInfo = PlayerInfo.Instance.getCfgData(cfgStr);
        float goldNum = PlayerInfo.Instance.gold;
        // The overlay shows only when all three hold: the guide is not done, the user has not
        // withdrawn, and gold is at least the threshold under key "1".
        if (isNewGuide == 0 && withdrawStatus == false && goldNum >= float.Parse(cfgInfo["1"]))
        {
            // onClickWithdraw reads this index to close the overlay.
            PlayerInfo.Instance.newGuideIndex = 1;
            newGuide.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Registered for RefreshVitality and also called from Start. It writes the count against a
    /// literal 30.
    /// </summary>
    private void Refresh(params object[] paramList)
    {
        textVitality.text = PlayerInfo.Instance.vitality + "/30";
    }
    
    /// <summary>
    /// Empty override. OnEnable calls it.
    /// </summary>
    public override void Show()
    {
    }
    
    Vector2 GetRedEnvelopeScreenPosition()
    {
        // Converts the image's world position to screen pixels through the UI camera.
        return RectTransformUtility.WorldToScreenPoint(MainUIManager.Instance.UICamera, imageRedEnvelope.transform.position);
    }

    /// <summary>
    /// Empty override. OnDisable calls it.
    /// </summary>
    public override void Hide()
    {
    }
    #region Monobehaviour functions

    void OnDisable()
    {
        Debug.LogError("MainPanel OnDisable!!");
        //取消监听
        QFramework.QMsgDispatcher.UnRegisterLogicMsg(this, QMsgType.RequestAddVitalitySuccess, OnAddVitalitySuccess);
        QFramework.QMsgDispatcher.UnRegisterLogicMsg(this, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);
        // Stops the pending poll, so getVideo does not keep requesting while the panel is hidden.
        // OnEnable starts a new poll.
        videoTimer.Cancel();
        Hide();
    }

    void OnDestroy()
    {
        // Removes the button listeners and the three lifetime registrations made in Start and
        // Awake.
        buttonStart.onClick.RemoveListener(OnButtonStartClick);
        buttonSelect.onClick.RemoveListener(OnButtonSelectClick);
        buttonChangeColor.onClick.RemoveListener(OnButtonChangeColorClick);

        QFramework.QMsgDispatcher.UnRegisterLogicMsg(this, QMsgType.sign_list, setSing);
        QFramework.QMsgDispatcher.UnRegisterLogicMsg(this, QMsgType.RefreshVitality, Refresh);
        QFramework.QMsgDispatcher.UnRegisterLogicMsg(this, QMsgType.MainPanel_UpdateGold, updateGold);
    }

    #endregion
}
