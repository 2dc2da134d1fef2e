/*
 * Drives the main panel through a simulated game run and checks what it shows against the in-test
 * server user and the saved PlayerPrefs. Most tests call GameRun.Start(), change GameRun.User or
 * PlayerPrefs, then call GameRun.Start(keepDevice: true) so the panel is rebuilt from the changed
 * state. Engine.Step, Settle and Advance move frames and time forward before the tests read UI
 * paths through Engine.Find. To check server traffic, a test points GameRun.Server.Log at a
 * StringWriter and searches the captured text for request paths. The last test calls the two
 * private countdown formatters through reflection, on components added to an inactive object.
 */
using System;
using System.Reflection;
using UnityEngine;
using ThinkingAnalytics;
using UnityEngine.SceneManagement;
using Xunit;

public class MainPanelTests
{
    /// <summary>
    /// Reads the TMP text at a hierarchy path. If Engine.Find returns null this throws, so the
    /// tests use it only for elements they expect to exist.
    /// </summary>
    static string Text(string path)
    {
        return Engine.Find(path).GetComponent<TMPro.TMP_Text>().text;
    }

    /// <summary>
    /// True when Engine.Find resolves the path. Every "not shown" assertion depends on Find
    /// returning null for that element.
    /// </summary>
    static bool Shown(string path)
    {
        return Engine.Find(path) != null;
    }

    /// <summary>
    /// Checks the state after a stage start. LoadingScene is active with FightScene queued, the
    /// main panel is gone, the alert manager survives, and the pool has no children, so nothing
    /// pooled leaked across the load.
    /// </summary>
    static void AssertFightSceneLoaded()
    {
        Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
        Assert.Equal("FightScene", SceneLoadManager.Instance.loadSceneName);
        Assert.Null(Engine.Find("MainPanel"));
        Assert.NotNull(Engine.Find("Managers/AlertManager"));
        Assert.Equal(0, PoolManager.Instance.transform.childCount);
    }

    [Fact]
    public void StartSpendsOneVitalityAndLoadsTheFightScene()
    {
        GameRun.Start();
        Engine.Step();
        Assert.Equal("30/30", Text("MainPanel/Top/Vitality/TextVitality"));
        // At full vitality (30/30) the refill countdown text is not present.
        Assert.False(Shown("MainPanel/Top/Vitality/TextVitalityTime"));

        Engine.Click("MainPanel/Middle/ButtonStart");
        Engine.Settle();
        // One start click spends exactly one vitality, so 30 becomes 29.
        Assert.Equal(29, GameRun.User.vitality);
        AssertFightSceneLoaded();

        // Captures server requests for 25 seconds after the load; the log must not contain any
        // task/detail request.
        System.IO.StringWriter log = new System.IO.StringWriter();
        GameRun.Server.Log = log;
        Engine.Advance(25);
        Engine.Settle();
        GameRun.Server.Log = null;
        Assert.DoesNotContain("task/detail", log.ToString());
    }

    [Fact]
    public void StartWithNoVitalityOffersTheVideoWhoseCloseStartsTheStage()
    {
        GameRun.Start();
        GameRun.User.vitality = 0;
        // Vitality is zeroed on the server user before the restart, so the panel reads 0/30 and
        // runs its refill countdown.
        GameRun.Start(keepDevice: true);
        Engine.Step();
        Assert.Equal("0/30", Text("MainPanel/Top/Vitality/TextVitality"));
        // Expected seconds to the next refill: the interval in minutes times 60, minus the seconds
        // since the last refill. For example, an interval of 5 with 100 seconds elapsed gives 300
        // - 100 = 200.
        int left = PlayerInfo.Instance.addVitalityInterval * 60 - (StaticFunction.Instance.ConvertDateTimeToInt(DateTime.Now) - PlayerInfo.Instance.lastAddVitlityTime);
        // Either left or left + 1 is accepted because the panel computed its text slightly before
        // this line, so it may be one second higher.
        Assert.Contains(Text("MainPanel/Top/Vitality/TextVitalityTime"), new[] { StaticFunction.Instance.GetRemainTimeString(left), StaticFunction.Instance.GetRemainTimeString(left + 1) });

        Engine.Click("MainPanel/Middle/ButtonStart");
        Engine.Step();
        // With zero vitality the start button opens an alert instead of loading.
        Assert.Contains("所需体力不足", Engine.Tree("AlertPanel"));
        GameObject alert = Engine.Find("AlertPanel");
        Engine.Click("AlertPanel/Content/ButtonOK2");
        Engine.Settle();
        // The comparison uses Unity's overloaded equality, which reads a destroyed object as null,
        // so this asserts that the alert was destroyed rather than just hidden.
        Assert.True(alert == null);
        AssertFightSceneLoaded();
    }

