/*
 * Covers the two lottery front ends: the prize wheel UIPrize opened from the middle button, and
 * the lottery popup on the farm HUD. The server draws each prize and records it in user.prizes.
 * Won maps a record back to the client's prize table, so tests can check credited income, shown
 * text and the wheel's final angle. The wheel keeps its spin count and day in the PlayerPrefs keys
 * prizeNum and prizeTime.
 */
using System.Collections.Generic;
using System.Linq;
using ThinkingAnalytics;
using UnityEngine;
using Xunit;

public class LotteryTests
{
    static string Text(string path)
    {
        return Engine.Find(path).GetComponent<TMPro.TMP_Text>().text;
    }

    static void OpenWheel()
    {
        Engine.Click("Middle/ButtonPrize");
        Engine.Settle();
    }

    /// <summary>
    /// Clicks a wheel button, waits for the draw reply, lets 2.5 s of spin run, then settles again
    /// so the credit has arrived.
    /// </summary>
    static void Spin(string button)
    {
        Engine.Click("UIPrize/" + button);
        Engine.Settle();
        Engine.Advance(2.5f);
        Engine.Settle();
    }

    static LotteryRewardInfo Won(GameServer.Record record)
    {
        return DataManager.Instance.lotteryRewardInfoDic[record.prizeId];
    }

    [Fact]
    public void WheelListsTheServersPrizesAndAFreeSpinIsDrawnTurnedCreditedAndCounted()
    {
        GameRun.Start();
        OpenWheel();
        // The prizes in rewardID order must match item1 onward around the wheel; a fresh start
        // shows three free spins.
        List<LotteryRewardInfo> prizes = DataManager.Instance.lotteryRewardInfoDic.Values.OrderBy(p => p.rewardID).ToList();
        for (int i = 0; i < prizes.Count; i++)
            Assert.Equal(prizes[i].rewardName, Text("PrizeAngle/item" + (i + 1) + "/name"));
        Assert.NotNull(Engine.Find("UIPrize/btn0"));
        Assert.Equal("3", Text("UIPrize/tishi/num"));

        GameServer.User user = GameRun.User;
        double income = user.income;
        Engine.Click("UIPrize/btn0");
        Spin("btn0");

        // The extra click on btn0 before Spin still leaves exactly one prize record.
        GameServer.Record record = Assert.Single(user.prizes);
        LotteryRewardInfo won = Won(record);
        float angle = Engine.Find("UIPrize/Wheel/PrizeAngle").transform.localEulerAngles.z;
        // Items sit 45 degrees apart, so the final angle must equal 45 times the prize's index
        // modulo 360. The expression folds the difference into the range -180 to 180 and allows
        // 0.1 degree: index 3 at 135.05 gives 0.05.
        Assert.InRange(((angle - 45 * prizes.IndexOf(won)) % 360 + 540) % 360 - 180, -0.1, 0.1);
        Assert.Equal(income + won.rewardItemCount, user.income);
        Assert.Equal((float)user.income, PlayerInfo.Instance.gold);
        // Only prizes with a positive count are marked gained and show the success panel; the
        // others show their name in a tip.
        Assert.Equal(won.rewardItemCount > 0, record.gain);
        if (won.rewardItemCount > 0)
            Assert.Equal("x" + won.rewardItemCount, Text("GatherCropsSuccessPanel/Content/TextRedEnvelopeCount"));
        else
            Assert.Equal(won.rewardName, Text("TipsPanel/Content/TextTips"));
        Assert.Equal("2", Text("UIPrize/tishi/num"));
        Assert.Equal(1, PlayerPrefs.GetInt("prizeNum"));
        Assert.Equal(1, user.tasks[12030].finishNum);
    }

    [Fact]
    public void SpinsPastTheFreeOnesGoThroughAVideoAndARefusedSpinLeavesTheWheelClosable()
    {
        GameRun.Start();
        Engine.Click("FarmHud/ButtonLottery");
        Engine.Settle();
        // Two popup draws come first and count toward the same daily total as the wheel.
        for (int i = 0; i < 2; i++)
        {
            Engine.Click("LotteryPanel/Content/ButtonDraw");
            Engine.Settle();
        }
        Engine.Click("LotteryPanel/Content/ButtonClose");
        OpenWheel();
        for (int i = 0; i < 3; i++)
            Spin("btn0");
        Assert.Null(Engine.Find("UIPrize/btn0"));
        Assert.Equal("7", Text("UIPrize/tishi1/num"));

        for (int i = 0; i < 5; i++)
            Spin("btn1");
        Engine.Click("UIPrize/btn1");
        Engine.Settle();
        GameServer.User user = GameRun.User;
        // Ten prizes are two popup draws, three free spins and five video spins. The sixth video
        // click is refused yet still tracked, giving six lottery_ad events, while prizeNum counts
        // only the eight wheel spins.
        Assert.Equal(6, ThinkingAnalyticsAPI.TrackedEvents.Count(e => e.eventName == BIEventName.lottery_ad.ToString()));
        Assert.Equal(10, user.prizes.Count);
        Assert.Equal("2", Text("UIPrize/tishi1/num"));
        Assert.Equal("抽奖失败，今日抽奖次数已用完!", Text("TipsPanel/Content/TextTips"));
        Assert.Equal(8, PlayerPrefs.GetInt("prizeNum"));

        Engine.Click("UIPrize/ButtonClose");
        Engine.Step();
        Assert.Null(Engine.Find("UIPrize"));
    }

