/*
 * Renders one task row and turns its two buttons into actions. SetData stores the TaskInfo and
 * picks one of three row states: collected, ready to collect, or in progress. Both click handlers
 * read that stored TaskInfo, so SetData must run before any click. The Go button acts by task ID:
 * it opens planting, opens the lottery panel or plays a rewarded video. The Get button sends the
 * reward and follow-up task requests to the server, then asks the task panel to close.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using QFramework;

public class TaskRenderController : MonoBehaviour
{
	public int taskRenderIndex;

	private TextMeshProUGUI textTaskDec;
	private TextMeshProUGUI textProgerss;
	private TextMeshProUGUI textRewardItemCount;
	private Image imageRewardtem;
	private Image progressMask;
	private Image imageComplete;
	private Button buttonGo;
	private Button buttonGet;
	private TaskInfo taskInfo;

	/// <summary>
	/// Each of these eight children must exist under these exact names in the row's hierarchy,
	/// since every lookup is followed directly by GetComponent.
	/// </summary>
	private void Awake()
	{
		textTaskDec = transform.GetChildByName("TextTaskDec").GetComponent<TextMeshProUGUI>();
		textProgerss = transform.GetChildByName("TextProgerss").GetComponent<TextMeshProUGUI>();
		textRewardItemCount = transform.GetChildByName("TextRewardItemCount").GetComponent<TextMeshProUGUI>();
		imageRewardtem = transform.GetChildByName("ImageRewardtem").GetComponent<Image>();
		progressMask = transform.GetChildByName("ProgressMask").GetComponent<Image>();
		imageComplete = transform.GetChildByName("ImageComplete").GetComponent<Image>();
		buttonGo = transform.GetChildByName("ButtonGo").GetComponent<Button>();
		buttonGet = transform.GetChildByName("ButtonGet").GetComponent<Button>();
	}

	/// <summary>
	/// Listeners are added here and removed in OnDestroy, so each button holds one listener for the
	/// object's lifetime.
	/// </summary>
	private void Start()
	{
		buttonGo.onClick.AddListener(OnButtonGoClick);
		buttonGet.onClick.AddListener(OnButtonGetClick);
	}

	void OnButtonGoClick()
	{
		SoundEffectManager.Instance.PlayButtonClickAudio();

		// 种植厢
		if (taskInfo.taskID < 12030)
		{
            // Task IDs below 12030 lead to a farm plot. A negative index from
            // GetBlankFarmLandIndex is treated as "no blank plot".
            int blankFarmIndex = FarmLandManager.Instance.GetBlankFarmLandIndex();
            if (blankFarmIndex >= 0)
            {
                Transform targetFarmLand = FarmLandManager.Instance.farmLandList[blankFarmIndex];

                // The ground moves to the negation of the plot's local position, e.g. a plot at
                // (120, -40, 0) gives (-120, 40, 0).
                Vector3 endPosition = Vector3.zero - targetFarmLand.localPosition;

                GroundController.Instance.StartAutoMove(endPosition);

                // 打开种植面板
                if (!UIDataManager.Instance.isPlantCropsPanelOpen)
                {
                    // The plant panel is added only when the flag says it is not already open, so
                    // a second copy is not stacked.
                    GameObject plantCropsPanel = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/PlantCrops/PlantCropsPanel.prefab");
                    MainUIManager.Instance.AddPopup(plantCropsPanel);
                }

                // The selected index is set before the messages are sent. The hand is hidden first
                // and then shown again at the new plot index.
                FarmLandManager.Instance.selectedFarmLandIndex = blankFarmIndex;

                QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Selected);

                QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Close_AccelerateCropsPanel);

                QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Hide_Hand);

                QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Show_Hand, blankFarmIndex);
            }
            else
            {
                // With no blank plot only the view moves, to plot 0; no panel opens and no plot is
                // selected.
                Transform targetFarmLand = FarmLandManager.Instance.farmLandList[0];

                Vector3 endPosition = Vector3.zero - targetFarmLand.localPosition;

                GroundController.Instance.StartAutoMove(endPosition);

            }

			QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Close_TaskPanel);
		}
		// 抽奖
		else if (taskInfo.taskID == 12030)
		{
			// Task 12030 takes the lottery panel from the pool and shows it as a popup.
			GameObject lotteryPanel = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/Lottery/LotteryPanel.prefab");
			MainUIManager.Instance.AddPopup(lotteryPanel);

			QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Close_TaskPanel);
		}
		// 广告变钻石
		else if (taskInfo.taskID == 12040)
		{
            // Task 12040 plays a rewarded video. The readiness check runs only on Android, so
            // other platforms go straight to the video call. Any task ID above 12030 other than
            // 12040 does nothing beyond the click sound.
            if (Application.platform == RuntimePlatform.Android)
            {
                if (!AnyThinkManager.Instance.isRewardedVideoReady())
                {
                    AlertManager.Instance.ShowTips("视频尚未准备好！");
                    return;
                }
            }

            BIManager.Instance.Track(BIEventName.farm_task_add_diamond.ToString(), new System.Collections.Generic.Dictionary<string, object>
            {
                {BIEventName.farm_task_add_diamond.ToString(), 1 }
            });

            // Task_Panel_Add_Diamond is neither of the two types
            // WatchVideoGetRewardPanelController reacts to, so that panel ignores the close of
            // this video.
            AnyThinkManager.Instance.ShowRewardedVideo(ShowRewardedVideoType.Task_Panel_Add_Diamond.ToString());
        }
    }

	void OnButtonGetClick()
	{
		SoundEffectManager.Instance.PlayButtonClickAudio();

		// The gain request sends taskInfo.id, not taskInfo.taskID.
		HttpManager.Instance.RequestTaskGain(taskInfo.id, 0);

		// Every box-reward task ID is looked up in taskInfoDic and sent for a finish check on each
		// Get click, regardless of which task was collected.
		for (int i = 0; i < UIDataManager.Instance.boxRewardTaskIDList.Count; i++)
		{
			int taskID = UIDataManager.Instance.boxRewardTaskIDList[i];

			TaskInfo info = DataManager.Instance.taskInfoDic[taskID];

			HttpManager.Instance.RequestCheckFinishTask(-1, 1, info.taskID);
		}

		// Task details are then requested with the arguments 0 and 100 and the channel types 16
		// and 17.
		var channelTypes = new System.Collections.Generic.List<int>();
		channelTypes.Add(16);
		channelTypes.Add(17);
		HttpManager.Instance.RequestTaskDetail(0, 100, channelTypes);

		QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Close_TaskPanel);
	}

	public void SetData(TaskInfo data)
	{
		taskInfo = data;

		// %C and %E become TextMeshPro rich-text color tags, e.g. "Plant %C3%E crops" becomes
		// "Plant <color=#CB3601>3</color> crops".
		string dec = taskInfo.taskDec.Replace("%C", "<color=#CB3601>");
		dec = dec.Replace("%E", "</color>");
		textTaskDec.text = dec;

		textProgerss.text = taskInfo.taskCurrentItemCount + "/" + taskInfo.taskNeedItemCount;

		imageRewardtem.sprite = XAssetResourceManager.Instance.GetSprite("Sprites/MainUIImage/Task/item" + taskInfo.taskRewardItemID + ".png");

		textRewardItemCount.text = taskInfo.taskRewardItemCount.ToString();

		// Bar width scales to 455 units using integer division, e.g. 3 of 10 gives 1365 / 10 =
		// 136. Progress beyond the need is capped at 455. taskNeedItemCount must not be zero.
		int length = ((taskInfo.taskCurrentItemCount * 455) / taskInfo.taskNeedItemCount);
		if (length > 455)
		{
			length = 455;
		}
		progressMask.rectTransform.sizeDelta = new Vector2(length, 30);

		// A collected reward overrides the finished flag, so only the complete badge shows.
		// Otherwise finished tasks show Get and unfinished ones show Go.
		if (taskInfo.isTaskRewardGeted)
		{
			imageComplete.gameObject.SetActive(true);
			buttonGo.gameObject.SetActive(false);
			buttonGet.gameObject.SetActive(false);
		}
		else
		{
			imageComplete.gameObject.SetActive(false);
			if (taskInfo.isTaskFinished)
			{
				buttonGo.gameObject.SetActive(false);
				buttonGet.gameObject.SetActive(true);
			}
			else
			{
				buttonGo.gameObject.SetActive(true);
				buttonGet.gameObject.SetActive(false);
			}
		}

	}

	private void OnDestroy()
	{
		buttonGo.onClick.RemoveListener(OnButtonGoClick);
		buttonGet.onClick.RemoveListener(OnButtonGetClick);
	}
}
