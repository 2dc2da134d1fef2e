/*
 * Holds one AudioSource per sound, each found by child name in Awake, and offers play and stop
 * methods for them. Every Play method does nothing while isSoundEffectOn is false, and none
 * restarts a clip that is already playing. Stop methods ignore the flag. Some Play methods first
 * stop another clip: the daily task voice and the lottery voice stop each other, and each newbie
 * guide voice stops the one before it in the chain 0, 1, 2, 4, 6, 7. The static Instance is only
 * set in Awake, so callers must wait until this object has woken.
 */
using UnityEngine;

/// <summary>
/// 音效管理器。
/// </summary>
public class SoundEffectManager : MonoBehaviour {
	/// <summary>
	/// Overwritten in Awake with no check, so a second manager replaces the first as Instance.
	/// </summary>
	public static SoundEffectManager Instance;
	/// <summary>
	/// Gates only the Play methods; clearing it does not stop clips that are already playing.
	/// </summary>
	public bool isSoundEffectOn = true;
	/// <summary>
	/// Each source below is filled in Awake from the child whose name is the field name
	/// capitalised.
	/// </summary>
	private AudioSource buttonClickAudioSource;
	private AudioSource dailyTaskVoiceAudioSource;
	private AudioSource farmLandClickAudioSource;
	private AudioSource gatherPlantSuccessAudioSource;
	private AudioSource happyTipAudioSource;
	private AudioSource lotteryAudioSource;
	private AudioSource lotteryVoiceAudioSource;
	private AudioSource openPanelAudioSource;
	private AudioSource openPanel2AudioSource;
	private AudioSource shuiJingAudioSource;
	private AudioSource getRedEnvelopeAudioSource;
	private AudioSource getDiamondAudioSource;
	private AudioSource getExpAudioSource;
	/// <summary>
	/// No sources exist for guide steps 3 or 5, so guide 4 stops step 2 and guide 6 stops step 4.
	/// </summary>
	private AudioSource newbieGuide0AudioSource;
	private AudioSource newbieGuide1AudioSource;
	private AudioSource newbieGuide2AudioSource;
	private AudioSource newbieGuide4AudioSource;
	private AudioSource newbieGuide6AudioSource;
	private AudioSource newbieGuide7AudioSource;

	void Awake() {
		Instance = this;
		// Children are fetched by exact name, so renaming a child in the prefab must be matched
		// here.
		buttonClickAudioSource = transform.GetChildByName("ButtonClickAudioSource").GetComponent<AudioSource>();
		dailyTaskVoiceAudioSource = transform.GetChildByName("DailyTaskVoiceAudioSource").GetComponent<AudioSource>();
		farmLandClickAudioSource = transform.GetChildByName("FarmLandClickAudioSource").GetComponent<AudioSource>();
		gatherPlantSuccessAudioSource = transform.GetChildByName("GatherPlantSuccessAudioSource").GetComponent<AudioSource>();
		happyTipAudioSource = transform.GetChildByName("HappyTipAudioSource").GetComponent<AudioSource>();
		lotteryAudioSource = transform.GetChildByName("LotteryAudioSource").GetComponent<AudioSource>();
		lotteryVoiceAudioSource = transform.GetChildByName("LotteryVoiceAudioSource").GetComponent<AudioSource>();
		openPanelAudioSource = transform.GetChildByName("OpenPanelAudioSource").GetComponent<AudioSource>();
		openPanel2AudioSource = transform.GetChildByName("OpenPanel2AudioSource").GetComponent<AudioSource>();
		shuiJingAudioSource = transform.GetChildByName("ShuiJingAudioSource").GetComponent<AudioSource>();
		getRedEnvelopeAudioSource = transform.GetChildByName("GetRedEnvelopeAudioSource").GetComponent<AudioSource>();
		getDiamondAudioSource = transform.GetChildByName("GetDiamondAudioSource").GetComponent<AudioSource>();
		getExpAudioSource = transform.GetChildByName("GetExpAudioSource").GetComponent<AudioSource>();
		newbieGuide0AudioSource = transform.GetChildByName("NewbieGuide0AudioSource").GetComponent<AudioSource>();
		newbieGuide1AudioSource = transform.GetChildByName("NewbieGuide1AudioSource").GetComponent<AudioSource>();
		newbieGuide2AudioSource = transform.GetChildByName("NewbieGuide2AudioSource").GetComponent<AudioSource>();
		newbieGuide4AudioSource = transform.GetChildByName("NewbieGuide4AudioSource").GetComponent<AudioSource>();
		newbieGuide6AudioSource = transform.GetChildByName("NewbieGuide6AudioSource").GetComponent<AudioSource>();
		newbieGuide7AudioSource = transform.GetChildByName("NewbieGuide7AudioSource").GetComponent<AudioSource>();
	}

