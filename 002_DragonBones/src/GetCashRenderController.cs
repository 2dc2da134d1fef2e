/*
 * Drives one withdraw row. SetData keeps the TaskInfo, shows its amount and progress, and lets the
 * get button appear only for a finished, unclaimed task; a click asks the server to claim that
 * task's reward.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One withdraw row of the cash-out panel: the amount, its progress and a get button.
/// </summary>
public class GetCashRenderController : MonoBehaviour
{
	private TextMeshProUGUI textCashCount;

	private TextMeshProUGUI textProgerss;

	private Image progressBarMask;

	private Button buttonGet;

	private Image imageCanNotGet;

	private TaskInfo taskInfo;

	private void Awake()
	{
		textCashCount = transform.GetChildByName("TextCashCount").GetComponent<TextMeshProUGUI>();

		textProgerss = transform.GetChildByName("TextProgerss").GetComponent<TextMeshProUGUI>();

		progressBarMask = transform.GetChildByName("ProgressBarMask").GetComponent<Image>();

		buttonGet = transform.GetChildByName("ButtonGet").GetComponent<Button>();

		imageCanNotGet = transform.GetChildByName("ImageCanNotGet").GetComponent<Image>();
	}

	void Start()
	{
		buttonGet.onClick.AddListener(OnButtonGetClick);
	}

	private void OnButtonGetClick()
	{
		SoundEffectManager.Instance.PlayButtonClickAudio();

		// With an empty wxopenId the row only shows a tip and sends nothing.
		if (PlayerInfo.Instance.wxopenId == "")
		{
			AlertManager.Instance.ShowTips("提现需要绑定微信，请先绑定微信哦！");
			return;
		}

		// The task is the one given to the last SetData call, so SetData must come before any
		// click.
		HttpManager.Instance.RequestTaskGain(taskInfo.id, 0);
	}

	/// <summary>
	/// The reward of a withdraw task is in yuan; progress is done over needed, at most 100%.
	/// </summary>
	public void SetData(TaskInfo data)
	{
		taskInfo = data;

		textCashCount.text = StaticFunction.Instance.FormatFloatDot2(taskInfo.taskRewardItemCount) + "元";

		float progress = 0;
		// A need of zero or less leaves progress at 0 rather than dividing by zero.
		if (taskInfo.taskNeedItemCount > 0)
		{
			progress = StaticFunction.Instance.FormatFloatDot2(taskInfo.taskCurrentItemCount * 100f / taskInfo.taskNeedItemCount);
		}
		if (progress > 100)
		{
			progress = 100;
		}

		textProgerss.text = progress + "%";

		// The bar is 425 wide at 100%; e.g. 37.5% gives (int)(37.5 * 425 / 100) = 159.
		progressBarMask.rectTransform.sizeDelta = new Vector2((int)(progress * 425 / 100), 30);

		// Exactly one of the button and the can't-get image is visible.
		bool canGet = taskInfo.isTaskFinished && !taskInfo.isTaskRewardGeted;
		buttonGet.gameObject.SetActive(canGet);
		imageCanNotGet.gameObject.SetActive(!canGet);
	}

	private void OnDestroy()
	{
		buttonGet.onClick.RemoveListener(OnButtonGetClick);
	}
}
