/*
 * Covers the hot-update scripts that run through ILRuntimeManager's appDomain, together with the
 * farm HUD, timed popups and test prefabs built on them. Record captures every Unity log message
 * with its Time.time, so tests can check what was logged and when. Start always settles after
 * GameRun.Start, and Spawn instantiates a prefab loaded through Engine.LoadAsset. Tests that
 * change server values restart with keepDevice so the client reloads them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HotUpdateTests
{
    /// <summary>
    /// The hook is removed in finally, so a throwing action cannot leave it collecting messages
    /// into later tests.
    /// </summary>
    static List<KeyValuePair<string, float>> Record(System.Action run)
    {
        List<KeyValuePair<string, float>> log = new List<KeyValuePair<string, float>>();
        Application.LogCallback hook = (text, trace, type) => log.Add(new KeyValuePair<string, float>(text, Time.time));
        Application.logMessageReceived += hook;
        try
        {
            run();
        }
        finally
        {
            Application.logMessageReceived -= hook;
        }
        return log;
    }

    // GameRun.Start can stop before the views' Start has run: replies that come within a frame
    // leave no request pending for Settle to wait on.
    static void Start(bool keepDevice = false)
    {
        GameRun.Start(keepDevice);
        Engine.Settle();
    }

    static string Text(string path)
    {
        return Engine.Find(path).GetComponent<TMPro.TMP_Text>().text;
    }

    static GameObject Spawn(string path)
    {
        // Instantiate returns a plain Object, hence the cast back to GameObject.
        return (GameObject)Object.Instantiate(Engine.LoadAsset(path, typeof(GameObject)));
    }

    [Fact]
    public void HotUpdateAssemblyLoadsAndTestClassLogsTest2TwoSecondsLater()
    {
        List<KeyValuePair<string, float>> log = Record(() =>
        {
            Start();
            Engine.Advance(2.5f);
        });

        Assert.True(ILRuntimeManager.Instance.appDomain.LoadedTypes.ContainsKey("FarmHotUpdate.TestClass"));
        KeyValuePair<string, float> test = log.Find(l => l.Key == "FarmHotUpdate Test  !!!");
        KeyValuePair<string, float> test2 = log.Find(l => l.Key == "FarmHotUpdate Test2  !!!");
        // The first message must appear within 0.05 s of the clock's start and the second 2 to
        // 2.15 s after it; advancing 2.5 s leaves time for the second.
        Assert.InRange(test.Value, 0f, 0.05f);
        Assert.InRange(test2.Value - test.Value, 2f, 2.15f);
    }

    [Fact]
    public void FarmHudShowsTheServersValuesAndItsButtonsOpenTheirPopups()
    {
        Start();
        GameServer.User user = GameRun.User;
        // Values are changed on the server user and then reloaded by a restart on the same device.
        user.income = 12345;
        user.props[200].num = 321;
        user.props[1].num = 20;
        Start(true);

        Assert.Equal(StaticFunction.Instance.ConvertFloatToKString(12345), Text("FarmHud/RedEnvelope/TextRedEnvelopeCount"));
        Assert.Equal("321", Text("FarmHud/Diamond/TextDiamondCount"));
        Assert.Equal("LV." + user.level, Text("FarmHud/PlayerInfo/TextLevel"));
        RectTransform bar = (RectTransform)Engine.Find("FarmHud/PlayerInfo/ExpBar/ExpBarMask").transform;
        // The mask width is 162 times the exp divided by the level's requirement, and the height
        // stays 33. A requirement of 81 would give 162 * 20 / 81 = 40.
        Assert.Equal(new Vector2(162 * 20 / DataManager.Instance.GetExpByLevel(user.level), 33), bar.sizeDelta);

        string[,] buttons = {
            { "FarmHud/ButtonLottery", "LotteryPanel" },
            { "FarmHud/ButtonDailyReward", "DailyRewardPanel" },
            { "FarmHud/ButtonTask", "TaskPanel" },
            { "FarmHud/ButtonGetCash", "GetCashPanel" },
            { "FarmHud/Diamond/ButtonAddDiamond", "WatchVideoGetRewardPanel" },
            { "FarmHud/PlayerInfo/ButtonPhoto", "PlayerInfoPanel" },
        };
        // Popups are not closed between clicks, so each button is checked while earlier popups are
        // still open.
        for (int i = 0; i < buttons.GetLength(0); i++)
        {
            Engine.Click(buttons[i, 0]);
            Engine.Settle();
            Assert.NotNull(Engine.Find("PopupPanelContainer/" + buttons[i, 1]));
        }
    }

    [Fact]
    public void GiftPackageVideoClaimsTheRedEnvelopeAndHidesTheButtonFor30Seconds()
    {
        Start();
        // The gift button is hidden at start and is shown after 31 seconds.
        Assert.Null(Engine.Find("FarmHud/ButtonGiftPackage"));
        Engine.Advance(31);
        GameServer.User user = GameRun.User;
        double income = user.income;
        double reward = user.profitNext;
        int gains = user.profitGains;

        Engine.Click("FarmHud/ButtonGiftPackage");
        // The time is taken at the click, so the 30-second hide is measured from it: still hidden
        // at 29.5 s, shown by 30.5 s.
        float watched = Time.time;
        Engine.Settle();

        Assert.Equal(gains + 1, user.profitGains);
        Assert.Equal(income + reward, user.income);
        Assert.Null(Engine.Find("FarmHud/ButtonGiftPackage"));
        Engine.Advance(watched + 29.5f - Time.time);
        Assert.Null(Engine.Find("FarmHud/ButtonGiftPackage"));
        Engine.Advance(1);
        Assert.NotNull(Engine.Find("FarmHud/ButtonGiftPackage"));
    }

    [Fact]
    public void RandomRedEnvelopeOpensAfter90SecondsOnlyWhenNoTrackedPopupIsOpen()
    {
        Start();
        // Advances to one second before the 90-second mark with nothing shown yet.
        Engine.Advance(89 - Time.time);
        Assert.Null(Engine.Find("PopupPanelContainer/RandomRedEnvelopePanel"));

        // The daily reward panel is open across the 90-second mark and holds the red envelope
        // back; it appears one frame after that panel closes.
        Engine.Click("FarmHud/ButtonDailyReward");
        Engine.Advance(5);
        Assert.Null(Engine.Find("PopupPanelContainer/RandomRedEnvelopePanel"));

        Engine.Click("DailyRewardPanel/Content/ButtonBack");
        Engine.Step();
        Assert.NotNull(Engine.Find("PopupPanelContainer/RandomRedEnvelopePanel"));
    }

    [Fact]
    public void TaskRedPointFollowsAFinishedUnclaimedTask()
    {
        Start();
        Assert.Null(Engine.Find("ButtonTask/ButtonTaskRedPoint"));
        // Today's tasks alternate by day of month: odd days use day1TaskIDList, even days
        // day2TaskIDList.
        List<int> today = System.DateTime.Now.Day % 2 == 1 ? UIDataManager.Instance.day1TaskIDList : UIDataManager.Instance.day2TaskIDList;
        GameServer.UserTask task = GameRun.User.tasks[today[0]];
        task.finish = true;

        Engine.Click("FarmHud/ButtonTask");
        Engine.Settle();
        // The red point appears once a task is finished but unclaimed; marking it claimed and
        // restarting removes it.
        Assert.NotNull(Engine.Find("ButtonTask/ButtonTaskRedPoint"));

        task.gain = true;
        Start(true);
        Assert.Null(Engine.Find("ButtonTask/ButtonTaskRedPoint"));
    }

    [Fact]
    public void ServicePanelShowsOnAFirstStartOnly()
    {
        Start();
        GameObject panel = Engine.Find("PopupPanelContainer/ServicePanel");
        Assert.NotNull(panel);
        Engine.Click("ServicePanel/Content/ButtonClose");
        Engine.Step();
        Assert.False(panel.activeSelf);
        // Closing returns the panel to XAssetPoolManager's transform instead of destroying it, and
        // the PlayerPrefs flag keeps it away on the next start.
        Assert.Equal(XAssetPoolManager.Instance.transform, panel.transform.parent);
        Assert.Equal(1, PlayerPrefs.GetInt("lookedServiceAndPolicyFlag"));

        Start(true);
        Assert.Null(Engine.Find("ServicePanel"));
    }

    [Fact]
    public void CubeTurnsStopsHidesShowsAndIsDestroyedByThePanelButtons()
    {
        Start();
        GameObject cube = null;
        // Only the cube's spawn is recorded, so its OnEnable message must appear exactly once.
        List<KeyValuePair<string, float>> log = Record(() => cube = Spawn("Prefabs/Test/Cube.prefab"));
        Assert.Single(log, l => l.Key == "CubeController OnEnable!");
        GameObject panel = Spawn("Prefabs/Test/UIPanel.prefab");
        Engine.Step();
        Quaternion before = cube.transform.rotation;
        Engine.Step();
        Assert.NotEqual(before, cube.transform.rotation);

        Engine.Click(panel.name + "/ButtonStop");
        before = cube.transform.rotation;
        Engine.Step();
        Assert.Equal(before, cube.transform.rotation);
        Engine.Click(panel.name + "/ButtonRotate");
        Engine.Step();
        Assert.NotEqual(before, cube.transform.rotation);

        Engine.Click(panel.name + "/ButtonHide");
        Assert.False(cube.activeSelf);
        Engine.Click(panel.name + "/ButtonShow");
        Assert.True(cube.activeSelf);
        // ButtonDestory destroys the cube; Unity's overloaded == makes the destroyed reference
        // compare equal to null after the frame.
        Engine.Click(panel.name + "/ButtonDestory");
        Engine.Step();
        Assert.True(cube == null);
        // With the cube gone, ButtonShow must log nothing at all.
        log = Record(() => Engine.Click(panel.name + "/ButtonShow"));
        Assert.Empty(log);
    }

    [Fact]
    public void ClassBindWithANameTheAssemblyLacksAttachesNothingAndLogsItsError()
    {
        Start();
        // Created inactive so the class name is in place before activation triggers the lookup
        // that Record then captures.
        GameObject go = new GameObject("Bound");
        go.SetActive(false);
        go.AddComponent<ILRuntimeClassBind>().ILRuntimeClassName = "FarmHotUpdate.NoSuchController";

        List<KeyValuePair<string, float>> log = Record(() => go.SetActive(true));

        Assert.Null(go.GetComponent<MonoBehaviourAdapter.Adaptor>());
        Assert.Contains(log, l => l.Key == "AddILComponent Error: ILRuntimeClassName not find !!!");
    }
}
