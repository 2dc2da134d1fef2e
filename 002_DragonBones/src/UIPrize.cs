/*
 * Runs a prize wheel with eight slots. On Start it asks the server for the prize table. The
 * prizeInfo reply fills and sorts prizeList, labels the slots, and restores today's draw count
 * from PlayerPrefs. A draw is free while prizeNum is below freeNum; after that, until maxPrizeNum,
 * the player must watch a rewarded video, and its close message starts the draw. The server's
 * prizewinning reply picks the slot and spins the wheel with DOTween. onComplete then counts the
 * draw, saves it with today's date, and grants gold or shows the prize title. The isPlaying flag
 * blocks new draws and closing the panel while a request or a spin is under way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using QFramework;
using TMPro;
using UnityEngine.Events;

/// <summary>
/// Sorting with CompareTo puts prizes in ascending id order; index is only set when a prize is
/// drawn.
/// </summary>
public class PrizeItem : System.IComparable<PrizeItem>
{
    public int id { get; set; }
    public int index { get; set; }
    public string prizeId { get; set; }
    public string rewards { get; set; }
    public string title { get; set; }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="Id">中奖配置id</param>
    /// <param name="PrizeId">奖品id</param>
    /// <param name="reward">中奖金额</param>
    /// <param name="txt">奖品标题</param>
    public PrizeItem(int Id, string PrizeId, string reward,string txt)
    {
        this.id = Id;
        this.prizeId = PrizeId;
        this.rewards = reward;
        this.title = txt;
    }

    public int CompareTo(PrizeItem other)
    {
        if (this.id < other.id)
            return -1;
        if (this.id == other.id)
            return 0;
        else
            return 1;
    }
}

public class UIPrize : MonoBehaviour,IMsgReceiver
{
    /// <summary>
    /// After sorting, prize i sits in slot item(i+1) at slotAngles[i]; the slots are 45° apart.
    /// </summary>
    int[] slotAngles = new int[] { 0, 45, 90, 135, 180, 225, 270, 315 };     //配置齿轮面上的8个角度
    /// <summary>
    /// Maps prizeId to title, filled with the prize table and read when building the log list.
    /// </summary>
    private Dictionary<string, string> itemTitle = new Dictionary<string, string>();
    List<PrizeItem> prizeList = new List<PrizeItem>();

    public Transform prizeAngle;         //齿轮
    float angleNum;             //每个齿轮角度
    PrizeItem awardInfo;
    int prizeNum;               //已领取多少次
    int maxPrizeNum;            //最多可领取多少次
    int freeNum;                //免费多少次

    /// <summary>
    /// The record id from the draw reply, sent back with RequestLotteryGain once the spin ends.
    /// </summary>
    int prize_id;               //领取奖品时使用

    public Transform logItem;   //记录item
    public Transform logContent;     //记录content

    bool isPlaying;             //是否正在抽奖
    bool isWaitingVideo;        //是否在等本面板的视频

    Sequence sequence;

    void Awake()
    {
        //协议接口
        QMsgDispatcher.RegisterLogicMsg(this, QMsgType.prizeInfo, getPrizeInfo);
        QMsgDispatcher.RegisterLogicMsg(this, QMsgType.prizewinning, startDraw);
        QMsgDispatcher.RegisterLogicMsg(this, QMsgType.prizeInfo_gain, prizeInfo_gain);
        QMsgDispatcher.RegisterLogicMsg(this, QMsgType.prizeInfo_list, prizeInfo_list);
        // Only the video this panel asked for triggers a draw.
        QMsgDispatcher.RegisterLogicMsg(this, QMsgType.RewardedVideoClosed, videoOver);
    }

    void Start()
    {
        HttpManager.Instance.RequestLotteryRewardInfo();
    }

    void Update()
    {

    }

    /// <summary>
    /// 从服务器获取奖品种类
    /// </summary>
    /// <param name="paramList"></param>
    void getPrizeInfo(params object[] paramList)
    {
        // The limits come from gameCfg's "prize_num" JSON string. With "max" 5 and "free" 1, for
        // example, the first draw of the day is free and the next four each need a video.
        JsonData numJsonData = JsonMapper.ToObject(PlayerInfo.Instance.gameCfg["prize_num"].ToString());
        maxPrizeNum = int.Parse(numJsonData["max"].ToString());
        freeNum = int.Parse(numJsonData["free"].ToString());

        JsonData data = (JsonData)paramList[0];      //获取的奖品信息
        int nLen = data["data"].Count;
        for (int i = 0; i < nLen; i++)
        {
            // A prize without "rewards" gets an empty string, and onComplete then shows only its
            // title instead of granting gold.
            if (((IDictionary)data["data"][i]).Contains("rewards"))
            {
                prizeList.Add(new PrizeItem(int.Parse(data["data"][i]["id"].ToString()), (string)data["data"][i]["prizeId"], (string)data["data"][i]["rewards"], (string)data["data"][i]["title"]));
            }
            else
            {
                prizeList.Add(new PrizeItem(int.Parse(data["data"][i]["id"].ToString()), (string)data["data"][i]["prizeId"], "", (string)data["data"][i]["title"]));
            }
        }
        //配置齿轮齿

        prizeList.Sort();
        // Runs after Sort, so the slots follow id order. Each icon is loaded by slot number, not
        // by prize. Every prizeId must be unique, because Dictionary.Add throws on a repeated key.
        for (int i = 0; i < nLen; i++)
        {
            Transform thisItem = prizeAngle.GetChildByName("item" + (i + 1));
            Transform icon = thisItem.GetChildByName("icon");
            Transform txt = thisItem.GetChildByName("name");
            Sprite spr = Resources.Load("Texture/prize_item/" + (i + 1), typeof(Sprite)) as Sprite;
            icon.GetComponent<Image>().sprite = spr;
            txt.GetComponent<TextMeshProUGUI>().text= prizeList[i].title;

            itemTitle.Add(prizeList[i].prizeId, prizeList[i].title);
        }
        // Must run before the count is read: on a new day it zeroes the stored prizeNum, so the
        // player starts again from zero.
        updataPrize();
        prizeNum = PlayerPrefs.GetInt("prizeNum");
        prizeState();
    }

    //修改抽奖信息
    private void updataPrize()
    {
        // An empty string means no draw has been saved yet, so there is nothing to reset.
        string day = PlayerPrefs.GetString("prizeTime");
        if (day == "")
        {
            return;
        }
        string date = System.DateTime.Now.ToString("yyyy-MM-dd");
        if (day != date)
        {
            PlayerPrefs.SetInt("prizeNum", 0);
        }
    }

    /// <summary>
    /// Exactly one of btn0 (free), btn1 (video) or btn2 (limit reached) is shown. With free 1 and
    /// max 5: prizeNum 0 shows btn0 with "1"; prizeNum 2 shows btn1 with "3"; prizeNum 5 shows btn2
    /// with "0".
    /// </summary>
    private void prizeState()
    {
        //显示按钮的状态
        for (int i = 0; i < 3; i++)
        {
            transform.GetChildByName("btn" + i).gameObject.SetActive(false);
        }
        Transform tishi = transform.GetChildByName("tishi");
        Transform tishi1 = transform.GetChildByName("tishi1");
        Transform tishi_num = tishi.GetChildByName("num");
        Transform tishi1_num = tishi1.GetChildByName("num");
        // The free branch is checked first, so it wins even if freeNum is not below maxPrizeNum.
        if (prizeNum < freeNum)       //免费次数
        {
            transform.GetChildByName("btn0").gameObject.SetActive(true);
            tishi.gameObject.SetActive(true);
            tishi1.gameObject.SetActive(false);
            tishi_num.GetComponent<TextMeshProUGUI>().text = (freeNum - prizeNum).ToString();
        }
        else if (prizeNum >= maxPrizeNum)  //抽奖次数达到上限
        {
            transform.GetChildByName("btn2").gameObject.SetActive(true);
            tishi1_num.GetComponent<TextMeshProUGUI>().text = "0";
            tishi1.gameObject.SetActive(true);
            tishi.gameObject.SetActive(false);
        }
        else
        {
            transform.GetChildByName("btn1").gameObject.SetActive(true);
            tishi1_num.GetComponent<TextMeshProUGUI>().text = (maxPrizeNum - prizeNum).ToString();
            tishi1.gameObject.SetActive(true);
            tishi.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 请求抽奖
    /// </summary>
    public void onDrawBtn()
    {
        if (isPlaying)
        {
            MainUIManager.Instance.ShowTips("正在抽奖！");
            return;
        }
        if (prizeNum < freeNum)
        {
            onDraw();
        }
        else if (prizeNum < maxPrizeNum)
        {
            var dict = new Dictionary<string, object>()
        {
            {
                "lottery_ad",1
            },
        };

            // The ad-draw event is tracked before the video is requested, so it counts requests
            // rather than finished videos.
            BIManager.Instance.Track(BIEventName.lottery_ad.ToString(), dict);
            // Set just before the video, so videoOver reacts only to a close that this panel asked
            // for.
            isWaitingVideo = true;
            AnyThinkManager.Instance.ShowRewardedVideo("None");
        }
        else
        {
            // At the limit the button does nothing; prizeState is already showing btn2.
            return;
        }
    }

    private void videoOver(params object[] paramList)
    {  
        if (!isWaitingVideo)
        {
            return;
        }
        // Cleared before drawing, so a second close message cannot start another draw.
        isWaitingVideo = false;
        onDraw();
    }

    private void onDraw()
    {
        // Locked until the server's reply, so a second tap sends no second draw.
        isPlaying = true;
        HttpManager.Instance.RequestLotteryResult();
    }

    private void startDraw(params object[] paramList)
    {
        JsonData jsonData = (JsonData)paramList[0];
        // A refused or unknown draw leaves the wheel usable; a matched prize locks it while it spins.
        isPlaying = false;
        if (int.Parse(jsonData["code"].ToString()) == 200)
        {
            for (int i = 0; i < prizeList.Count; i++)
            {
                PrizeItem item = prizeList[i];
                if (item.prizeId == jsonData["data"]["prizeId"].ToString())
                {
                    isPlaying = true;
                    this.prize_id = int.Parse(jsonData["data"]["id"].ToString());
                    this.awardInfo = item;
                    this.awardInfo.index = i;
                    // The wheel first snaps to the slot angle, then turns to angle - 1080 over two
                    // seconds. FastBeyond360 makes it spin three full turns backward and stop at
                    // the same slot; for index 2 it goes from 90 to -990.
                    float angle = slotAngles[this.awardInfo.index];
                    prizeAngle.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));

                    sequence = DOTween.Sequence();

                    sequence.Append(prizeAngle.DORotate(new Vector3(0f, 0f, angle - 1080), 2, RotateMode.FastBeyond360));
                    // Runs once the rotation tween has finished.
                    sequence.AppendCallback(onComplete);
                }
            }
        }
    }

    /// <summary>
    /// The draw is counted only after the spin ends. Saving the date with the count is what lets
    /// updataPrize reset it on a new day.
    /// </summary>
    public void onComplete()
    {
        isPlaying = false;
        string reward = awardInfo.rewards;
        prizeNum++;
        PlayerPrefs.SetInt("prizeNum", prizeNum);
        string date = System.DateTime.Now.ToString("yyyy-MM-dd");
        PlayerPrefs.SetString("prizeTime", date);
        prizeState();
        if (reward != "")
        {
            // The rewards string is itself JSON; its "value" is parsed as a float for both setGold
            // and the award panel.
            JsonData thisReward = JsonMapper.ToObject(reward);
            PlayerInfo.Instance.setGold(float.Parse(thisReward["value"].ToString()));
            // Gold is set first and the main panel is told to refresh it. Then the server is told
            // the prize was gained, and the award popup is shown last.
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.MainPanel_UpdateGold);
            HttpManager.Instance.RequestLotteryGain(this.prize_id);

            //奖品展示
            MainUIManager.Instance.ShowAwardPanel(float.Parse(thisReward["value"].ToString()));
        }
        else
        {
            MainUIManager.Instance.ShowTips(awardInfo.title);
        }
    }

    private void prizeInfo_gain(params object[] paramList)
    {
        JsonData jsonData = (JsonData)paramList[0];
    }

    public void onClose()
    {
        if (isPlaying)
        {
            MainUIManager.Instance.ShowTips("正在抽奖！");
            return;
        }

        // Destroying the panel triggers OnDestroy, which removes every message handler.
        Object.Destroy(this.gameObject);
    }

    public void onOpenLog()
    {
        HttpManager.Instance.RequestLotteryRecord();
    }

    void prizeInfo_list(params object[] paramList)
    {
        JsonData jsonData = (JsonData)paramList[0];
        // With no records a tip is shown and the log panel stays closed.
        if (jsonData["data"].Count <= 0)
        {
            MainUIManager.Instance.ShowTips("暂无抽奖记录");
            return;
        }
        transform.GetChildByName("logPanel").gameObject.SetActive(true);
        // Destroy only takes effect at the end of the frame, so childCount stays fixed during the
        // loop. DetachChildren then removes the old items at once, so the new rows are not mixed
        // with ones waiting to be destroyed.
        for (int i = 0; i < logContent.childCount; i++)
        {
            Destroy(logContent.GetChild(i).gameObject);
        }
        logContent.DetachChildren();

        int nLen = jsonData["data"].Count;
        for (int i = 0; i < nLen; i++)
        {
            Transform item = Instantiate(logItem);
            item.SetParent(logContent);
            item.localPosition = new Vector3(0, 0, 0);
            item.localScale = new Vector3(1, 1, 1);
            // Each clone is activated, so rows show even if the logItem template itself is hidden.
            item.gameObject.SetActive(true);

            // Only the text before the first space of createTime is shown.
            string[] time = (jsonData["data"][i]["createTime"].ToString()).Split(' ');
            // Needs the prize table from getPrizeInfo; a prizeId missing from itemTitle makes the
            // indexer throw.
            string title = itemTitle[jsonData["data"][i]["prizeId"].ToString()];
            item.GetComponent<TextMeshProUGUI>().text = time[0] + "抽中" + title;
        }

    }
    public void onCloseLog()
    {
        transform.GetChildByName("logPanel").gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        //remove协议接口
        QMsgDispatcher.UnRegisterLogicMsg(this, QMsgType.prizeInfo, getPrizeInfo);
        QMsgDispatcher.UnRegisterLogicMsg(this, QMsgType.prizewinning, startDraw);
        QMsgDispatcher.UnRegisterLogicMsg(this, QMsgType.prizeInfo_gain, prizeInfo_gain);
        QMsgDispatcher.UnRegisterLogicMsg(this, QMsgType.prizeInfo_list, prizeInfo_list);
        QMsgDispatcher.UnRegisterLogicMsg(this, QMsgType.RewardedVideoClosed, videoOver);
    }
}