    [Fact]
    public void StartResetsUnlockedStagesOnlyOnANewDay()
    {
        GameRun.Start();
        // Seeds one battle record. A same-day start keeps it (Single); a start on a new day clears
        // it (Empty).
        GameRun.User.battles[1] = new GameServer.Record { id = 1, choose = 1 };
        // Stamps the last fight as now, which selects the same-day branch.
        PlayerPrefs.SetInt("lastFightTime", StaticFunction.Instance.ConvertDateTimeToInt(DateTime.Now));
        GameRun.Start(keepDevice: true);
        Engine.Click("MainPanel/Middle/ButtonStart");
        Engine.Settle();
        Assert.Single(GameRun.User.battles);
        AssertFightSceneLoaded();

        // One second before today's midnight falls on the previous day, which selects the reset
        // branch.
        PlayerPrefs.SetInt("lastFightTime", StaticFunction.Instance.ConvertDateTimeToInt(DateTime.Today.AddSeconds(-1)));
        GameRun.Start(keepDevice: true);
        Engine.Click("MainPanel/Middle/ButtonStart");
        Engine.Step();
        // This start raises an alert, and its OK2 button must be pressed before the load goes on.
        Engine.Click("AlertPanel/Content/ButtonOK2");
        Engine.Settle();
        Assert.Empty(GameRun.User.battles);
        // Two starts have each spent one vitality: 30 → 29 → 28.
        Assert.Equal(28, GameRun.User.vitality);
        AssertFightSceneLoaded();
    }

    [Fact]
    public void SignInClaimsOnceADay()
    {
        GameRun.Start();
        // The first launch claims one sign within two seconds.
        Engine.Advance(2);
        Engine.Settle();
        Assert.Single(GameRun.User.signs);

        var log = new System.IO.StringWriter();
        GameRun.Server.Log = log;
        // The finally block detaches the log even if the restart throws, so later tests do not
        // keep writing into this writer.
        try
        {
            GameRun.Start(keepDevice: true);
            Engine.Advance(2);
            Engine.Settle();
        }
        finally
        {
            GameRun.Server.Log = null;
        }
        // The second launch on the same device asks for the sign list but never sends a gain
        // request, so the count stays at one.
        Assert.Contains("/sign/list/", log.ToString());
        Assert.DoesNotContain("/sign/gain/", log.ToString());
        Assert.Single(GameRun.User.signs);
    }

    [Fact]
    public void BadgesFollowTheServersUnclaimedCounts()
    {
        GameRun.Start();
        Engine.Advance(3);
        Engine.Settle();
        // The second launch on the same device shows the starting badge state that the later
        // restart is compared with.
        GameRun.Start(keepDevice: true);
        Engine.Advance(3);
        Engine.Settle();
        Assert.True(Shown("MainPanel/Middle/ButtonNewbieGift/red"));
        Assert.False(Shown("MainPanel/Top/TopMiddle/ButtonRankUpGrade/red"));
        Assert.False(Shown("MainPanel/Middle/ButtonDaily/red"));

        GameServer.User user = GameRun.User;
        // Marks 12001 as claimed, and 12011 and 12015 as finished but unclaimed. After the restart
        // the newbie gift badge clears while the rank and daily badges appear.
        user.tasks[12001].gain = true;
        user.tasks[12011].finish = true;
        user.tasks[12015].finish = true;
        GameRun.Start(keepDevice: true);
        Engine.Advance(3);
        Engine.Settle();
        Assert.False(Shown("MainPanel/Middle/ButtonNewbieGift/red"));
        Assert.True(Shown("MainPanel/Top/TopMiddle/ButtonRankUpGrade/red"));
        Assert.True(Shown("MainPanel/Middle/ButtonDaily/red"));
    }

