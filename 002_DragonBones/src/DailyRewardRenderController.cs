/*
 * Fills one daily reward row from a TaskInfo and lets the user claim it. SetData shows the reward
 * amount, the progress percentage and the bar, and uses isTaskFinished to show either the claim
 * button or the can't-claim image. A claim click sends gain, prop, reset and detail requests.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DailyRewardRenderController : MonoBehaviour
{
	public int getCashRenderIndex;

	private TextMeshProUGUI textCashCount0;

	private TextMeshProUGUI textCashCount;

	private TextMeshProUGUI textDec;

	private TextMeshProUGUI textProgerss0;

	private TextMeshProUGUI textProgerss;

	private Image progressBarMask;

	private Button buttonGet;

	private Image imageCanNotGet;

	private TaskInfo taskInfo;

	private void Awake()
	{
		textCashCount0 = transform.GetChildByName("TextCashCount0").GetComponent<TextMeshProUGUI>();

		textProgerss0 = transform.GetChildByName("TextProgerss0").GetComponent<TextMeshProUGUI>();

		textCashCount = transform.GetChildByName("TextCashCount").GetComponent<TextMeshProUGUI>();

		textDec = transform.GetChildByName("TextDec").GetComponent<TextMeshProUGUI>();

		textProgerss = transform.GetChildByName("TextProgerss").GetComponent<TextMeshProUGUI>();

		imageCanNotGet = transform.GetChildByName("ImageCanNotGet").GetComponent<Image>();

		progressBarMask = transform.GetChildByName("ProgressBarMask").GetComponent<Image>();

		buttonGet = transform.GetChildByName("ButtonGet").GetComponent<Button>();
	}

	// Start is called before the first frame update
	void Start()
	{
		buttonGet.onClick.AddListener(OnButtonGetClick);
	}

	private void OnButtonGetClick()
    {
		SoundEffectManager.Instance.PlayButtonClickAudio();

		// An empty wxopenId stops the claim with a tip before any request is sent.
		if (PlayerInfo.Instance.wxopenId == "")
        {
            AlertManager.Instance.ShowTips("提现需要绑定微信，请先绑定微信哦！");
			return;
        }

        // The gain request uses the row's id, while the prop choice and the reset below use
        // taskID.
        HttpManager.Instance.RequestTaskGain(taskInfo.id , 0);

		// Claiming 12043, 12044 or 12045 adds one to prop 301, 302 or 303, which lowers or stops
		// the progress the panel grants that task on later videos.
		if (taskInfo.taskID == 12043)
		{
			HttpManager.Instance.RequestAddProp(301, 1);
		}
		else if (taskInfo.taskID == 12044)
		{
			HttpManager.Instance.RequestAddProp(302, 1);
		}
		else if (taskInfo.taskID == 12045)
		{
			HttpManager.Instance.RequestAddProp(303, 1);
		}

		List<int> requestTaskType = new List<int>();
		requestTaskType.Add((int)TaskType.Daily_Reward_Task);
		// Resets the claimed task by taskID, then requests details so the panel's Refresh rebuilds
		// the rows.
		HttpManager.Instance.RequestTaskResetStatus(-1, 0, taskInfo.taskID);
		HttpManager.Instance.RequestTaskDetail(0, 100, requestTaskType);
	}

	public void SetData(TaskInfo data)
    {
		taskInfo = data;

		// taskRewardItemCount is a float, so dividing by 10000 keeps fractions: 3000 shows as 0.3.
		float taskRewardItemCount = StaticFunction.Instance.FormatFloatDot2(taskInfo.taskRewardItemCount / 10000);

		textDec.text = "<color=#A03700>" + taskRewardItemCount + "元</color>提现进度";
		textCashCount0.text = taskRewardItemCount + "元";
		textCashCount.text = taskRewardItemCount + "元";

		float progress = StaticFunction.Instance.FormatFloatDot2(taskInfo.taskCurrentItemCount*100f/taskInfo.taskNeedItemCount);

		// Caps the percentage at 100 so the bar never exceeds its full width of 425. For example,
		// 30 of 40 gives 75%, and the width is (int)(75*425/100) = 318.
		if (progress > 100)
        {
			progress = 100;
		}

		textProgerss0.text = progress + "%";
		textProgerss.text = progress + "%";

		int progressValue = (int)(progress * 425 / 100);

		progressBarMask.rectTransform.sizeDelta = new Vector2(progressValue, 30);

		if (!taskInfo.isTaskFinished)
        {
			buttonGet.gameObject.SetActive(false);
			imageCanNotGet.gameObject.SetActive(true);
		}
        else
        {
			buttonGet.gameObject.SetActive(true);
			imageCanNotGet.gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		buttonGet.onClick.RemoveListener(OnButtonGetClick);
	}
}