	/// <summary>
	/// 播放按钮点击的音效
	/// </summary>
	public void PlayButtonClickAudio() {
		if (!isSoundEffectOn)
			return;

		// Because isPlaying is checked, a rapid second click is dropped rather than restarting the
		// clip.
		if (!buttonClickAudioSource.isPlaying) {
			buttonClickAudioSource.Play();
		}
	}

	/// <summary>
	/// 播放每日任务语音结束后的音效
	/// </summary>
	public void PlayDailyTaskVoiceAudio() {
		if (!isSoundEffectOn)
			return;

		// Ends the lottery voice so the two voice clips do not overlap; PlayLotteryVoiceAudio does
		// the reverse.
		StopLotteryVoiceAudio();

		if (!dailyTaskVoiceAudioSource.isPlaying)
			dailyTaskVoiceAudioSource.Play();
	}

	/// <summary>
	/// Works regardless of isSoundEffectOn, so a voice started before the flag was cleared can
	/// still be stopped.
	/// </summary>
	public void StopDailyTaskVoiceAudio() {
		if (dailyTaskVoiceAudioSource.isPlaying)
			dailyTaskVoiceAudioSource.Stop();
	}

	/// <summary>
	/// 播放农场点击相关的音效
	/// </summary>
	public void PlayFarmLandClickAudio() {
		if (!isSoundEffectOn)
			return;

		if (!farmLandClickAudioSource.isPlaying)
			farmLandClickAudioSource.Play();
	}

	/// <summary>
	/// 播放收集植物相关的成功音效
	/// </summary>
	public void PlayGatherPlantSuccessAudio() {
		if (!isSoundEffectOn)
			return;

		if (!gatherPlantSuccessAudioSource.isPlaying)
			gatherPlantSuccessAudioSource.Play();
	}

	/// <summary>
	/// 播放欢乐快报悬浮按钮触发的音效
	/// </summary>
	public void PlayHappyTipAudio() {
		if (!isSoundEffectOn)
			return;

		if (!happyTipAudioSource.isPlaying)
			happyTipAudioSource.Play();
	}

	/// <summary>
	/// 播放抽奖的音乐
	/// </summary>
	public void PlayLotteryAudio() {
		if (!isSoundEffectOn)
			return;

		// Like every other Play method here, a call made while the music is already playing leaves
		// it running from where it is.
		if (!lotteryAudioSource.isPlaying)
			lotteryAudioSource.Play();
	}

	/// <summary>
	/// Needed to end the lottery music, since PlayLotteryAudio never stops it itself.
	/// </summary>
	public void StopLotteryAudio() {
		if (lotteryAudioSource.isPlaying)
			lotteryAudioSource.Stop();
	}

	/// <summary>
	/// 播放抽奖成功后的语音
	/// 每次播放前，关闭VipDailyTask的语音
	/// </summary>
	public void PlayLotteryVoiceAudio() {
		if (!isSoundEffectOn)
			return;

		// Ends the daily task voice before the lottery voice starts.
		StopDailyTaskVoiceAudio();

		if (!lotteryVoiceAudioSource.isPlaying)
			lotteryVoiceAudioSource.Play();
	}

	public void StopLotteryVoiceAudio() {
		if (lotteryVoiceAudioSource.isPlaying)
			lotteryVoiceAudioSource.Stop();
	}

	/// <summary>
	/// 播放打开Panel时的音效
	/// </summary>
	public void PlayOpenPanelAudio() {
		if (!isSoundEffectOn)
			return;

		if (!openPanelAudioSource.isPlaying)
			openPanelAudioSource.Play();
	}

	/// <summary>
	/// 播放打开Panel2时的音效
	/// 目前商城打开使用
	/// </summary>
	public void PlayOpenPanel2Audio() {
		if (!isSoundEffectOn)
			return;

		if (!openPanel2AudioSource.isPlaying)
			openPanel2AudioSource.Play();
	}

	/// <summary>
	/// 播放水晶音效
	/// </summary>
	public void PlayShuiJingAudio() {
		if (!isSoundEffectOn)
			return;

		if (!shuiJingAudioSource.isPlaying)
			shuiJingAudioSource.Play();
	}