    [Fact]
    public void RedPacketCountsDownToTheEndOfTheBookingDayAndHidesWhenAllIsClaimed()
    {
        GameRun.Start();
        // Stores the booking time as today at midnight, in the yyyy-MM-dd HH:mm:ss form the panel
        // parses.
        PlayerPrefs.SetString("appointTime", DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss"));
        GameRun.Start(keepDevice: true);
        // The deadline is 23:59 on the booking day. At 10:00, for example, this gives 13h59m =
        // 50340 seconds.
        double left = (DateTime.Today.AddHours(23).AddMinutes(59) - DateTime.Now).TotalSeconds;
        // Strips the text suffix so that TimeSpan.Parse can read the h:mm:ss part.
        TimeSpan first = TimeSpan.Parse(Text("MainPanel/Middle/ButtonRedPacket/txt").Replace("后提现", ""));
        // Accepts a panel value up to three seconds below the test's own figure.
        Assert.InRange(first.TotalSeconds, left - 3, left);
        Engine.Advance(1);
        // One advanced second lowers the shown countdown by exactly one second, rendered by
        // TimeSpan.ToString with the suffix added back.
        Assert.Equal((first - TimeSpan.FromSeconds(1)).ToString() + "后提现", Text("MainPanel/Middle/ButtonRedPacket/txt"));

        foreach (GameServer.UserTask task in GameRun.User.tasks.Values)
        {
            // When every task from 12065 upward is finished and claimed, the red packet button is
            // hidden after the restart.
            if (task.taskId >= 12065)
                task.finish = task.gain = true;
        }
        GameRun.Start(keepDevice: true);
        Assert.False(Shown("MainPanel/Middle/ButtonRedPacket"));
    }

    [Fact]
    public void WithdrawProgressFollowsTheStagesOfTheWithdrawTasks()
    {
        GameRun.Start();
        Engine.Settle();
        Assert.Equal("再观看5次视频又可提现啦", Text("MainPanel/Middle/CashProgress/TextTaskDes"));
        Assert.Equal("0.3元", Text("MainPanel/Middle/CashProgress/ImageRightRedEnvelope/TextRightCash"));
        Transform bar = Engine.Find("MainPanel/Middle/CashProgress/ImageCashProgressMask").transform;
        // Before any video the progress mask has zero width.
        Assert.Equal(0, ((RectTransform)bar).sizeDelta.x);

        // Each loop watches one diamond video, and each video adds one to task 12060's finishNum.
        for (int i = 0; i < 3; i++)
        {
            Engine.Click("FarmHud/Diamond/ButtonAddDiamond");
            Engine.Step();
            Engine.Click("WatchVideoGetRewardPanel/Content/ButtonGet");
            Engine.Settle();
        }
        Assert.Equal(3, GameRun.User.tasks[12060].finishNum);
        // Twenty seconds let the panel refresh its progress from the changed tasks.
        Engine.Advance(20);
        Engine.Settle();
        Assert.Equal("再观看2次视频又可提现啦", Text("MainPanel/Middle/CashProgress/TextTaskDes"));
        // Three of the five required videos give a bar width of 300.
        Assert.Equal(300, ((RectTransform)bar).sizeDelta.x);

        // Claiming 12060 moves the display to the next stage, which has a different description
        // and the 0.5 amount on the left envelope.
        GameRun.User.tasks[12060].finish = GameRun.User.tasks[12060].gain = true;
        Engine.Advance(20);
        Engine.Settle();
        Assert.Equal("再闯关3次又可提现啦", Text("MainPanel/Middle/CashProgress/TextTaskDes"));
        Assert.Equal("0.5元", Text("MainPanel/Middle/CashProgress/ImageLeftRedEnvelope/TextLeftCash"));

        // A stage claimed on an earlier day has no task to show.
        GameServer.UserTask stage = GameRun.User.tasks[12061];
        stage.finish = stage.gain = true;
        // Stage 12061 is claimed but dated yesterday, so there is no current stage and the whole
        // progress block is hidden.
        stage.time = DateTime.Now.AddDays(-1);
        Engine.Advance(20);
        Engine.Settle();
        Assert.False(Shown("MainPanel/Middle/CashProgress"));

        // Re-dating the claim to today brings the progress back and moves it on to the next
        // stage's description.
        stage.time = DateTime.Now;
        Engine.Advance(20);
        Engine.Settle();
        Assert.Equal("再观看7次视频又可提现啦", Text("MainPanel/Middle/CashProgress/TextTaskDes"));
        GameServer.UserTask last = GameRun.User.tasks[12062];
        last.finish = last.gain = true;
        // The last stage claimed on an earlier day hides the progress block again.
        last.time = DateTime.Now.AddDays(-1);
        Engine.Advance(20);
        Engine.Settle();
        Assert.False(Shown("MainPanel/Middle/CashProgress"));
    }

    [Fact]
    public void PopupButtonsOpenTheirPopups()
    {
        GameRun.Start();
        Engine.Settle();
        // Each row pairs a button path under MainPanel with the popup name expected under
        // PopupPanelContainer.
        string[,] buttons =
        {
            { "Top/Photo", "UIUserInfo" }, { "Top/TopMiddle/ButtonRankUpGrade", "UITargetTask" },
            { "Middle/ButtonRedPacket", "UISubscribe" }, { "Middle/ButtonNewbieGift", "UIDailyWelfare" },
            { "Middle/ButtonDaily", "UITask" }, { "Middle/ButtonPrize", "UIPrize" }, { "Middle/ButtonWithdraw", "UIWithdraw" },
        };
        for (int i = 0; i < buttons.GetLength(0); i++)
        {
            Engine.Click("MainPanel/" + buttons[i, 0]);
            Engine.Step();
            // The popup name is the failure message, so a failing assert shows which button broke.
            Assert.True(Shown("PopupPanelContainer/" + buttons[i, 1]), buttons[i, 1]);
        }
        // After the popups have been opened, the red packet hand is absent and the worker hand is
        // present.
        Assert.False(Shown("MainPanel/Middle/ButtonRedPacket/hand"));
        Assert.True(Shown("MainPanel/Middle/worker/hand"));

        Engine.Click("MainPanel/Middle/ButtonBox");
        Engine.Step();
        // With a box count of zero the box button raises an alert instead of the giftBox popup.
        Assert.False(Shown("PopupPanelContainer/giftBox"));
        Assert.Contains("无红包可领", Engine.Tree("AlertContainer"));
        // Setting one box lets the same click open the popup.
        PlayerInfo.Instance.boxCount = 1;
        Engine.Click("MainPanel/Middle/ButtonBox");
        Engine.Step();
        Assert.True(Shown("PopupPanelContainer/giftBox"));
    }

    [Fact]
    public void OnlineGiftCountsDownAndAtZeroSpendsABoxForTheRedEnvelope()
    {
        GameRun.Start();
        Engine.Settle();
        GameServer.User user = GameRun.User;
        Engine.Advance(1);
        // One second after start the label pattern reads fifty-something seconds left.
        Assert.Matches("^5[0-9]秒可领取$", Text("MainPanel/Middle/onLineGift/timeLbl"));
        Engine.Click("MainPanel/Middle/onLineGift");
        Engine.Step();
        Assert.Contains("未到领取时间", Engine.Tree("AlertContainer"));
        // An early click only alerts; the count for prop 6 stays at 6.
        Assert.Equal(6, user.PropCount(6));

        Engine.Advance(60);
        Assert.Equal("可领取", Text("MainPanel/Middle/onLineGift/timeLbl"));
        double income = user.income;
        Engine.Click("MainPanel/Middle/onLineGift");
        // The double click claims only once: prop 6 drops by one, income rises by 100, and a
        // single success panel appears.
        Engine.Click("MainPanel/Middle/onLineGift");
        Engine.Settle();
        Assert.Equal(5, user.PropCount(6));
        Assert.Equal(income + 100, user.income);
        // PlayerInfo.gold holds the server income as a float, and the HUD shows it with two
        // decimals.
        Assert.Equal((float)user.income, PlayerInfo.Instance.gold);
        Assert.Equal(StaticFunction.Instance.FormatFloatDot2(PlayerInfo.Instance.gold) + "元", Text("MainPanel/Top/Diamond/TextDiamond"));
        // The claim records a show_ad analytics event whose type is "None".
        Assert.Contains(ThinkingAnalyticsAPI.TrackedEvents, e => e.eventName == "show_ad" && (string)e.properties["type"] == "None");
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(Engine.Tree("PopupPanelContainer"), "GatherCropsSuccessPanel"));
        // After the claim the countdown restarts; the label matches 2 minutes and 58 or 59 seconds
        // left, in the minutes-then-seconds form that CountdownStrings shows.
        Assert.Matches("^2分5[89]秒可领取$", Text("MainPanel/Middle/onLineGift/timeLbl"));

        // With no box left the gift stays hidden.
        user.props[6].num = 0;
        // Deleting the saved gift state makes the restart rebuild it from the box count alone.
        PlayerPrefs.DeleteKey("onlineBoxInfo");
        GameRun.Start(keepDevice: true);
        Engine.Settle();
        Assert.False(Shown("MainPanel/Middle/onLineGift"));
    }

