/*
 * Runs the farm main screen panel. Awake binds widgets by child name. Start wires the button
 * clicks, publishes icon screen positions to MainUIManager, registers seven QMsgDispatcher
 * messages and fills the texts, and OnDestroy undoes that wiring. Update shows the gift button
 * only when no matching rewarded video has closed in the last 30 seconds. It also opens a random
 * red envelope popup once more than 90 seconds have passed since
 * UIDataManager.lastRandomRedEnvelopeTime and no other panel is open. Six buttons fetch a pooled
 * prefab and hand it to MainUIManager.AddPopup, while the gift button plays a rewarded video whose
 * close message returns to OnRewardedVideoClosed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using QFramework;

namespace FarmHotUpdate
{
    class MainPanelController : MonoBehaviour
    {
        private Button buttonDailyReward;
        private Button buttonLottery;
        private Button buttonTask;
        private Button buttonGetCash;
        private Button buttonAddDiamond;
        private Button buttonPhoto;
        private Button buttonGiftPackage;

        private Image imagePhoto;
        private Image imageDiamond;
        private Image imageRedEnvelope;
        private Image expStar;
        private Image expBarMask;
        private Image buttonTaskRedPoint;
        /// <summary>
        /// The fields ending in 0 mirror the three texts below, and each refresh writes the same
        /// value to both members of a pair.
        /// </summary>
        private TextMeshProUGUI textRedEnvelopeCount0;
        private TextMeshProUGUI textDiamondCount0;
        private TextMeshProUGUI textLevel0;

        private TextMeshProUGUI textRedEnvelopeCount;
        private TextMeshProUGUI textDiamondCount;
        private TextMeshProUGUI textLevel;

        /// <summary>
        /// Identifies this panel to QMsgDispatcher; it is created in Awake before Start registers
        /// with it, and it is passed again to each unregister call in OnDestroy.
        /// </summary>
        private QMsgReceiver msgReceiver = null;
        void Awake()
        {
            Debug.LogError("MainPanelController Awake!!");

            msgReceiver = new QMsgReceiver();

            // Each lookup needs a child with exactly this name under the panel, so renaming an
            // object in the prefab means changing the string here as well.
            buttonLottery = base.transform.GetChildByName("ButtonLottery").GetComponent<Button>();
            buttonDailyReward = base.transform.GetChildByName("ButtonDailyReward").GetComponent<Button>();
            buttonTask = base.transform.GetChildByName("ButtonTask").GetComponent<Button>();
            buttonGetCash = base.transform.GetChildByName("ButtonGetCash").GetComponent<Button>();
            buttonAddDiamond = base.transform.GetChildByName("ButtonAddDiamond").GetComponent<Button>();
            buttonPhoto = base.transform.GetChildByName("ButtonPhoto").GetComponent<Button>();
            buttonGiftPackage = base.transform.GetChildByName("ButtonGiftPackage").GetComponent<Button>();
            imagePhoto = base.transform.GetChildByName("ImagePhoto").GetComponent<Image>();
            expStar = base.transform.GetChildByName("expStar").GetComponent<Image>();

            imageDiamond = base.transform.GetChildByName("ImageDiamond").GetComponent<Image>();
            imageRedEnvelope = base.transform.GetChildByName("ImageRedEnvelope").GetComponent<Image>();
            buttonTaskRedPoint = base.transform.GetChildByName("ButtonTaskRedPoint").GetComponent<Image>();
            expBarMask = base.transform.GetChildByName("ExpBarMask").GetComponent<Image>();
            textRedEnvelopeCount0 = base.transform.GetChildByName("TextRedEnvelopeCount0").GetComponent<TextMeshProUGUI>();
            textDiamondCount0 = base.transform.GetChildByName("TextDiamondCount0").GetComponent<TextMeshProUGUI>();
            textLevel0 = base.transform.GetChildByName("TextLevel0").GetComponent<TextMeshProUGUI>();

            textRedEnvelopeCount = base.transform.GetChildByName("TextRedEnvelopeCount").GetComponent<TextMeshProUGUI>();
            textDiamondCount = base.transform.GetChildByName("TextDiamondCount").GetComponent<TextMeshProUGUI>();
            textLevel = base.transform.GetChildByName("TextLevel").GetComponent<TextMeshProUGUI>();
        }



        void OnEnable()
        {
            Debug.LogError("MainPanelController OnEnable!!");
        }

        /// <summary>
        /// Starts at 0, so the gift button stays hidden until Time.time passes 30. After a matching
        /// video closes at Time.time 100, the button is hidden again until after 130.
        /// </summary>
        private float lastWatchVideoTime = 0;
        private void OnRewardedVideoClosed(params object[] paramList)
        {
            // paramList[0] carries the type string that was passed to ShowRewardedVideo; only the
            // type sent by OnButtonGiftPackageClick is handled, and any other closed video is
            // ignored.
            string showRewardedVideoType = paramList[0].ToString();
            if (showRewardedVideoType == ShowRewardedVideoType.Main_Panel_WatchVideo.ToString())
            {
                lastWatchVideoTime = Time.time;

                // Requests the gain for the current red envelope entry with an argument of 1 and
                // no callback.
                HttpManager.Instance.RequestProfitTaskGain(DataManager.Instance.currentRedEnvelopeInfo.redEnvelopeInfoID, 1, null);
            }
        }

        void Start()
        {


            Debug.LogError("MainPanelController Start!!");
            buttonLottery.onClick.AddListener(OnButtonLotteryClick);
            buttonDailyReward.onClick.AddListener(OnButtonDailyRewardClick);
            buttonTask.onClick.AddListener(OnButtonTaskClick);
            buttonGetCash.onClick.AddListener(OnButtonGetCashClick);
            buttonAddDiamond.onClick.AddListener(OnButtonAddDiamondClick);
            buttonPhoto.onClick.AddListener(OnButtonPhotoClick);
            buttonGiftPackage.onClick.AddListener(OnButtonGiftPackageClick);

            // These positions are computed once, here, from where the icons sit at Start, and they
            // are not recomputed if the layout moves later.
            MainUIManager.Instance.redEnvelopeScreenPosition = GetRedEnvelopeScreenPosition();
            MainUIManager.Instance.diamondScreenPosition = GetDiamondScreenPosition();
            MainUIManager.Instance.expScreenPosition = GetExpScreenPosition();



            // Every message registered here is unregistered in OnDestroy, so adding one means
            // adding its counterpart there.
            QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RefreshMoney, OnRefreshMoney);
            QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RefreshUserInfo, OnRefreshUserInfo);
            QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.LaterRefreshUserInfo, OnLaterRefreshUserInfo);
            QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);
            QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Goto_Next_Guide_Step, OnGotoNextGuideStep);
            QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Newbie_Guide_Get_Hand_Position, OnNewbieGuideGetHandPosition);
            QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RequestTaskDetailSuccess, OnRequestTaskDetailSuccess);

            // Draws the texts, the exp bar and the task red point at once; otherwise they would
            // stay blank until a refresh message arrived.
            Refresh();
        }
        void Update()
        {
            // Checked every frame. For example, with lastWatchVideoTime at 10, Time.time 45 gives
            // 35 > 30 and shows the button, while Time.time 35 gives 25 and hides it.
            if (Time.time - lastWatchVideoTime > 30)
            {
                buttonGiftPackage.gameObject.SetActive(true);
            }
            else
            {
                buttonGiftPackage.gameObject.SetActive(false);
            }

            // The popup is requested on each frame where every check below passes. This method
            // changes none of the checked values, so one of them must change elsewhere to stop
            // further requests.
            if (Time.time - UIDataManager.Instance.lastRandomRedEnvelopeTime > 90)
            {
                if (UIDataManager.Instance.isInNewbieGuide == false)
                {
                    // Any one of these panels being open postpones the random popup, as the newbie
                    // guide check above does.
                    if (UIDataManager.Instance.isRandomRedEnvelopePanelOpen == false
                        && UIDataManager.Instance.isDailyRewardPanelOpen == false
                        && UIDataManager.Instance.isGatherCropsPanelOpen == false
                        && UIDataManager.Instance.isGatherCropsSuccessPanelOpen == false
                        && UIDataManager.Instance.isGetCashPanelOpen == false
                        && UIDataManager.Instance.isHappyTipPanelOpen == false
                        && UIDataManager.Instance.isLotteryPanelOpen == false
                        && UIDataManager.Instance.isPlantRewardTipPanelOpen == false
                        && UIDataManager.Instance.isPlayerInfoPanelOpen == false
                        && UIDataManager.Instance.isTaskPanelOpen == false
                        && UIDataManager.Instance.isWatchVideoGetRewardPanelOpen == false)
                    {
                        GameObject go = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/RandomRedEnvelope/RandomRedEnvelopePanel.prefab");
                        MainUIManager.Instance.AddPopup(go);
                    }
                }
            }
        }

        void OnRequestTaskDetailSuccess(params object[] paramList)
        {
            RefreshButtonRedPoint();
        }
        void OnNewbieGuideGetHandPosition(params object[] paramList)
        {
            // The step arrives boxed in paramList[0] and must be an int for the unboxing cast to
            // succeed; only step 6 is answered.
            int guideStep = (int)paramList[0];
            if (guideStep == 6)
            {
                // Projects the GetCash button's world position to screen pixels through the UI
                // camera so the guide hand can be placed over it.
                Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(MainUIManager.Instance.UICamera, buttonGetCash.transform.position);
                // The reply carries the screen position first and the guide step second.
                QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Newbie_Guide_Show_Hand, screenPos, guideStep);
            }
        }

        void OnRefreshMoney(params object[] paramList)
        {
            // Only the gold texts change here; the diamond, level and exp displays wait for
            // RefreshUserInfo.
            textRedEnvelopeCount0.text = StaticFunction.Instance.ConvertFloatToKString(PlayerInfo.Instance.gold);
            textRedEnvelopeCount.text = StaticFunction.Instance.ConvertFloatToKString(PlayerInfo.Instance.gold);
        }
        void OnRefreshUserInfo(params object[] paramList)
        {
            RefreshUserInfo();
        }
        void OnLaterRefreshUserInfo(params object[] paramList)
        {
            // Runs RefreshUserInfo through VPTimerManager with a delay of 1.5 instead of at once.
            VPTimerManager.Instance.Invoke(RefreshUserInfo, 1.5f);

        }

        void RefreshButtonRedPoint()
        {
            List<TaskInfo> taskInfoList = new List<TaskInfo>();
            List<int> todayTaskIDList;
            // The task list is chosen by the parity of the day of the month: on the 7th (7 % 2 ==
            // 1) day1TaskIDList is used, and on the 8th day2TaskIDList.
            if (DateTime.Now.Day % 2 == 1)
            {
                todayTaskIDList = UIDataManager.Instance.day1TaskIDList;
            }
            else
            {
                todayTaskIDList = UIDataManager.Instance.day2TaskIDList;
            }

            for (int i = 0; i < todayTaskIDList.Count; i++)
            {
                // IDs missing from taskInfoDic are logged and skipped, so the red point is decided
                // only from tasks that exist.
                if (DataManager.Instance.taskInfoDic.ContainsKey(todayTaskIDList[i]) == true)
                {
                    taskInfoList.Add(DataManager.Instance.taskInfoDic[todayTaskIDList[i]]);
                }
                else
                {
                    Debug.LogError("taskID:" + todayTaskIDList[i]);
                }
            }

            bool exist = false;
            for (int i = 0; i < taskInfoList.Count; i++)
            {
                TaskInfo taskInfo = taskInfoList[i];
                // A task counts when it is finished but its reward has not been taken, and the
                // first such task ends the search.
                if (taskInfo.isTaskRewardGeted == false && taskInfo.isTaskFinished == true)
                {
                    exist = true;
                    break;
                }
            }
            // An empty list, or a list with no qualifying task, hides the red point.
            if (exist == true)
            {
                buttonTaskRedPoint.gameObject.SetActive(true);
            }
            else
            {
                buttonTaskRedPoint.gameObject.SetActive(false);
            }
        }

        void RefreshUserInfo()
        {
            textRedEnvelopeCount0.text = StaticFunction.Instance.ConvertFloatToKString(PlayerInfo.Instance.gold);
            // Prop 200 feeds both diamond texts, and prop 1 below feeds the exp bar.
            textDiamondCount0.text = StaticFunction.Instance.ConvertFloatToKString(PlayerInfo.Instance.GetPropCount(200));
            textLevel0.text = "LV." + PlayerInfo.Instance.playerLevel;

            textRedEnvelopeCount.text = StaticFunction.Instance.ConvertFloatToKString(PlayerInfo.Instance.gold);
            textDiamondCount.text = StaticFunction.Instance.ConvertFloatToKString(PlayerInfo.Instance.GetPropCount(200));
            textLevel.text = "LV." + PlayerInfo.Instance.playerLevel;

            int exp = PlayerInfo.Instance.GetPropCount(1);
            int nextExp = DataManager.Instance.GetExpByLevel(PlayerInfo.Instance.playerLevel);
            int maxLength = 162;
            // With exp 50 and nextExp 200, this gives 162 * 50 / 200 = 8100 / 200 = 40 (40.5
            // truncated), a bar 40 wide and 33 high. Multiplying first keeps the result from
            // collapsing to 0, as 50 / 200 would. A nextExp of 0 throws DivideByZeroException, and
            // exp above nextExp makes the bar wider than 162.
            int currentLength = maxLength * exp / nextExp;
            expBarMask.rectTransform.sizeDelta = new Vector2(currentLength, 33);
        }

        void Refresh()
        {
            RefreshUserInfo();
            RefreshButtonRedPoint();
        }


        void OnButtonLotteryClick()
        {
            SoundEffectManager.Instance.PlayButtonClickAudio();

            GameObject go = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/Lottery/LotteryPanel.prefab");
            MainUIManager.Instance.AddPopup(go);
        }
        void OnButtonDailyRewardClick()
        {
            SoundEffectManager.Instance.PlayButtonClickAudio();
            GameObject go = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/DailyReward/DailyRewardPanel.prefab");
            MainUIManager.Instance.AddPopup(go);
        }
        void OnButtonTaskClick()
        {
            SoundEffectManager.Instance.PlayButtonClickAudio();
            GameObject go = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/Task/TaskPanel.prefab");
            MainUIManager.Instance.AddPopup(go);
        }
        void OnButtonGetCashClick()
        {
            SoundEffectManager.Instance.PlayButtonClickAudio();
            GameObject go = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/GetCash/GetCashPanel.prefab");
            MainUIManager.Instance.AddPopup(go);
        }
        void OnButtonAddDiamondClick()
        {
            SoundEffectManager.Instance.PlayButtonClickAudio();
            // The reward type is stored in UIDataManager before the popup is fetched and added.
            UIDataManager.Instance.watchVideoGetRewardType = WatchVideoGetRewardType.GetDiamond;
            GameObject go = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/WatchVideo/WatchVideoGetRewardPanel.prefab");
            MainUIManager.Instance.AddPopup(go);
        }
        void OnButtonPhotoClick()
        {
            SoundEffectManager.Instance.PlayButtonClickAudio();
            UIDataManager.Instance.watchVideoGetRewardType = WatchVideoGetRewardType.GetDiamond;
            GameObject go = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/PlayerInfo/PlayerInfoPanel.prefab");
            MainUIManager.Instance.AddPopup(go);
        }
        void OnButtonGiftPackageClick()
        {
            SoundEffectManager.Instance.PlayButtonClickAudio();

            // The readiness check runs only on Android; other platforms go straight to tracking
            // and showing the video.
            if (Application.platform == RuntimePlatform.Android)
            {
                if (AnyThinkManager.Instance.isRewardedVideoReady() == false)
                {
                    AlertManager.Instance.ShowTips("视频尚未准备好！");
                    return;
                }
            }

            // Records the click as a BI event, with the button name mapped to 1, before the video
            // is requested.
            Dictionary<string, object> dict = new Dictionary<string, object>()
                {
                    {"farm_watch_video_button", 1 },
                };
            BIManager.Instance.Track(BIEventName.farm_watch_video_button.ToString(), dict);
            // OnRewardedVideoClosed compares against this type string, and a match there restarts
            // the 30-second gift button timer.
            AnyThinkManager.Instance.ShowRewardedVideo(ShowRewardedVideoType.Main_Panel_WatchVideo.ToString(), null);
        }

        void OnDisable()
        {


        }

        void OnDestroy()
        {
            // Removes exactly the listeners added in Start.
            buttonLottery.onClick.RemoveListener(OnButtonLotteryClick);
            buttonDailyReward.onClick.RemoveListener(OnButtonDailyRewardClick);
            buttonTask.onClick.RemoveListener(OnButtonTaskClick);
            buttonGetCash.onClick.RemoveListener(OnButtonGetCashClick);
            buttonAddDiamond.onClick.RemoveListener(OnButtonAddDiamondClick);
            buttonPhoto.onClick.RemoveListener(OnButtonPhotoClick);
            buttonGiftPackage.onClick.RemoveListener(OnButtonGiftPackageClick);

            Debug.LogError("MainPanelController OnDestory!!");

            QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RefreshMoney, OnRefreshMoney);
            QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RefreshUserInfo, OnRefreshUserInfo);
            QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.LaterRefreshUserInfo, OnLaterRefreshUserInfo);
            QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);
            QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Goto_Next_Guide_Step, OnGotoNextGuideStep);
            QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Newbie_Guide_Get_Hand_Position, OnNewbieGuideGetHandPosition);
            QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RequestTaskDetailSuccess, OnRequestTaskDetailSuccess);
        }

        void OnGotoNextGuideStep(params object[] paramList)
        {
            // Takes the same boxed int step as OnNewbieGuideGetHandPosition. At step 6 the guide
            // opens the GetCash panel as a click would, including the click sound.
            int guideStep = (int)paramList[0];
            if (guideStep == 6)
            {
                OnButtonGetCashClick();
            }
        }


        /// <summary>
        /// The three position helpers project an icon's world position to screen pixels through
        /// MainUIManager.UICamera.
        /// </summary>
        Vector2 GetRedEnvelopeScreenPosition()
        {
            return RectTransformUtility.WorldToScreenPoint(MainUIManager.Instance.UICamera, imageRedEnvelope.transform.position);
        }
        Vector2 GetDiamondScreenPosition()
        {
            return RectTransformUtility.WorldToScreenPoint(MainUIManager.Instance.UICamera, imageDiamond.transform.position);
        }
        Vector2 GetExpScreenPosition()
        {
            return RectTransformUtility.WorldToScreenPoint(MainUIManager.Instance.UICamera, expStar.transform.position);
        }

    }

}
