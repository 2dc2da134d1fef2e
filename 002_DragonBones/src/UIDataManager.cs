/*
 * Holds shared UI state as one scene-wide instance: panel open flags and counters, reward data
 * passed between panels, and fixed task ID lists. Awake builds the lists and reads the day-one and
 * day-two task IDs from the player's game config. It then publishes Instance and builds the crop
 * list, so PlayerInfo and DataManager must be ready before it runs. Start resets the profit task
 * at most once per calendar day.
 */
using QFramework;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDataManager : MonoBehaviour
{
	/// <summary>
	/// Assigned near the end of Awake, after every list is built, so it stays null for any code
	/// that reads it earlier.
	/// </summary>
	public static UIDataManager Instance;

	public bool isPlantCropsPanelOpen;
	public bool isAccelerateCropsPanelOpen;
	public bool isRandomRedEnvelopePanelOpen;
	public bool isDailyRewardPanelOpen;
	public bool isGatherCropsPanelOpen;
	public bool isGatherCropsSuccessPanelOpen;
	public bool isGetCashPanelOpen;
	public bool isHappyTipPanelOpen;
	public bool isLotteryPanelOpen;
	public bool isPlantRewardTipPanelOpen;
	public bool isPlayerInfoPanelOpen;
	public bool isTaskPanelOpen;
	public bool isWatchVideoGetRewardPanelOpen;
	public WatchVideoGetRewardType watchVideoGetRewardType;
	public GatherCropsRewardType gatherCropsRewardType;

	public bool gatherCropsRewardWithExpFlag;

	public int gatherCropsRewardCount;

	public RewardInfo plantRewardInfo;
	public string happyTipStr = "";
	public string happyTipTitleStr = "温馨提示";

	public List<CropRenderInfo> cropRenderInfoList;

	public List<bool> taskBoxOpenedFlagList;
	public List<int> day1TaskIDList;
	public List<int> day2TaskIDList;
	public List<int> boxRewardTaskIDList;
	public List<int> getCashTaskIDList;
	public List<int> dailyRewardTaskIDList;

	public LotteryRewardInfo lotteryResultRewardInfo;

	public bool isInNewbieGuide;

	public float lastRandomRedEnvelopeTime;

	public int randomRedEnvelopePanelOpenCount;
	public int plantRewardTipPanelOpenCount;
	public int watchVideoGetRewardPanelOpenCount;
	public int gatherCropsSuccessPanelOpenCount;
	public int gatherCropsPanelOpenCount;
	public int taskPanelOpenCount;

	public List<int> unlockFarmLandRewardList;

	public List<int> lotteryRewardList;

	private void Awake()
	{
		// Six gold amounts. WatchVideoGetRewardPanelController indexes them by the position of the
		// first locked plot among plots 3 to 8, giving indices 0 to 5.
		unlockFarmLandRewardList = new List<int>
		{
			660,
			420,
			420,
			420,
			420,
			300
		};

		lotteryRewardList = new List<int>
		{
			300,
			300,
			280,
			240,
			200,
			200,
			180,
			150,
			120,
			100
		};

		day1TaskIDList = StaticFunction.Instance.getListIntFromString(PlayerInfo.Instance.gameCfg["day1_task"].ToString());
		day2TaskIDList = StaticFunction.Instance.getListIntFromString(PlayerInfo.Instance.gameCfg["day2_task"].ToString());

		boxRewardTaskIDList = new List<int>
		{
			12055,
			12056,
			12057,
			12058,
			12059
		};

		// Five flags, all starting false, the same count as boxRewardTaskIDList.
		taskBoxOpenedFlagList = new List<bool>
		{
			false,
			false,
			false,
			false,
			false
		};

		getCashTaskIDList = new List<int>();

		// Both bounds are inclusive: 12065 to 12118 gives 54 IDs.
		for (int i = 12065; i <= 12118; i++)
		{
			getCashTaskIDList.Add(i);
		}

		dailyRewardTaskIDList = new List<int>();

		// Inclusive again: 12043 to 12050 gives 8 IDs.
		for (int i = 12043; i <= 12050; i++)
		{
			dailyRewardTaskIDList.Add(i);
		}

		Instance = this;

		InitCropRenderInfoList();

	}

	private void Start()
    {
        // Only day, month and year are compared. A last reset at 23:59 followed by a launch at
        // 00:01 the next day triggers a reset, while two launches on the same day do not.
        DateTime currentDateTime = DateTime.Now;
        DateTime lastResetProfitTaskDateTime = StaticFunction.Instance.ConvertIntToDateTime(DataManager.Instance.lastResetProfitTaskTime);
        if (lastResetProfitTaskDateTime.Day != currentDateTime.Day || lastResetProfitTaskDateTime.Month != currentDateTime.Month || lastResetProfitTaskDateTime.Year != currentDateTime.Year)
        {
            HttpManager.Instance.RequestProfitTaskReset(DataManager.Instance.currentRedEnvelopeInfo.redEnvelopeInfoID, 100);
            // The new time is stored and saved right after the request is sent, so a later launch
            // on the same day skips the reset.
            DataManager.Instance.lastResetProfitTaskTime = StaticFunction.Instance.ConvertDateTimeToInt(DateTime.Now);
            DataManager.Instance.SaveLastResetProfitTaskTime();
        }
    }

    /// <summary>
    /// Builds entries for crop IDs 1 to 15. Each entry's daily remaining plant count is the
    /// player's count of that crop's task item. The list is then sorted by CropRenderInfo's own
    /// ordering, so list positions need not match crop IDs.
    /// </summary>
    private void InitCropRenderInfoList()
	{
		cropRenderInfoList = new List<CropRenderInfo>();

		for (int i = 0; i < 15; i++)
		{
			CropRenderInfo info = new CropRenderInfo();

			info.cropID = i + 1;

			CropInfo cropInfo = DataManager.Instance.GetCropInfo(info.cropID);

			info.dailyRemainPlantTimes = PlayerInfo.Instance.GetPropCount(cropInfo.taskItemID);

			cropRenderInfoList.Add(info);
		}

		cropRenderInfoList.Sort();
	}

	/// <summary>
	/// A linear search is used because the sort breaks the link between ID and index. Returns null
	/// when no entry has the ID.
	/// </summary>
	public CropRenderInfo GetCropRenderInfoByID(int cropID)
	{
		for (int i = 0; i < cropRenderInfoList.Count; i++)
		{
			CropRenderInfo info = cropRenderInfoList[i];

			if (info.cropID == cropID)
			{
				return info;
			}
		}

		return null;
	}
}