    /// <summary>
    /// Writes one day's saved counters, then restarts, opens the prize popup and advances a second
    /// so the panels read them. profitReset decides whether the daily profit reset runs; day dates
    /// the gift box, prize and online box entries.
    /// </summary>
    static void SetDay(DateTime profitReset, DateTime day)
    {
        string date = day.ToString("yyyy-MM-dd");
        PlayerPrefs.SetInt("lastResetProfitTaskTime", StaticFunction.Instance.ConvertDateTimeToInt(profitReset));
        PlayerPrefs.SetString("giftBox_time", date);
        PlayerPrefs.SetInt("boxCount", 2);
        PlayerPrefs.SetString("prizeTime", date);
        PlayerPrefs.SetInt("prizeNum", 3);
        // The online box state is JSON with times 2, time 0 and the given date; a stale date makes
        // the start discard it.
        PlayerPrefs.SetString("onlineBoxInfo", "{\"times\":\"2\",\"time\":\"0\",\"date\":\"" + date + "\"}");
        GameRun.User.profitGains = 3;
        GameRun.Start(keepDevice: true);
        Engine.Click("MainPanel/Middle/ButtonPrize");
        Engine.Settle();
        Engine.Advance(1);
    }

    [Fact]
    public void DayRules()
    {
        GameRun.Start();
        // The first start stamps the profit reset time with today.
        Assert.Equal(DateTime.Today, StaticFunction.Instance.ConvertIntToDateTime(PlayerPrefs.GetInt("lastResetProfitTaskTime")).Date);
        // The reset time is later today and the saved date is today, so everything saved is kept:
        // profitGains 3, two boxes, "7" under tishi1, and a claimable online gift.
        SetDay(DateTime.Today.AddSeconds(1), DateTime.Today);
        Assert.Equal(3, GameRun.User.profitGains);
        Assert.Equal("2", Text("MainPanel/Middle/ButtonBox/TextCount"));
        Assert.Equal("7", Text("UIPrize/tishi1/num"));
        Assert.Equal("可领取", Text("MainPanel/Middle/onLineGift/timeLbl"));

        // The reset time is yesterday and the saved date is stale, so the start resets profitGains
        // to 0 and boxes to 0, shows "3" under tishi, restarts the online countdown, and re-dates
        // onlineBoxInfo to today.
        SetDay(DateTime.Today.AddSeconds(-1), DateTime.Today.AddDays(-1));
        Assert.Equal(0, GameRun.User.profitGains);
        Assert.Equal("0", Text("MainPanel/Middle/ButtonBox/TextCount"));
        Assert.Equal("3", Text("UIPrize/tishi/num"));
        Assert.Matches("^5[0-9]秒可领取$", Text("MainPanel/Middle/onLineGift/timeLbl"));
        Assert.Contains(DateTime.Today.ToString("yyyy-MM-dd"), PlayerPrefs.GetString("onlineBoxInfo"));
    }

