/*
 * Runs a pooled panel that offers a reward for watching a rewarded video. OnEnable plays the open
 * animation and shows the items for UIDataManager's current reward type. It also registers for the
 * video-closed message and may schedule an interstitial or native ad; OnDisable clears the flag
 * and the registration. The Get button starts a video whose type string must match what
 * OnRewardedVideoClosed accepts. That handler grants diamonds or unlock gold, then returns the
 * panel to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using QFramework;
using DG.Tweening;
using DragonBones;

public class WatchVideoGetRewardPanelController : MonoBehaviour
{
	private Transform content;
	private Button buttonGet;
	private Button buttonClose;

	private Transform item1;
	private Transform item2;
	private Transform item3;

	/// <summary>
	/// Created once in Awake and reused for each register and unregister pair, each time the panel
	/// comes back from the pool.
	/// </summary>
	QMsgReceiver msgReceiver;
	UnityArmatureComponent armatureSister;

	private void Awake()
	{
		msgReceiver = new QMsgReceiver();

		content = transform.GetChildByName("Content");

		item1 = transform.GetChildByName("Item1");
		item2 = transform.GetChildByName("Item2");
		item3 = transform.GetChildByName("Item3");

		armatureSister = transform.GetChildByName("ArmatureSister").GetComponent<UnityArmatureComponent>();

		buttonGet = transform.GetChildByName("ButtonGet").GetComponent<Button>();
		buttonClose = transform.GetChildByName("ButtonClose").GetComponent<Button>();
	}

	private void OnEnable()
	{
		UIDataManager.Instance.isWatchVideoGetRewardPanelOpen = true;

		// 打开动画
		content.localScale = new Vector3(.4f, .4f, .4f);

		// Scale grows from 0.4 to 1.1 over 0.3 s, then settles to 1 over 0.1 s. Appended tweens
		// play one after another.
		Sequence sequenceOpen = DOTween.Sequence();
		sequenceOpen.Append(content.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f));
		sequenceOpen.Append(content.DOScale(new Vector3(1f, 1f, 1f), 0.1f));

		item1.gameObject.SetActive(false);
		item2.gameObject.SetActive(false);
		item3.gameObject.SetActive(false);

		// GetRedEnvelope shows item1, GetDiamond shows item2, and UnlockFarmLand shows item1 and
		// item3. Any other type leaves all three hidden.
		switch (UIDataManager.Instance.watchVideoGetRewardType)
		{
			case WatchVideoGetRewardType.GetRedEnvelope:
				item1.gameObject.SetActive(true);
				break;
			case WatchVideoGetRewardType.GetDiamond:
				item2.gameObject.SetActive(true);
				break;
			case WatchVideoGetRewardType.UnlockFarmLand:
				item1.gameObject.SetActive(true);
				item3.gameObject.SetActive(true);
				break;
		}

		QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);

		SoundEffectManager.Instance.PlayOpenPanelAudio();

		// The counter is raised before the ad choice, so the first opening counts as 1.
		UIDataManager.Instance.watchVideoGetRewardPanelOpenCount++;

		if (UIDataManager.Instance.watchVideoGetRewardType == WatchVideoGetRewardType.UnlockFarmLand)
		{
			// The serial is the position of the first locked plot among indices 3 to 8, e.g. plot
			// 5 locked first gives 2; with none locked it stays -1. The half interstitial is
			// skipped only for serials 0 and 3.
			int lockFarmLandSerialID = -1;
			for (int i = 3; i < 9; i++)
			{
				FarmLandInfo farmLandInfo = FarmLandManager.Instance.farmLandInfoList[i];

				if (farmLandInfo.isLocked)
				{
					lockFarmLandSerialID = i - 3;
					break;
				}
			}

			if (lockFarmLandSerialID != 0 && lockFarmLandSerialID != 3)
			{
				Invoke("ShowHalfInterstitialAd", 0.8f);
			}
		}
		else if (UIDataManager.Instance.watchVideoGetRewardPanelOpenCount % 5 == 3)
		{
			// For other types, the count modulo 5 picks the ad. Remainder 3 (openings 3, 8, 13)
			// schedules a half interstitial after 0.8 s. Remainders 2 and 0 (openings 2, 5, 7, 10)
			// show a native ad. Remainders 1 and 4 show none.
			Invoke("ShowHalfInterstitialAd", 0.8f);
		}
		else if (UIDataManager.Instance.watchVideoGetRewardPanelOpenCount % 5 == 2 || UIDataManager.Instance.watchVideoGetRewardPanelOpenCount % 5 == 0)
		{
			AnyThinkManager.Instance.showNative();
		}
	}

	/// <summary>
	/// Called by name through Invoke, so renaming it stops the delayed ad without any compile
	/// error.
	/// </summary>
	void ShowHalfInterstitialAd()
	{
		AnyThinkManager.Instance.ShowHalfInterstitialAd();
	}

	void OnRewardedVideoClosed(params object[] paramList)
	{
		// paramList[0] carries the video type string. Only Add_Diamond and Unlock_FarmLand pass,
		// so videos started elsewhere with other types leave this panel open.
		string rewardedVideoType = paramList[0].ToString();

		if (rewardedVideoType != ShowRewardedVideoType.Add_Diamond.ToString()
			&& rewardedVideoType != ShowRewardedVideoType.Unlock_FarmLand.ToString())
		{
			return;
		}

		switch (UIDataManager.Instance.watchVideoGetRewardType)
		{
			// Diamonds are granted only when the panel type and the video type agree. A mismatched
			// pair still reaches Close below.
			case WatchVideoGetRewardType.GetDiamond:
				if (rewardedVideoType == ShowRewardedVideoType.Add_Diamond.ToString())
				{
					RewardInfo rewardInfo = new RewardInfo();
					rewardInfo.rewardID = 200;
					rewardInfo.rewardNum = 300;

					MainUIManager.Instance.ShowGatherCropsSuccessPanel(rewardInfo);

					HttpManager.Instance.RequestAddProp(200, 300);
				}

				break;
			case WatchVideoGetRewardType.UnlockFarmLand:
				if (rewardedVideoType != ShowRewardedVideoType.Unlock_FarmLand.ToString())
				{
					break;
				}

				// The first locked plot is found again at close time, e.g. plot 4 locked first
				// gives serial 1 and 420 gold. With none locked, nothing is granted.
				int lockFarmLandSerialID = -1;
				for (int i = 3; i < 9; i++)
				{
					FarmLandInfo farmLandInfo = FarmLandManager.Instance.farmLandInfoList[i];

					if (farmLandInfo.isLocked)
					{
						lockFarmLandSerialID = i - 3;
						break;
					}
				}

				if (lockFarmLandSerialID >= 0)
				{
					int goldCount = UIDataManager.Instance.unlockFarmLandRewardList[lockFarmLandSerialID];

					RewardInfo rewardInfo = new RewardInfo();
					rewardInfo.rewardID = PlayerAttribute.Gold;
					rewardInfo.rewardNum = goldCount;

					UIDataManager.Instance.gatherCropsRewardWithExpFlag = false;

					MainUIManager.Instance.ShowGatherCropsSuccessPanel(rewardInfo);

					HttpManager.Instance.RequestAddProp(200, 0, -1, -1, goldCount);

					// Local gold is raised here as well as requested from the server.
					PlayerInfo.Instance.gold += goldCount;

					QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Unlock_FarmLand);
				}

				break;
		}

		Close();
	}

	private void Start()
	{
		buttonGet.onClick.AddListener(OnButtonGetClick);
		buttonClose.onClick.AddListener(OnButtonCloseClick);

		armatureSister.animation.Play("sister", 0);
	}

	/// <summary>
	/// Undoes OnEnable's flag and registration, so a returned panel no longer reacts to video
	/// closes. A half interstitial is loaded only when one is not already ready.
	/// </summary>
	private void OnDisable()
	{
		UIDataManager.Instance.isWatchVideoGetRewardPanelOpen = false;

		QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);

		AnyThinkManager.Instance.cleanView();

		if (!AnyThinkManager.Instance.IsHalfInterstitialAdReady())
		{
			AnyThinkManager.Instance.loadHalfInterstitialAd();
		}
	}

	private void OnDestroy()
	{
		buttonGet.onClick.RemoveListener(OnButtonGetClick);
		buttonClose.onClick.RemoveListener(OnButtonCloseClick);
	}

	void OnButtonGetClick()
	{
		SoundEffectManager.Instance.PlayButtonClickAudio();

		// The readiness check applies only on Android. GetRedEnvelope has no case below, so for
		// that type the click only plays the sound.
		if (Application.platform == RuntimePlatform.Android)
		{
			if (!AnyThinkManager.Instance.isRewardedVideoReady())
			{
				AlertManager.Instance.ShowTips("视频尚未准备好！");
				return;
			}
		}

		switch (UIDataManager.Instance.watchVideoGetRewardType)
		{
			case WatchVideoGetRewardType.GetDiamond:
				BIManager.Instance.Track(BIEventName.farm_add_diamond.ToString(), new System.Collections.Generic.Dictionary<string, object>
				{
					{BIEventName.farm_add_diamond.ToString(), 1 }
				});

				// This type string is the one OnRewardedVideoClosed matches for the diamond
				// reward.
				AnyThinkManager.Instance.ShowRewardedVideo(ShowRewardedVideoType.Add_Diamond.ToString());

				break;
			case WatchVideoGetRewardType.UnlockFarmLand:
				BIManager.Instance.Track(BIEventName.farm_unlock_farmland.ToString(), new System.Collections.Generic.Dictionary<string, object>
				{
					{BIEventName.farm_unlock_farmland.ToString(), 1 }
				});

				// Matches the Unlock_FarmLand check in OnRewardedVideoClosed that grants the plot
				// gold.
				AnyThinkManager.Instance.ShowRewardedVideo(ShowRewardedVideoType.Unlock_FarmLand.ToString());

				break;
		}
	}

	void OnButtonCloseClick()
	{
		SoundEffectManager.Instance.PlayButtonClickAudio();

		Close();
	}

	/// <summary>
	/// Hands the panel back to the pool rather than calling Destroy.
	/// </summary>
	private void Close()
	{
		XAssetPoolManager.Instance.ReturnObject(gameObject);
	}
}
