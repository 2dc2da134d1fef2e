/*
 * Runs an online gift box with a countdown between daily claims. init reads the reward amounts and
 * the wait in minutes before each claim from gameCfg, takes the daily claim limit from the
 * create_init_prop_num entry "6", hides the box, and asks the server how many uses of prop 6
 * remain. The user_costPropInfo reply merges that count with the countdown saved in PlayerPrefs
 * under "onlineBoxInfo" and resets it on a new day. While claims remain, runTime counts down once
 * per second and saves the state. At zero, onBtn sends the claim; its reply sets the next wait and
 * then requests the profit-task reward, whose reply records the gold value and plays a rewarded
 * video.
 */
using CallbackSystem;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using QFramework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class onLineGift : MonoBehaviour, IMsgReceiver
{
    /// <summary>
    /// The daily claim limit, taken from entry "6" of create_init_prop_num.
    /// </summary>
    int maxTimes;
    int times;
    Dictionary<string, string> incomeList = new Dictionary<string, string>();
    /// <summary>
    /// Keyed by claim number ("1", "2", ...), each value in minutes; incomeList uses the same keys
    /// for reward amounts.
    /// </summary>
    Dictionary<string, string> timeList = new Dictionary<string, string>();   //领取倒计时
    /// <summary>
    /// Holds strings for "times" (claims left), "time" (seconds left on the countdown) and "date"
    /// (local yyyy-MM-dd).
    /// </summary>
    Dictionary<string, string> onLineInfo = new Dictionary<string, string>();   //保存到本地的信息
    bool clickBox;
    public Transform timeLbl;
    float gold;

    void Awake()
    {
        QMsgDispatcher.RegisterLogicMsg(this, QMsgType.user_costPropInfo, getOnLineInfo);
    }

    void Start()
    {
        init();
    }

    void init()
    {
        string incomeCfgStr = PlayerInfo.Instance.gameCfg["user_box_income"].ToString();
        incomeList = PlayerInfo.Instance.getCfgData(incomeCfgStr);

        string timeCfgStr = PlayerInfo.Instance.gameCfg["user_box_time"].ToString();
        timeList = PlayerInfo.Instance.getCfgData(timeCfgStr);

        string propNumCfgStr = PlayerInfo.Instance.gameCfg["create_init_prop_num"].ToString();
        Dictionary<string, string> numList = PlayerInfo.Instance.getCfgData(propNumCfgStr);
        maxTimes = int.Parse(numList["6"]);
        times = 0;


        HttpManager.Instance.RequestUserPropCostNum(6);

        clickBox = false;

        // Hidden until the server reply decides whether claims remain.
        this.gameObject.SetActive(false);
    }

    void getOnLineInfo(params object[] paramList)
    {
        times = int.Parse(((JsonData)paramList[0])["num"].ToString());
        string str = PlayerPrefs.GetString("onlineBoxInfo");
        // The wait before the first claim is converted to seconds; a configured 3 minutes gives
        // 180.
        var firstWait = int.Parse(timeList["1"]) * 60;
        onLineInfo.Add("times", times.ToString());
        onLineInfo.Add("time", firstWait.ToString());
        onLineInfo.Add("date", System.DateTime.Now.ToString("yyyy-MM-dd"));
        if (str == "")
        {
            string txt = JsonMapper.ToJson(onLineInfo);
            PlayerPrefs.SetString("onlineBoxInfo", txt);
        }
        else
        {
            // On the same day the saved state is resumed, so restarting the game does not restart
            // the countdown. The saved "times" is kept rather than the server's count.
            onLineInfo = JsonMapper.ToObject<Dictionary<string, string>>(str);
            if (onLineInfo["date"] != System.DateTime.Now.ToString("yyyy-MM-dd"))   //如果不是同一天
            {
                onLineInfo["times"] = times.ToString();
                onLineInfo["time"] = firstWait.ToString();
                onLineInfo["date"] = System.DateTime.Now.ToString("yyyy-MM-dd");
                string txt = JsonMapper.ToJson(onLineInfo);
                PlayerPrefs.SetString("onlineBoxInfo", txt);
            }
        }

        this.gameObject.SetActive(false);
        // With no claims left the box stays hidden, as after the last claim.
        if (int.Parse(onLineInfo["times"]) > 0)
        {
            this.gameObject.SetActive(true);
            Invoke("runTime", 1);
        }
        else
        {
            int _time = int.Parse(onLineInfo["time"]);
            if (_time <= 0)
            {
                timeLbl.GetComponent<TextMeshProUGUI>().text = "可领取";
                return;
            }
            timeLbl.GetComponent<TextMeshProUGUI>().text = getCountdownString(_time);
        }
    }

    void runTime()
    {
        // Subtracts one second before checking. Each call schedules the next one a second later,
        // until the countdown reaches zero; at zero it stops without rescheduling.
        int num = int.Parse(onLineInfo["time"]);
        onLineInfo["time"] = (num - 1).ToString();
        int _time = int.Parse(onLineInfo["time"]);
        if (_time <= 0)
        {
            timeLbl.GetComponent<TextMeshProUGUI>().text = "可领取";
            return;
        }
        timeLbl.GetComponent<TextMeshProUGUI>().text = getCountdownString(_time);

        Invoke("runTime", 1);

        string txt = JsonMapper.ToJson(onLineInfo);
        PlayerPrefs.SetString("onlineBoxInfo", txt);
    }

    string getCountdownString(int time)
    {
        // time / 60 is already integer division. For example, 125 gives "2分5秒可领取" and 45 gives
        // "45秒可领取".
        int minute = Mathf.FloorToInt(time / 60);
        string minuteStr = "";
        if (minute > 0)
        {
            minuteStr = minute.ToString() + "分";
        }
        else
        {
            minuteStr = "";
        }
        int sec = time % 60;
        var secondStr = sec.ToString() + "秒";
        return minuteStr + secondStr + "可领取";
    }

    public void onBtn()
    {
        // A claim already sent waits for its reply.
        if (clickBox)
        {
            return;
        }
        if (int.Parse(onLineInfo["time"]) <= 0)
        {
            getGift();
        }
        else
        {
            MainUIManager.Instance.ShowTips("未到领取时间！");
        }
    }

    void getGift()
    {
        // The number of the claim about to be made: with a limit of 5 and 5 claims left it is 1;
        // with 3 left it is 3.
        var num = maxTimes - int.Parse(onLineInfo["times"]) + 1;
        var giftCount = int.Parse(incomeList[num.ToString()]);
        // Set before the request, so further taps are ignored until gfitBack clears the flag.
        clickBox = true;
        HttpManager.Instance.RequestCostProp(6, 1, -1, -1, 0, gfitBack);
    }

    private void gfitBack(string jsonStr)
    {
        JsonData jsonData = JsonMapper.ToObject(jsonStr);
        JsonData data = jsonData["data"];//json解析
        // Read before "times" is updated, so this is the claim just made. The next wait uses the
        // following key, so after claim 1 the wait is timeList["2"] minutes.
        var giftNum = maxTimes - int.Parse(onLineInfo["times"]) + 1;
        times = int.Parse(data["num"].ToString());
        onLineInfo["times"] = times.ToString();
        onLineInfo["time"] = (int.Parse(timeList[(giftNum + 1).ToString()]) * 60).ToString();
        string txt = JsonMapper.ToJson(onLineInfo);
        PlayerPrefs.SetString("onlineBoxInfo", txt);
        if (times > 0)
        {
            // Restarts the countdown at once, so the first second is taken off immediately.
            runTime();
        }
        else
        {
            this.gameObject.SetActive(false);
        }
        // Cleared only after the new countdown has been saved.
        clickBox = false;

        var dict = new Dictionary<string, object>()
        {
            {
                "online_reward_ad",1
            },
        };

        BIManager.Instance.Track(BIEventName.online_reward_ad.ToString(), dict);

        HttpManager.Instance.RequestProfitTaskGain(PlayerInfo.Instance.profitTaskID, -1, profitTaskGain);
    }

    //红包任务领取结果
    private void profitTaskGain(string jsonStr)
    {
        JsonData allData = JsonMapper.ToObject(jsonStr);
        // A reply without "data" shows a failure tip, and no video is played.
        if (!((IDictionary)allData).Contains("data"))
        {
            MainUIManager.Instance.ShowTips("红包领取失败！");
            return;
        }
        JsonData data = allData["data"];
        JsonData rewards = data["rewards"];//奖励列表
        string rewardsListStr = rewards.ToString();
        // The reward list is turned back into text and parsed again as a list.
        JsonData rewardsList = JsonMapper.ToObject(rewardsListStr);
        // Only the first reward's value is kept.
        JsonData item = rewardsList[0];
        gold = float.Parse(item["value"].ToString());
        QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.MainPanel_UpdateGold);

        // The award panel is shown by RequestProfitTaskGain's reply.
        AnyThinkManager.Instance.ShowRewardedVideo(ShowRewardedVideoType.None.ToString());
    }

    void Update()
    {

    }


    private void OnDestroy()
    {
        QMsgDispatcher.UnRegisterLogicMsg(this, QMsgType.user_costPropInfo, getOnLineInfo);
    }
}
