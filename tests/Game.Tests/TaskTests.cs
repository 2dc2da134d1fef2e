/*
 * Checks the task panel, task bar, daily reward, cash-out and record popups against the in-test
 * server user's tasks and props. The helpers read row texts under a popup's Scroll/ScrollContent,
 * counting only active children. Finish sets a task's server record to complete before a restart
 * or a panel opens. Today picks the day-parity task list the UI uses. The last test checks
 * TaskInfo sorting and the progress bar clamping of the render prefabs directly.
 */
using System.Collections.Generic;
using System.Linq;
using QFramework;
using TMPro;
using UnityEngine;
using Xunit;

public class TaskTests
{
    static string Text(string path)
    {
        return Engine.Find(path).GetComponent<TMP_Text>().text;
    }

    /// <summary>
    /// Reads the TMP text of a named child of a row, found with GetChildByName.
    /// </summary>
    static string Text(Transform row, string child)
    {
        return row.GetChildByName(child).GetComponent<TMP_Text>().text;
    }

    static bool Active(Transform row, string child)
    {
        // Uses activeInHierarchy, so a child under an inactive parent counts as hidden.
        return row.GetChildByName(child).gameObject.activeInHierarchy;
    }

    static bool Tip(string text)
    {
        // Matches the quoted text in the tree dump of AlertManager, which is where tips are shown.
        return Engine.Tree("AlertManager").Contains("\"" + text + "\"");
    }

    static List<Transform> Rows(string panel)
    {
        Transform content = Engine.Find(panel + "/Content/Scroll/ScrollContent").transform;
        List<Transform> rows = new List<Transform>();
        for (int i = 0; i < content.childCount; i++)
        {
            // Inactive children are skipped, so rows left over from pooling are not counted.
            if (content.GetChild(i).gameObject.activeSelf)
                rows.Add(content.GetChild(i));
        }
        return rows;
    }

    static Transform TopPopup()
    {
        Transform container = Engine.Find("PopupPanelContainer").transform;
        // The last child of the container is the most recently opened popup.
        return container.GetChild(container.childCount - 1);
    }

    static List<int> Today()
    {
        // Odd days of the month use day1TaskIDList, even days day2TaskIDList.
        return System.DateTime.Now.Day % 2 == 1 ? UIDataManager.Instance.day1TaskIDList : UIDataManager.Instance.day2TaskIDList;
    }

    static string Dec(int taskID)
    {
        // Replaces the %C and %E markers with the color tags the UI renders, so descriptions can
        // be compared with on-screen text.
        return DataManager.Instance.taskInfoDic[taskID].taskDec.Replace("%C", "<color=#CB3601>").Replace("%E", "</color>");
    }

    static void Finish(int taskID, bool gain)
    {
        GameServer.UserTask t = GameRun.User.tasks[taskID];
        // Sets the count to the task's requirement and marks it finished; gain chooses between
        // claimed and unclaimed.
        t.finishNum = DataManager.Instance.taskInfoDic[taskID].taskNeedItemCount;
        t.finish = true;
        t.gain = gain;
    }

    [Fact]
    public void TaskPanelListsTodaysTasksSortedAndAFinishedTasksGetClaimsIt()
    {
        GameRun.Start();
        List<int> today = Today();
        Engine.Click("ButtonTask");
        Engine.Settle();
        // With nothing finished, the rows follow today's task ids in ascending order.
        Assert.Equal(today.OrderBy(id => id).Select(Dec), Rows("TaskPanel").Select(r => Text(r, "TextTaskDec")));

        Transform video = Rows("TaskPanel").First(r => Text(r, "TextTaskDec") == Dec(12040));
        // The video task's Go button plays the video straight away: the panel closes, 300 diamonds
        // are credited and task 12040 is finished.
        Engine.Click(video.GetChildByName("ButtonGo").gameObject);
        Engine.Settle();
        Assert.Null(Engine.Find("PopupPanelContainer/TaskPanel"));
        Assert.Equal("x300", Text("GatherCropsSuccessPanel/Content/TextRedEnvelopeCount"));
        Assert.True(GameRun.User.tasks[12040].finish);
        Assert.Equal(400, GameRun.User.PropCount(200));

        Engine.Click("ButtonTask");
        Engine.Settle();
        List<Transform> rows = Rows("TaskPanel");
        // The finished but unclaimed 12040 moves to the top (false sorts before true), and the
        // others keep ascending id order.
        Assert.Equal(today.OrderBy(id => id != 12040).ThenBy(id => id).Select(Dec), rows.Select(r => Text(r, "TextTaskDec")));
        Assert.True(Active(rows[0], "ButtonGet"));

        Engine.Click(rows[0].GetChildByName("ButtonGet").gameObject);
        Engine.Settle();
        Assert.True(GameRun.User.tasks[12040].gain);
        // Claiming adds 100 more (400 → 500), mirrored in PlayerInfo and shown as x100 in the
        // newest popup.
        Assert.Equal(500, GameRun.User.PropCount(200));
        Assert.Equal(500, PlayerInfo.Instance.GetPropCount(200));
        Assert.Equal("x100", Text(TopPopup(), "TextRedEnvelopeCount"));

        Engine.Click("ButtonTask");
        Engine.Settle();
        rows = Rows("TaskPanel");
        // Once claimed, 12040 sinks to the last row and shows its complete image.
        Assert.Equal(Dec(12040), Text(rows[rows.Count - 1], "TextTaskDec"));
        Assert.True(Active(rows[rows.Count - 1], "ImageComplete"));
    }