    [Fact]
    public void LogShowsItsTipWhenEmptyAndThenListsTheRecords()
    {
        GameRun.Start();
        OpenWheel();
        Engine.Click("UIPrize/ButtonLog");
        Engine.Settle();
        // With no records the log button shows a tip and opens no panel.
        Assert.Equal("暂无抽奖记录", Text("TipsPanel/Content/TextTips"));
        Assert.Null(Engine.Find("UIPrize/logPanel"));

        Spin("btn0");
        Spin("btn0");
        Engine.Click("UIPrize/ButtonLog");
        Engine.Settle();
        // The log lists records newest first by id, each line being the record's date joined to
        // the won prize's name.
        List<GameServer.Record> records = GameRun.User.prizes.OrderByDescending(p => p.id).ToList();
        Transform content = Engine.Find("logPanel/Scroll/logContent").transform;
        Assert.Equal(records.Count, content.childCount);
        for (int i = 0; i < records.Count; i++)
            Assert.Equal(records[i].time.ToString("yyyy-MM-dd") + "抽中" + Won(records[i]).rewardName, content.GetChild(i).GetComponent<TMPro.TMP_Text>().text);

        Engine.Click("logPanel/ButtonCloseLog");
        Assert.Null(Engine.Find("UIPrize/logPanel"));
    }

    [Fact]
    public void LotteryPopupDrawsShowsAndCreditsTheServersPrize()
    {
        GameRun.Start();
        Engine.Click("FarmHud/ButtonLottery");
        Engine.Settle();
        Assert.True(UIDataManager.Instance.isLotteryPanelOpen);
        // The ten reward slots mirror lotteryRewardList in order.
        for (int i = 0; i < 10; i++)
            Assert.Equal(UIDataManager.Instance.lotteryRewardList[i].ToString(), Text("LotteryPanel/Content/Rewards/Reward" + i + "/TextRewardCount"));

        GameServer.User user = GameRun.User;
        double income = user.income;
        Engine.Click("LotteryPanel/Content/ButtonDraw");
        Engine.Settle();

        LotteryRewardInfo won = Won(Assert.Single(user.prizes));
        Assert.Contains(ThinkingAnalyticsAPI.TrackedEvents, e => e.eventName == BIEventName.farm_lottery.ToString());
        Assert.Equal(won.rewardName, Text("LotteryPanel/Content/TextResult"));
        Assert.Equal(income + won.rewardItemCount, user.income);
        Assert.Equal((float)user.income, PlayerInfo.Instance.gold);
        Assert.True(user.tasks[12030].finish);
        if (won.rewardItemCount > 0)
            Assert.Equal("x" + won.rewardItemCount, Text("GatherCropsSuccessPanel/Content/TextRedEnvelopeCount"));

        Engine.Click("LotteryPanel/Content/ButtonClose");
        Assert.Null(Engine.Find("LotteryPanel"));
        Assert.False(UIDataManager.Instance.isLotteryPanelOpen);
    }

    [Fact]
    public void PrizeItemsSortAscendingById()
    {
        // Order follows the first constructor argument: the pair below differs in every other
        // non-empty argument yet compares as 0.
        List<PrizeItem> items = new List<PrizeItem> { new PrizeItem(3, "c", "", "c"), new PrizeItem(1, "a", "", "a"), new PrizeItem(2, "b", "", "b") };
        items.Sort();
        Assert.Equal(new[] { "a", "b", "c" }, items.Select(p => p.prizeId));
        Assert.Equal(0, new PrizeItem(1, "x", "", "x").CompareTo(new PrizeItem(1, "y", "", "y")));
    }

    [Fact]
    public void SpinCountStartsAgainOnANewDayOnly()
    {
        GameRun.Start();
        // Ten spins already used today make a spin draw nothing.
        PlayerPrefs.SetInt("prizeNum", 10);
        PlayerPrefs.SetString("prizeTime", System.DateTime.Now.ToString("yyyy-MM-dd"));
        OpenWheel();
        Spin("btn2");
        Assert.Empty(GameRun.User.prizes);
        Engine.Click("UIPrize/ButtonClose");
        Engine.Step();

        // Dating the stored day yesterday makes the next open reset prizeNum to 0 and restore the
        // three free spins.
        PlayerPrefs.SetString("prizeTime", System.DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        OpenWheel();
        Assert.NotNull(Engine.Find("UIPrize/btn0"));
        Assert.Equal("3", Text("UIPrize/tishi/num"));
        Assert.Equal(0, PlayerPrefs.GetInt("prizeNum"));
    }
}