	/// <summary>
	/// 播放得到红包时的音效
	/// </summary>
	public void PlayGetRedEnvelopeAudio() {
		if (!isSoundEffectOn)
			return;

		if (!getRedEnvelopeAudioSource.isPlaying)
			getRedEnvelopeAudioSource.Play();
	}

	/// <summary>
	/// 播放钻石音效
	/// </summary>
	public void PlayGetDiamondAudio() {
		if (!isSoundEffectOn)
			return;

		if (!getDiamondAudioSource.isPlaying)
			getDiamondAudioSource.Play();
	}

	/// <summary>
	/// 播放得到经验时的音效
	/// </summary>
	public void PlayGetExpAudio() {
		if (!isSoundEffectOn)
			return;

		if (!getExpAudioSource.isPlaying)
			getExpAudioSource.Play();
	}

	/// <summary>
	/// 播放播种后的音效
	/// </summary>
	public void PlayNewbieGuide0Audio() {
		if (!isSoundEffectOn)
			return;

		if (!newbieGuide0AudioSource.isPlaying)
			newbieGuide0AudioSource.Play();
	}

	/// <summary>
	/// Also called by PlayNewbieGuide1Audio when the next guide step begins.
	/// </summary>
	public void StopNewbieGuide0Audio() {
		if (newbieGuide0AudioSource.isPlaying)
			newbieGuide0AudioSource.Stop();
	}

	/// <summary>
	/// 播放请拿起锄头收取作物的音效
	/// </summary>
	public void PlayNewbieGuide1Audio() {
		if (!isSoundEffectOn)
			return;

		// Each guide step stops only the step directly before it. For example, calling
		// PlayNewbieGuide7Audio while guide 4 is still playing stops guide 6 but leaves guide 4
		// running.
		StopNewbieGuide0Audio();

		if (!newbieGuide1AudioSource.isPlaying)
			newbieGuide1AudioSource.Play();
	}

	public void StopNewbieGuide1Audio() {
		if (newbieGuide1AudioSource.isPlaying)
			newbieGuide1AudioSource.Stop();
	}

	/// <summary>
	/// 播放请点击种子袋的音效
	/// </summary>
	public void PlayNewbieGuide2Audio() {
		if (!isSoundEffectOn)
			return;

		// Ends step 1, the previous link in the guide chain.
		StopNewbieGuide1Audio();

		if (!newbieGuide2AudioSource.isPlaying)
			newbieGuide2AudioSource.Play();
	}

	public void StopNewbieGuide2Audio() {
		if (newbieGuide2AudioSource.isPlaying)
			newbieGuide2AudioSource.Stop();
	}

	/// <summary>
	/// 播放庄稼收取时的语音
	/// </summary>
	public void PlayNewbieGuide4Audio() {
		if (!isSoundEffectOn)
			return;

		// Ends step 2, since no step 3 source exists.
		StopNewbieGuide2Audio();

		if (!newbieGuide4AudioSource.isPlaying)
			newbieGuide4AudioSource.Play();
	}

	public void StopNewbieGuide4Audio() {
		if (newbieGuide4AudioSource.isPlaying)
			newbieGuide4AudioSource.Stop();
	}

	/// <summary>
	/// 播放请到仓库挑选种子准备播种的音效
	/// </summary>
	public void PlayNewbieGuide6Audio() {
		if (!isSoundEffectOn)
			return;

		// Ends step 4, since no step 5 source exists.
		StopNewbieGuide4Audio();

		if (!newbieGuide6AudioSource.isPlaying)
			newbieGuide6AudioSource.Play();
	}

	public void StopNewbieGuide6Audio() {
		if (newbieGuide6AudioSource.isPlaying)
			newbieGuide6AudioSource.Stop();
	}

	/// <summary>
	/// 播放请选择农场
	/// </summary>
	public void PlayNewbieGuide7Audio() {
		if (!isSoundEffectOn)
			return;

		// Ends step 6 before the last guide voice starts.
		StopNewbieGuide6Audio();

		if (!newbieGuide7AudioSource.isPlaying)
			newbieGuide7AudioSource.Play();
	}

	/// <summary>
	/// Step 7 is the last link, so no Play method stops it; only this method ends it early.
	/// </summary>
	public void StopNewbieGuide7Audio() {
		if (newbieGuide7AudioSource.isPlaying)
			newbieGuide7AudioSource.Stop();
	}
}
