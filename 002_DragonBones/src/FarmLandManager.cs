/*
 * Keeps the state of 18 farm plots, loading each from the player's prop 230 + index, and reacts to
 * dispatcher messages for planting, harvesting, unlocking and a newbie-guide step. Awake builds
 * farmLandInfoList and farmLandList side by side, so one index addresses both a plot's data and
 * its FarmLand child transform. Start registers the message handlers, and OnDestroy unregisters
 * them. Each change to a plot is written back by sending its FarmLandInfo, serialized to JSON, as
 * that prop's remark. Update drives two timed effects: a hint hand every ten seconds and a queue
 * of plots waiting for a watering animation. Other components steer planting and harvesting
 * through the public selectedFarmLandIndex and gatheredFarmLandIndex fields.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using QFramework;

public class FarmLandManager : MonoBehaviour
{
	//单例
	public static FarmLandManager Instance;
	//所有土地格子对应的作物信息列表
	public List<FarmLandInfo> farmLandInfoList;
	//所有土地格子的列表
	public List<Transform> farmLandList;
	//需要浇水的土地格子序列号列表（种下种子或者播种时需要一次浇水）
	public List<int> needWateredFarmLandList;
	//是浇过水的标志
	public bool hasFarmLandWatering = false;
	//被选中的土地格子的序列号
	public int selectedFarmLandIndex = -1;
	//保存采摘土地格子的序列号
	public int gatheredFarmLandIndex = -1;
	//保存加速成熟按钮面板显示土地格子的序列号
	public int accelerateFarmLandIndex = -1;
	//6级锁以后，土地格子的锁显示对象
	private Transform lockSprite6 = null;
	//9级锁以后，土地格子的锁显示对象
	private Transform lockSprite9 = null;
	//12级锁以后，土地格子的锁显示对象
	private Transform lockSprite12 = null;
	//消息接收器
	private QMsgReceiver msgReceiver;
	//上次显示提示手的时间
	public float lastShowFarmLandHandTime = 0;

	/// <summary>
	/// Runs before Start, so Instance and both plot lists exist before any handler is registered.
	/// It reads PlayerInfo.Instance through InitFarmLandList, so that singleton must already be
	/// set. The three lock sprites are found by child name here and are only toggled later, in
	/// Start and OnFarmLandUpLevelUnlock.
	/// </summary>
	private void Awake()
	{
		Instance = this;
		InitFarmLandList();
		needWateredFarmLandList = new List<int>();
		//注册消息
		msgReceiver = new QMsgReceiver();
		//初始化锁的对象
		lockSprite6 = this.transform.GetChildByName("LockSprite6");
		lockSprite9 = this.transform.GetChildByName("LockSprite9");
		lockSprite12 = this.transform.GetChildByName("LockSprite12");
	}

	private void InitFarmLandList()
	{
		farmLandInfoList = new List<FarmLandInfo>();
		//初始化土地格子列表
		farmLandList = new List<Transform>();
		// Builds exactly 18 entries. The same index i addresses farmLandInfoList, farmLandList,
		// the child named FarmLand + i and the prop 230 + i; for example, plot 5 uses prop 235 and
		// child FarmLand5.
		for (int i = 0; i < 18; i++)
		{
			//初始化每个土地格子的作物信息
			FarmLandInfo farmLandInfo = new FarmLandInfo();

			//用户道具ID=230 + i
			int userPropID = 230 + i;
			JsonData userPropJsonData = PlayerInfo.Instance.GetUserProp(userPropID);
			// A missing prop or a count of 0 leaves the plot locked, and any positive count
			// unlocks it.
			if (userPropJsonData != null && (int)userPropJsonData["num"] > 0)
			{
				//userPropNum=0表示土地格子未解锁
				//userPropNum=1表示土地格子已解锁
				farmLandInfo.isLocked = false;
				// Only plots with a non-empty remark restore crop data. The parsed object supplies
				// cropID, cropState and cropPlantTime, while isLocked and farmlandIndex always
				// come from the loop rather than from the remark.
				if (((IDictionary)userPropJsonData).Contains("remark") && userPropJsonData["remark"].ToString() != "")
				{
					//获取土地格子上性状信息
					FarmLandInfo farmLandInfoByHttp = JsonMapper.ToObject<FarmLandInfo>(userPropJsonData["remark"].ToString());
					farmLandInfo.cropID = farmLandInfoByHttp.cropID;
					farmLandInfo.cropState = farmLandInfoByHttp.cropState;
					farmLandInfo.cropPlantTime = farmLandInfoByHttp.cropPlantTime;
				}
			}
			else
			{
				farmLandInfo.isLocked = true;
			}
			farmLandInfo.farmlandIndex = i;
			farmLandInfoList.Add(farmLandInfo);

			//初始化土地格子的对象
			Transform farmLand = this.transform.GetChildByName("FarmLand" + i);
			farmLandList.Add(farmLand);
		}
	}

	void Start()
	{
		//注册土地种植作物消息
		QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Plant_Crop, OnFarmLandPlantCrop);
		//注册采摘作物消息
		QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Gather_Crop, OnFarmLandGatherCrop);
		//土地格子解锁
		QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Unlock_FarmLand, OnFarmLandUnlock);
		//玩家提升等级-土地格子解锁
		QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm__UpLevel_Unlock_FarmLand, OnFarmLandUpLevelUnlock);
		//新手引导下一步
		QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Goto_Next_Guide_Step, OnGotoNextGuideStep);

		//根据等级落锁
		Debug.LogError("playerLevel:" + PlayerInfo.Instance.playerLevel);
		// The level decides which lock overlays show: below 6 all three, 6 to 8 hides LockSprite6,
		// 9 to 11 also hides LockSprite9, and 12 or higher hides all. OnFarmLandUpLevelUnlock
		// repeats the same table.
		if (PlayerInfo.Instance.playerLevel < 6)
		{
			lockSprite6.gameObject.SetActive(true);
			lockSprite9.gameObject.SetActive(true);
			lockSprite12.gameObject.SetActive(true);
		}
		else if (PlayerInfo.Instance.playerLevel < 9)
		{
			lockSprite6.gameObject.SetActive(false);
			lockSprite9.gameObject.SetActive(true);
			lockSprite12.gameObject.SetActive(true);
		}
		else if (PlayerInfo.Instance.playerLevel < 12)
		{
			lockSprite6.gameObject.SetActive(false);
			lockSprite9.gameObject.SetActive(false);
			lockSprite12.gameObject.SetActive(true);
		}
		else
		{
			lockSprite6.gameObject.SetActive(false);
			lockSprite9.gameObject.SetActive(false);
			lockSprite12.gameObject.SetActive(false);
		}
	}

	void Update()
	{
		//新手引导过程中不用弹出提示
		if (!UIDataManager.Instance.isInNewbieGuide)
		{
			// Every ten seconds of game time, outside the newbie guide, the hint hand is moved.
			// The old hand is hidden first, then shown on the first plot with a ripe crop, or
			// failing that the first empty unlocked plot. If neither exists, nothing is sent, but
			// the timer still restarts.
			if (Time.time - lastShowFarmLandHandTime > 10)
			{
				lastShowFarmLandHandTime = Time.time;
				int farmLandIndex = GetShowHandFarmLandIndex();
				if (farmLandIndex >= 0)
				{
					//隐藏提示手
					QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Hide_Hand);
					//显示提示手
					QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Show_Hand, farmLandIndex);
				}
			}
		}

		//有土地的作物需要浇水
		if (hasFarmLandWatering == false)
		{
			// Drains the queue from the front, dropping plots whose crop is no longer in the Seed
			// or Plant state. It stops at the first plot that still qualifies and plays one
			// watering animation for it. Setting hasFarmLandWatering to true blocks further
			// processing, and nothing in this class sets it back to false, so the next queued plot
			// waits until that public flag is cleared.
			while (needWateredFarmLandList.Count > 0)
			{
				int nextWateredFarmLandIndex = needWateredFarmLandList[0];
				FarmLandInfo nextWateredFarmLandInfo = farmLandInfoList[nextWateredFarmLandIndex];
				if (nextWateredFarmLandInfo.cropState == CropState.Seed ||
					nextWateredFarmLandInfo.cropState == CropState.Plant)
				{
					//需要浇水的土地的作物状态是种子或者播种时需要浇水
					hasFarmLandWatering = true;
					//隐藏浇花动画
					QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Hide_Water_Animation);
					//展示浇花动画
					QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Show_Water_Animation, nextWateredFarmLandIndex);
					//从需要浇水的土地田列表中移除
					needWateredFarmLandList.RemoveAt(0);
					break;
				}
				else
				{
					//从需要浇水的土地田列表中移除
					needWateredFarmLandList.RemoveAt(0);
				}
			}
		}
	}

	//新手引导下一步
	void OnGotoNextGuideStep(params object[] paramList)
	{
		// paramList[0] must be the guide step as an int; only step 3 has an effect here.
		int newbieGuideStep = (int)paramList[0];
		if (newbieGuideStep == 3)
		{
			//新手引导第3步需要使第1块土地的作物立即成熟
			Invoke("OnNewbieGuideStep3", 0.3f);
		}
	}
	/// <summary>
	/// Called by name through Invoke 0.3 seconds later, so renaming it breaks the guide step. It
	/// backdates plot 0's plant time by the crop's matureTime, so the time since planting equals
	/// the maturity time. For example, with now = 1000 and matureTime = 300, the plant time becomes
	/// 700. A plot already in Fruit is left alone.
	/// </summary>
	void OnNewbieGuideStep3()
	{
		FarmLandInfo farmLandInfo = FarmLandManager.Instance.farmLandInfoList[0];
		if (farmLandInfo.cropState != CropState.Fruit)
		{
			CropInfo cropInfo = DataManager.Instance.GetCropInfo(farmLandInfo.cropID);
			int nowTimes = StaticFunction.Instance.ConvertDateTimeToInt(DateTime.Now);
			farmLandInfo.cropPlantTime = nowTimes - cropInfo.matureTime;
		}
	}

	//种植土地格子上的作物
	void OnFarmLandPlantCrop(params object[] paramList)
	{
		// A plot selected by a tap wins. Otherwise the first empty unlocked plot is used, and -1
		// means none is free, which only closes the planting panel.
		int blankFarmLandIndex = 0;
		if (selectedFarmLandIndex < 0)
		{
			//由背包点击过来，无土地格子被选中，寻找森林中最前面的空白土地格子
			blankFarmLandIndex = GetBlankFarmLandIndex();
		}
		else
		{
			//在土地格子点击过来
			blankFarmLandIndex = selectedFarmLandIndex;
		}

		Debug.LogError("plantFarmLandIndex:" + blankFarmLandIndex);
		if (blankFarmLandIndex < 0)
		{
			//没有空白土地格子，直接退出界面
			QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Close_PlantCropsPanel);
			return;
		}

		if (selectedFarmLandIndex < 0)
		{
			//在作物仓库直接点击需要种植的作物，需要自动聚焦到土地格子上
			Transform farmLand = farmLandList[blankFarmLandIndex];
			// Negating the plot's local position moves the ground so the plot lands at the origin.
			// StartAutoMove then clamps the target, so a plot at (7, -3) yields (-7, 3), which is
			// clamped to (-6, 2.5).
			Vector3 autoMovePosition = Vector3.zero - farmLand.localPosition;
			//地面自动移动到空白土地格子上
			GroundController.Instance.StartAutoMove(autoMovePosition);
		}
		// paramList[0] must be the crop ID as an int. The plot becomes a Seed planted now and is
		// queued for the watering animation that Update plays.
		FarmLandInfo blankFarmLandInfo = farmLandInfoList[blankFarmLandIndex];
		int cropID = (int)paramList[0];
		CropInfo cropInfo = DataManager.Instance.GetCropInfo(cropID);
		//设置土地格子的作物信息
		blankFarmLandInfo.cropID = cropID;
		blankFarmLandInfo.cropState = CropState.Seed;
		blankFarmLandInfo.cropPlantTime = StaticFunction.Instance.ConvertDateTimeToInt(DateTime.Now);
		//放入需要浇水的土地格子列表
		needWateredFarmLandList.Add(blankFarmLandIndex);
		//当前土地格子正在展示玩Sleep动画
		QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Reset_FarmLand_Sleep_Armature);
		//当前土地格子正在展示玩作物动画
		QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Reset_FarmLand_Crops_Animation);

		//新手引导过程不用访问服务器
		if (!UIDataManager.Instance.isInNewbieGuide)
		{
			//注意：remark为土地格子属性，即作物信息
			string remarkJson = JsonMapper.ToJson(blankFarmLandInfo);
			//保存土地格子上的作物信息
			HttpManager.Instance.RequestAddProp((230 + blankFarmLandInfo.farmlandIndex), 0, -1, -1, -1, null, remarkJson);
			//种植作物之后作物仓库信息刷新
			CropRenderInfo cropRenderInfo = UIDataManager.Instance.GetCropRenderInfoByID(cropID);
			// Only a crop found in the UI list has its daily remaining plant count lowered,
			// floored at 0, and one of its task items spent. The list is re-sorted afterwards, so
			// its order may change.
			if (cropRenderInfo != null)
			{
				cropRenderInfo.dailyRemainPlantTimes = cropRenderInfo.dailyRemainPlantTimes - 1;
				HttpManager.Instance.RequestCostProp(cropInfo.taskItemID, 1);
				if (cropRenderInfo.dailyRemainPlantTimes <= 0)
				{
					cropRenderInfo.dailyRemainPlantTimes = 0;
				}
			}
			UIDataManager.Instance.cropRenderInfoList.Sort();
		}
		//恢复土地格子是否被选中的状态
		Instance.selectedFarmLandIndex = -1;


		//土地格子未选中
		QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Selected);
		//刷新作物种植仓库界面
		QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Refresh_PlantCropsPanelRender);
		//判断是否还有可种的土地格子，若没有则直接关闭作物种植仓库界面
		if (GetBlankFarmLandIndex() < 0)
		{
			// This check runs after the plot became a Seed, so the panel closes once the last free
			// plot is taken.
			QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Close_PlantCropsPanel);
		}
		//弹出种植后立即加速成熟面板
		if (!UIDataManager.Instance.isAccelerateCropsPanelOpen)
		{
			// The accelerate panel is only created when it is not already open. In either case,
			// accelerateFarmLandIndex is set to this plot and announced with
			// Farm_Accelerate_FarmLand_Selected.
			GameObject accelerateCropsPanel = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/PlantCrops/AccelerateCropsPanel.prefab");
			MainUIManager.Instance.AddPopup(accelerateCropsPanel);
		}

		Instance.accelerateFarmLandIndex = blankFarmLandIndex;
		QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Accelerate_FarmLand_Selected);

		//概率性弹出奖励激励面板
		if (!UIDataManager.Instance.isInNewbieGuide)
		{
			// Random.Range(0, 100) returns an int in 0..99, so values 0..19 give a 20% chance;
			// the second roll picks 2 or 200 evenly.
			int odds = UnityEngine.Random.Range(0, 100);
			if (odds < 20)//概率20%
			{
				RewardInfo rewardInfo = new RewardInfo();
				int rewardItemIndex = UnityEngine.Random.Range(0, 100);
				if (rewardItemIndex < 50)
					rewardInfo.rewardID = PlayerAttribute.Gold;
				else
					rewardInfo.rewardID = 200;
				rewardInfo.rewardNum = 5;
				MainUIManager.Instance.ShowPlantRewardTipPanel(rewardInfo);
			}
		}
	}


	//收获土地格子上的作物
	void OnFarmLandGatherCrop(params object[] paramList)
	{
		// paramList[0] must be a bool. When it is true, the gold reward, prop gain and gold
		// increase are skipped, but experience, task checks and clearing the plot still happen.
		// The plot comes from gatheredFarmLandIndex; a negative value aborts before any change,
		// and this method does not reset that index.
		bool isOfferForAD = (bool)paramList[0];

		if (gatheredFarmLandIndex < 0)
		{
			return;
		}
		FarmLandInfo gatherFarmLandInfo = farmLandInfoList[gatheredFarmLandIndex];
		//土地格子上的作物
		int cropID = gatherFarmLandInfo.cropID;
		CropInfo cropInfo = DataManager.Instance.GetCropInfo(cropID);
		if (!isOfferForAD)
		{
			//正常收获
			int cropGet = UnityEngine.Random.Range(2, 20);

			// Random.Range with int bounds excludes the upper bound, so cropGet is 2 to 19. The
			// same number is credited as the task item count and as gold.
			RewardInfo rewardInfo = new RewardInfo();
			rewardInfo.rewardID = PlayerAttribute.Gold;
			rewardInfo.rewardNum = cropGet;
			UIDataManager.Instance.gatherCropsRewardWithExpFlag = true;
			//展示采摘作物成功的1倍奖励领取界面
			MainUIManager.Instance.ShowGatherCropsSuccessPanel(rewardInfo);
			//收获作物，作物任务背包道具+cropGet
			HttpManager.Instance.RequestCostProp(cropInfo.taskItemID, 0, -1, -1, cropGet);
			//加金币
			PlayerInfo.Instance.gold = PlayerInfo.Instance.gold + cropGet;
		}

		//增加经验值，升级
		//玩家升级需要的经验
		int expNeedForUpLevel = DataManager.Instance.GetExpByLevel(PlayerInfo.Instance.playerLevel);
		// Each harvest gives 5 experience, read from prop 1, and at most one level is gained. For
		// example, with 20 needed and 18 held, 23 reaches the threshold, so the level rises and 3
		// remains. Since 3 is below 18, the server is asked to remove 15 from prop 1 rather than
		// add.
		int expNowValue = PlayerInfo.Instance.GetPropCount(1);
		int expAfterUpLevel = expNowValue + 5;
		bool hasUpLevel = false;
		if (expAfterUpLevel >= expNeedForUpLevel)
		{
			hasUpLevel = true;
			expAfterUpLevel = expAfterUpLevel - expNeedForUpLevel;
		}

		// Reaching exactly level 6, 9 or 12 sends the message this class handles in
		// OnFarmLandUpLevelUnlock, which opens the next three plots.
		if (hasUpLevel)
		{
			//升级策划表需求
			PlayerInfo.Instance.playerLevel = PlayerInfo.Instance.playerLevel + 1;
			//提升6级、9级、12级，解锁土地格子
			if (PlayerInfo.Instance.playerLevel == 6 || PlayerInfo.Instance.playerLevel == 9 || PlayerInfo.Instance.playerLevel == 12)
			{
				//解锁应该解锁的土地格子
				QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm__UpLevel_Unlock_FarmLand, PlayerInfo.Instance.playerLevel);
			}

			if (expAfterUpLevel >= expNowValue)
			{
				//升级后经验增加差额
				HttpManager.Instance.RequestAddProp(1, expAfterUpLevel - expNowValue, -1, -1, -1, null, "", 1);
			}
			else
			{
				//升级后经验扣除差额
				HttpManager.Instance.RequestCostProp(1, expNowValue - expAfterUpLevel, -1, -1, -1, null, 1);
			}
		}
		else
		{
			HttpManager.Instance.RequestAddProp(1, 5, -1, -1, -1, null, "", -1);
		}

		//完成作物任务，完成任务赚钱
		HttpManager.Instance.RequestCheckFinishTask(-1, 1, cropInfo.taskID);
		//完成日常或者每月任务一次
		List<int> dailyOrMonthlyTaskTypeList = new List<int>();
		dailyOrMonthlyTaskTypeList.Add(16);
		dailyOrMonthlyTaskTypeList.Add(17);
		HttpManager.Instance.RequestTaskDetail(0, 100, dailyOrMonthlyTaskTypeList, true);


		//将土地格子上的作物信息清除
		gatherFarmLandInfo.cropID = 0;
		// The crop is cleared before serializing, so the saved remark records cropID 0 and state
		// None. isLocked and the index stay as they were, and cropPlantTime keeps its old value.
		gatherFarmLandInfo.cropState = CropState.None;
		//采摘土地格子上的作物时，重当前土地格子开始使用Sleep动画
		//当前土地格子正在展示玩Sleep动画
		QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Reset_FarmLand_Sleep_Armature);

		//指定土地格子上的作物信息清除，向服务器发送指令
		string remarkJson = JsonMapper.ToJson(gatherFarmLandInfo);
		HttpManager.Instance.RequestAddProp((230 + gatherFarmLandInfo.farmlandIndex), 0, -1, -1, -1, null, remarkJson);
	}

	//解锁一块土地格子
	void OnFarmLandUnlock(params object[] paramList)
	{
		//循环土地格子，找到第一个未解锁的土地格子
		for (int i = 3; i < 9; i++)
		{
			// Scans only plots 3 to 8 and unlocks at most one, the lowest locked index. It plays
			// that plot's smoke animation and sets its prop 230 + i to count 1; if all six are
			// open, nothing happens.
			FarmLandInfo farmLandInfo = farmLandInfoList[i];
			if (farmLandInfo.isLocked == true)
			{
				//解锁土地格子
				farmLandInfo.isLocked = false;
				farmLandInfo.cropID = 0;
				farmLandInfo.cropState = CropState.None;

				farmLandList[i].GetComponent<FarmLandController>().PlaySmokeAnimation();

				//向服务器发送消息，解锁土地格子
				HttpManager.Instance.RequestAddProp((230 + i), 1);
				break;
			}
		}
	}

	//土地格子等级解锁
	void OnFarmLandUpLevelUnlock(params object[] paramList)
	{
		Debug.LogError("OnFarmLandUpLevelUnlock!!!");
		int playerLevel = (int)paramList[0];
		// paramList[0] must be the new level as an int. Plots level + 3 to level + 5 are opened:
		// level 6 opens 9 to 11, level 9 opens 12 to 14, and level 12 opens 15 to 17. Plots
		// already unlocked in that range are skipped.
		for (int i = playerLevel + 3; i < playerLevel + 6; i++)
		{
			FarmLandInfo farmLandInfo = farmLandInfoList[i];
			if (farmLandInfo.isLocked == true)
			{
				//解锁土地格子
				farmLandInfo.isLocked = false;
				farmLandInfo.cropID = 0;
				farmLandInfo.cropState = CropState.None;

				farmLandList[i].GetComponent<FarmLandController>().PlaySmokeAnimation();

				//向服务器发送消息，解锁土地格子
				HttpManager.Instance.RequestAddProp((230 + i), 1);
			}
		}

		//根据等级落锁
		if (playerLevel < 6)
		{
			lockSprite6.gameObject.SetActive(true);
			lockSprite9.gameObject.SetActive(true);
			lockSprite12.gameObject.SetActive(true);
		}
		else if (playerLevel < 9)
		{
			lockSprite6.gameObject.SetActive(false);
			lockSprite9.gameObject.SetActive(true);
			lockSprite12.gameObject.SetActive(true);
		}
		else if (playerLevel < 12)
		{
			lockSprite6.gameObject.SetActive(false);
			lockSprite9.gameObject.SetActive(false);
			lockSprite12.gameObject.SetActive(true);
		}
		else
		{
			lockSprite6.gameObject.SetActive(false);
			lockSprite9.gameObject.SetActive(false);
			lockSprite12.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Unregisters the same five handlers Start registers, using the same receiver.
	/// </summary>
	void OnDestroy()
	{
		//反注册土地种植作物消息
		QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Plant_Crop, OnFarmLandPlantCrop);
		//反注册采摘作物消息
		QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Gather_Crop, OnFarmLandGatherCrop);
		//反注册土地格子解锁
		QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Unlock_FarmLand, OnFarmLandUnlock);
		//反注册玩家提升等级-土地格子解锁
		QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm__UpLevel_Unlock_FarmLand, OnFarmLandUpLevelUnlock);
		//反注册新手引导下一步
		QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Goto_Next_Guide_Step, OnGotoNextGuideStep);
	}

	//从一系列土地格子中找到可以种植的土地格子
	public int GetBlankFarmLandIndex()
	{
		// Returns the lowest unlocked plot index with no crop, or -1.
		for (int i = 0; i < farmLandInfoList.Count; i++)
		{
			FarmLandInfo farmLandInfo = farmLandInfoList[i];
			if (!farmLandInfo.isLocked && farmLandInfo.cropState == CropState.None)
			{
				return i;
			}
		}
		return -1;
	}

	//从一系列土地格子中找到作物已经成熟的土地格子
	public int GetFruitFarmLandIndex()
	{
		// Same scan as GetBlankFarmLandIndex, but for the first ripe crop.
		for (int i = 0; i < farmLandInfoList.Count; i++)
		{
			FarmLandInfo farmLandInfo = farmLandInfoList[i];
			if (!farmLandInfo.isLocked && farmLandInfo.cropState == CropState.Fruit)
			{
				return i;
			}
		}
		return -1;
	}

	//判断屏幕上显示提示手的土地格子
	public int GetShowHandFarmLandIndex()
	{
		// Ripe crops take priority over empty plots for the hint hand.
		int resultIndex = GetFruitFarmLandIndex();
		if (resultIndex >= 0)
		{
			return resultIndex;
		}
		resultIndex = GetBlankFarmLandIndex();
		if (resultIndex >= 0)
		{
			return resultIndex;
		}
		return -1;
	}
}