    [Fact]
    public void StarBarAndBoxesFollowClaimedTasksAndTheRedEnvelopeTellsWhenNotReached()
    {
        GameRun.Start();
        Finish(Today()[0], true);
        Finish(Today()[1], true);
        // Two of today's tasks are claimed and 12055 is finished but unclaimed.
        Finish(12055, false);
        Engine.Click("ButtonTask");
        Engine.Settle();

        Assert.NotNull(Engine.Find("TaskPanel/Content/ProgressBar/ImageStar1"));
        Assert.Null(Engine.Find("TaskPanel/Content/ProgressBar/ImageStar2"));
        // This progress gives one star, a mask width of 164, a claimable first box and a locked
        // second box.
        Assert.Equal(164, Engine.Find("TaskPanel/Content/ProgressBar/ProgressMask").GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal("TaskBoxCanGet", Engine.Find("TaskPanel/Content/Box0").GetComponent<Animation>().playingClip);
        Assert.Equal("TaskBoxCanNotGet", Engine.Find("TaskPanel/Content/Box1").GetComponent<Animation>().playingClip);

        Engine.Click("TaskPanel/Content/RedEnvelope");
        Engine.Settle();
        // The red envelope below its threshold only raises a tip and leaves 12059 unclaimed.
        Assert.True(Tip("当前进度未达标！"));
        Assert.False(GameRun.User.tasks[12059].gain);

        Engine.Click("TaskPanel/Content/Box0");
        Engine.Settle();
        Assert.True(GameRun.User.tasks[12055].gain);
        // Claiming box 0 claims 12055 and sets the prop 200 count to 150.
        Assert.Equal(150, GameRun.User.PropCount(200));
        Engine.Click("ButtonTask");
        Engine.Settle();
        // On reopening, the claimed box plays its claimed clip.
        Assert.Equal("TaskBoxGeted", Engine.Find("TaskPanel/Content/Box0").GetComponent<Animation>().playingClip);
    }

    [Fact]
    public void TaskBarShowsTheFirstUnclaimedTaskAndItsGoOpensThePlantPopup()
    {
        GameRun.Start();
        // With the first task claimed, the restarted task bar shows the second with zero progress.
        Finish(Today()[0], true);
        GameRun.Start(keepDevice: true);
        int taskID = Today()[1];
        Assert.Equal(Dec(taskID), Text("TaskBar/Content/TextTaskDec"));
        Assert.Equal("0/" + DataManager.Instance.taskInfoDic[taskID].taskNeedItemCount, Text("TaskBar/Content/TextProgress"));

        Engine.Click("TaskBar/Content/ButtonGO");
        Engine.Settle();
        Assert.NotNull(Engine.Find("PopupPanelContainer/PlantCropsPanel"));
        // Go opens the planting popup with the first blank land selected.
        Assert.Equal(FarmLandManager.Instance.GetBlankFarmLandIndex(), FarmLandManager.Instance.selectedFarmLandIndex);
    }

    [Fact]
    public void DailyRewardVideoSpendsATimeAndRaisesProgressUntilNoneAreLeft()
    {
        GameRun.Start();
        // One unit of prop 220 gives one remaining daily video.
        GameRun.User.props[220].num = 1;
        GameRun.Start(keepDevice: true);
        Engine.Click("ButtonDailyReward");
        Engine.Settle();
        Assert.Equal(8, Rows("DailyRewardPanel").Count);
        Assert.Equal("1", Text("DailyRewardPanel/Content/ButtonWatchVideo/TexRemainTimes"));
        Assert.Equal("0%", Text(Rows("DailyRewardPanel")[0], "TextProgerss"));

        Engine.Click("DailyRewardPanel/Content/ButtonWatchVideo");
        Engine.Settle();
        Assert.Equal(0, GameRun.User.PropCount(220));
        Assert.Equal("0", Text("DailyRewardPanel/Content/ButtonWatchVideo/TexRemainTimes"));
        int done = GameRun.User.tasks[12043].finishNum;
        // One video spends that unit and adds between 12 and 36 to task 12043, shown as a
        // percentage on the first row.
        Assert.InRange(done, 12, 36);
        Assert.Equal(done + "%", Text(Rows("DailyRewardPanel")[0], "TextProgerss"));
        Assert.Equal("恭喜提升奖励进度！", Text("HappyTipPanel/Content/TextTip"));

        Engine.Click("DailyRewardPanel/Content/ButtonWatchVideo");
        Engine.Settle();
        Assert.True(Tip("今日次数已用完，请明日再来！"));
        // With no units left, a tip appears and progress stays unchanged.
        Assert.Equal(done, GameRun.User.tasks[12043].finishNum);
    }

    [Fact]
    public void CashOutShowsTheBalanceBindsWeChatWithdrawsAndListsSixRecords()
    {
        GameRun.Start();
        GameRun.User.income = 200000;
        GameRun.Start(keepDevice: true);
        Engine.Click("ButtonGetCash");
        Engine.Settle();
        Assert.Equal("200000", Text("GetCashPanel/Content/TextRedEnvelope"));
        // An income of 200000 is shown as about 20 in the cash text.
        Assert.Equal("约 <color=#49bc54>20</color> 元", Text("GetCashPanel/Content/TextCash"));
        Assert.Equal("您尚未绑定提现微信", Text("GetCashPanel/Content/TextBindWeiXin"));

        Engine.Click("GetCashPanel/Content/ButtonBindWeiXin");
        Engine.Settle();
        Assert.True(Tip("微信绑定成功！"));
        Assert.Equal("您已绑定提现微信", Text("GetCashPanel/Content/TextBindWeiXin"));
        Assert.Null(Engine.Find("GetCashPanel/Content/ButtonBindWeiXin"));
        Assert.NotEqual("", GameRun.User.openId);
        // Binding stores a non-empty openId on the server user and mirrors it into PlayerInfo.
        Assert.Equal(GameRun.User.openId, PlayerInfo.Instance.wxopenId);

        QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Goto_Next_Guide_Step, 7);
        // A guide-step-7 message after binding only raises the already-bound tip.
        Assert.True(Tip("您已绑定过微信！"));

        GameRun.User.tasks[12043].finish = true;
        Engine.Click("GetCashPanel/Content/ButtonBack");
        Engine.Click("ButtonDailyReward");
        Engine.Settle();
        Engine.Click(Rows("DailyRewardPanel").First(r => Active(r, "ButtonGet")).GetChildByName("ButtonGet").gameObject);
        Engine.Settle();
        // Claiming the finished daily reward adds 3000 income (200000 → 203000), and both HUD
        // texts refresh.
        Assert.Equal(203000, GameRun.User.income);
        Assert.Equal(StaticFunction.Instance.ConvertFloatToKString(203000), Text("FarmHud/RedEnvelope/TextRedEnvelopeCount"));
        Assert.Equal(StaticFunction.Instance.FormatFloatDot2(203000) + "元", Text("MainPanel/Top/Diamond/TextDiamond"));
        Engine.Click("DailyRewardPanel/Content/ButtonBack");
        Engine.Click("ButtonGetCash");
        Engine.Settle();
        Assert.Equal("203000", Text("GetCashPanel/Content/TextRedEnvelope"));

        for (int i = 0; i < 7; i++)
        {
            // Each click presses the first pooled cash row's button; seven withdrawals lower
            // income by 116000 to 87000.
            Engine.Click("GetCashPanel/Content/Scroll/ScrollContent/GetCashRender/ButtonGet");
            Engine.Settle();
        }
        Assert.Equal(7, GameRun.User.withdraws.Count);
        Assert.Equal(87000, GameRun.User.income);
        Assert.Equal("87000", Text("GetCashPanel/Content/TextRedEnvelope"));

        Engine.Click("GetCashPanel/Content/ButtonRecord");
        Engine.Settle();
        List<Transform> records = Rows("GetCashRecordPanel");
        // The record list shows six rows with 4 first, and the next-page button raises the
        // last-page tip.
        Assert.Equal(6, records.Count);
        Assert.Equal("4元", Text(records[0], "TextCashCount"));
        Engine.Click("GetCashRecordPanel/Content/ButtonNextPage");
        Assert.True(Tip("已经是最后一页！"));

        Engine.Click("GetCashRecordPanel/Content/ButtonClose");
        Engine.Click("GetCashPanel/Content/ButtonBack");
        Engine.Click("ButtonGetCash");
        Engine.Settle();
        // Reopening shows the amounts still withdrawable.
        Assert.Equal(new[] { "5元", "6元", "7元", "8元" }, Rows("GetCashPanel").Where(r => Active(r, "ButtonGet")).Select(r => Text(r, "TextCashCount")));
    }

