/*
 * Runs the lottery popup. The draw button starts a rewarded video of type Lottery. The
 * RewardedVideoClosed message, filtered by that type, asks the server for a result, and
 * RequestLotteryResultSuccess shows the result and credits the prize. Both messages are listened
 * to only while the panel is enabled, and the reward labels are filled from UIDataManager on each
 * enable.
 */
using UnityEngine;
using UnityEngine.UI;
using QFramework;
using DG.Tweening;
using TMPro;

/// <summary>
/// Lottery popup: shows the reward list, draws through a rewarded video and the server, then shows
/// and credits the prize the server drew.
/// </summary>
public class LotteryPanelController : MonoBehaviour
{
	private Transform content;
	private Transform rewards;
	private TextMeshProUGUI textResult;
	private Button buttonDraw;
	private Button buttonClose;

	QMsgReceiver msgReceiver;

	private void Awake()
	{
		msgReceiver = new QMsgReceiver();

		content = transform.GetChildByName("Content");
		rewards = transform.GetChildByName("Rewards");
		textResult = transform.GetChildByName("TextResult").GetComponent<TextMeshProUGUI>();

		buttonDraw = transform.GetChildByName("ButtonDraw").GetComponent<Button>();
		buttonClose = transform.GetChildByName("ButtonClose").GetComponent<Button>();
	}

	private void OnEnable()
	{
		UIDataManager.Instance.isLotteryPanelOpen = true;

		// 打开动画
		content.localScale = new Vector3(.4f, .4f, .4f);

		Sequence sequenceOpen = DOTween.Sequence();
		sequenceOpen.Append(content.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f));
		sequenceOpen.Append(content.DOScale(new Vector3(1f, 1f, 1f), 0.1f));

		// Rewards needs at least as many children as lotteryRewardList has entries, or GetChild
		// fails.
		for (int i = 0; i < UIDataManager.Instance.lotteryRewardList.Count; i++)
		{
			rewards.GetChild(i).GetChildByName("TextRewardCount").GetComponent<TextMeshProUGUI>().text = UIDataManager.Instance.lotteryRewardList[i].ToString();
		}
		// The previous result is cleared on every open.
		textResult.text = "";

		QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);
		QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RequestLotteryResultSuccess, OnRequestLotteryResultSuccess);

		SoundEffectManager.Instance.PlayOpenPanelAudio();
	}

	private void Start()
	{
		buttonDraw.onClick.AddListener(OnButtonDrawClick);
		buttonClose.onClick.AddListener(OnButtonCloseClick);
	}

	private void OnDisable()
	{
		UIDataManager.Instance.isLotteryPanelOpen = false;

		QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RewardedVideoClosed, OnRewardedVideoClosed);
		QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RequestLotteryResultSuccess, OnRequestLotteryResultSuccess);

		SoundEffectManager.Instance.StopLotteryAudio();
	}

	private void OnDestroy()
	{
		buttonDraw.onClick.RemoveListener(OnButtonDrawClick);
		buttonClose.onClick.RemoveListener(OnButtonCloseClick);
	}

	void OnButtonDrawClick()
	{
		SoundEffectManager.Instance.PlayButtonClickAudio();

		// Only Android checks readiness here and shows a tip; on other platforms ShowRewardedVideo
		// itself returns when no video is ready.
		if (Application.platform == RuntimePlatform.Android)
		{
			if (!AnyThinkManager.Instance.isRewardedVideoReady())
			{
				AlertManager.Instance.ShowTips("视频尚未准备好！");
				return;
			}
		}

		// Tracked before the video starts, so the event counts taps that passed the check.
		BIManager.Instance.Track(BIEventName.farm_lottery.ToString(), new System.Collections.Generic.Dictionary<string, object>
		{
			{BIEventName.farm_lottery.ToString(), 1 }
		});

		AnyThinkManager.Instance.ShowRewardedVideo(ShowRewardedVideoType.Lottery.ToString());
	}

	void OnRewardedVideoClosed(params object[] paramList)
	{
		// Every panel listening to RewardedVideoClosed gets the message, so closes from other
		// video types are ignored here.
		if (paramList[0].ToString() != ShowRewardedVideoType.Lottery.ToString())
		{
			return;
		}

		SoundEffectManager.Instance.PlayLotteryAudio();

		HttpManager.Instance.RequestLotteryResult();
	}

	void OnRequestLotteryResultSuccess(params object[] paramList)
	{
		// The lottery sound started when the video closed stops here; OnDisable also stops it if
		// the panel closes first.
		SoundEffectManager.Instance.StopLotteryAudio();
		SoundEffectManager.Instance.PlayLotteryVoiceAudio();

		LotteryRewardInfo info = UIDataManager.Instance.lotteryResultRewardInfo;
		textResult.text = info.rewardName;

		HttpManager.Instance.RequestCheckFinishTask(-1, 1, 12030);

		// A prize with no item count only shows its name.
		if (info.rewardItemCount > 0)
		{
			RewardInfo rewardInfo = new RewardInfo();
			rewardInfo.rewardID = info.rewardItemID;
			rewardInfo.rewardNum = info.rewardItemCount;

			MainUIManager.Instance.ShowGatherCropsSuccessPanel(rewardInfo);

			// Gold is both sent to the server and added to the local PlayerInfo at once; any other
			// item is only sent.
			if (info.rewardItemID == PlayerAttribute.Gold)
			{
				HttpManager.Instance.RequestAddProp(200, 0, -1, -1, (int)info.rewardItemCount);

				PlayerInfo.Instance.gold += info.rewardItemCount;
			}
			else
			{
				HttpManager.Instance.RequestAddProp(info.rewardItemID, (int)info.rewardItemCount);
			}
		}
	}

	void OnButtonCloseClick()
	{
		SoundEffectManager.Instance.PlayButtonClickAudio();

		XAssetPoolManager.Instance.ReturnObject(gameObject);
	}
}