    [Fact]
    public void CountdownStrings()
    {
        GameRun.Clear();
        // Adding the components to an inactive object keeps Unity from calling their Awake, so
        // only the formatters run.
        GameObject go = new GameObject("MainPanel");
        go.SetActive(false);
        object[] targets = { go.AddComponent<MainPanelController>(), go.AddComponent<onLineGift>() };
        // Calls the private instance method getCountdownString(int) on targets[0]
        // (MainPanelController) or targets[1] (onLineGift).
        Func<int, int, string> getS = (target, seconds) => (string)targets[target].GetType()
            .GetMethod("getCountdownString", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(targets[target], new object[] { seconds });

        // 3725 seconds = 1 h 2 min 5 s, zero-padded as 01:02:05 with the suffix.
        Assert.Equal("01:02:05后提现", getS(0, 3725));
        Assert.Equal("00:00:09后提现", getS(0, 9));
        // 125 seconds = 2 min 5 s; this format uses no zero padding and no hours field.
        Assert.Equal("2分5秒可领取", getS(1, 125));
        Assert.Equal("45秒可领取", getS(1, 45));
        Assert.Equal("00:05:00", StaticFunction.Instance.GetRemainTimeString(300));
        // A negative remainder clamps to 00:00:00.
        Assert.Equal("00:00:00", StaticFunction.Instance.GetRemainTimeString(-5));
    }
}