    [Fact]
    public void ServerBindErrorsShowTheirTips()
    {
        GameRun.Start();
        GameRun.User.openId = "oTakenByAnotherDevice";
        GameRun.Start();
        // The openId is already held by another user, so the server rejects the bind: a tip
        // appears and the user's openId stays empty.
        WeChatManager.Instance.wxopenId = "oTakenByAnotherDevice";
        HttpManager.Instance.RequestUserInfo();
        Engine.Settle();
        Assert.True(Tip("已绑定过其他账号，请更换微信重新绑定！"));
        Assert.Equal("", GameRun.User.openId);

        // An empty WeChat id produces the bind failure tip and leaves PlayerInfo's id empty.
        WeChatManager.Instance.wxopenId = "";
        HttpManager.Instance.RequestUserInfo();
        Engine.Settle();
        Assert.True(Tip("微信绑定失败！"));
        Assert.Equal("", PlayerInfo.Instance.wxopenId);
    }

    [Fact]
    public void TaskRules()
    {
        TaskInfo Info(int id, bool finished, bool geted)
        {
            return new TaskInfo { taskID = id, isTaskFinished = finished, isTaskRewardGeted = geted };
        }
        List<TaskInfo> list = new List<TaskInfo> { Info(5, true, true), Info(4, false, false), Info(3, true, false), Info(2, false, false), Info(1, true, true), Info(6, true, false) };
        list.Sort();
        // Sort puts finished-unclaimed tasks first (3, 6), then unfinished (2, 4), then claimed
        // (1, 5), ascending by id within each group.
        Assert.Equal(new[] { 3, 6, 2, 4, 1, 5 }, list.Select(t => t.taskID));

        GameRun.Start();
        // Replacing both day lists with one task each limits the panel and the bar to the task of
        // today's parity.
        UIDataManager.Instance.day1TaskIDList = new List<int> { 12016 };
        UIDataManager.Instance.day2TaskIDList = new List<int> { 12017 };
        Engine.Click("ButtonTask");
        Engine.Settle();
        int expected = System.DateTime.Now.Day % 2 == 1 ? 12016 : 12017;
        Assert.Equal(new[] { Dec(expected) }, Rows("TaskPanel").Select(r => Text(r, "TextTaskDec")));
        Assert.Equal(Dec(expected), Text("TaskBar/Content/TextTaskDec"));

        // Progress of 30 against a need of 20 clamps every bar to full width: 455 for the task
        // render, 425 for the daily and cash renders, and 100% text.
        TaskInfo over = new TaskInfo { taskID = 12043, taskDec = "", taskCurrentItemCount = 30, taskNeedItemCount = 20, taskRewardItemCount = 1, isTaskFinished = true };
        Transform task = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/Task/TaskRender.prefab").transform;
        task.GetComponent<TaskRenderController>().SetData(over);
        Assert.Equal(455, task.GetChildByName("ProgressMask").GetComponent<RectTransform>().sizeDelta.x);
        Transform daily = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/DailyReward/DailyRewardRender.prefab").transform;
        daily.GetComponent<DailyRewardRenderController>().SetData(over);
        Assert.Equal(425, daily.GetChildByName("ProgressBarMask").GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal("100%", Text(daily, "TextProgerss"));
        Transform cash = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/GetCash/GetCashRender.prefab").transform;
        cash.GetComponent<GetCashRenderController>().SetData(over);
        Assert.Equal(425, cash.GetChildByName("ProgressBarMask").GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal("100%", Text(cash, "TextProgerss"));
    }
}
