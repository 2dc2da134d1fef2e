/*
 * Opens each popup through its trigger in a simulated run and checks its texts, the server-side
 * effect of its button, and how it closes. The alert, tip and random envelope tests also check
 * reuse. Closed alerts and tips return to the PoolManager object and are handed back on the next
 * show with fresh buttons, callbacks and alpha. The panel-open flags and open counts in
 * UIDataManager are checked together with the hierarchy. Engine.Advance is used to step past timed
 * behaviour such as the random envelope delay and the tip fade.
 */
using UnityEngine;
using Xunit;

public class PopupTests
{
    static string Text(string path)
    {
        return Engine.Find(path).GetComponent<TMPro.TMP_Text>().text;
    }

    /// <summary>
    /// True while the named AudioSource under SoundEffectManager is playing; it throws if that
    /// source does not exist.
    /// </summary>
    static bool Playing(string source)
    {
        return Engine.Find("SoundEffectManager/" + source).GetComponent<AudioSource>().isPlaying;
    }

    [Fact]
    public void PlayerInfoPanelShowsThePlayerAndCloses()
    {
        GameRun.Start();
        GameRun.User.income = 1234.5;
        GameRun.User.level = 3;
        // Restarting on the same device makes the HUD pick up the changed income and level.
        GameRun.Start(keepDevice: true);
        GameServer.User user = GameRun.User;

        Engine.Click("FarmHud/PlayerInfo/ButtonPhoto");
        Engine.Step();
        Assert.True(UIDataManager.Instance.isPlayerInfoPanelOpen);
        Assert.Equal(user.fullName, Text("PopupPanelContainer/PlayerInfoPanel/Content/TextName"));
        // The shorter paths rely on Engine.Find resolving PlayerInfoPanel without its container
        // prefix.
        Assert.Equal("ID:" + user.uid, Text("PlayerInfoPanel/Content/TextID"));
        Assert.Equal("LV.3", Text("PlayerInfoPanel/Content/TextLevel"));
        // An income of 1234.5 is shown as "1.23K".
        Assert.Equal("1.23K", Text("PlayerInfoPanel/Content/TextRedEnvelope"));

        Engine.Click("PlayerInfoPanel/Content/ButtonClose");
        Assert.Null(Engine.Find("PlayerInfoPanel"));
        // Closing removes the panel and clears its open flag.
        Assert.False(UIDataManager.Instance.isPlayerInfoPanelOpen);
    }

    [Fact]
    public void HappyTipPanelShowsItsTextsAfterTheDailyRewardVideoAndCloses()
    {
        GameRun.Start();
        Engine.Click("FarmHud/ButtonDailyReward");
        Engine.Settle();
        Engine.Click("DailyRewardPanel/Content/ButtonWatchVideo");
        Engine.Settle();

        Assert.True(UIDataManager.Instance.isHappyTipPanelOpen);
        Assert.Equal("温馨提示", Text("PopupPanelContainer/HappyTipPanel/Content/TextTitle"));
        Assert.Equal("恭喜提升奖励进度！", Text("HappyTipPanel/Content/TextTip"));
        // The panel plays its own sound source when it opens.
        Assert.True(Playing("HappyTipAudioSource"));

        Engine.Click("HappyTipPanel/Content/ButtonOK");
        Assert.Null(Engine.Find("HappyTipPanel"));
        Assert.False(UIDataManager.Instance.isHappyTipPanelOpen);
    }

    [Fact]
    public void PlantRewardTipAfterPlantingCreditsItsGoldOnTheServer()
    {
        GameRun.Start();
        double income = GameRun.User.income;
        Engine.Click("FarmLand1");
        Engine.Settle();
        // Seeds Unity's random generator so the planting reward rolls the same result every run: a
        // red envelope of 5 rather than diamonds.
        Random.InitState(18);
        Engine.Click("PlantCropsPanel/Content/ScrollContent/Crop3");
        Engine.Settle();

        Assert.True(UIDataManager.Instance.isPlantRewardTipPanelOpen);
        Assert.Equal(1, UIDataManager.Instance.plantRewardTipPanelOpenCount);
        Assert.NotNull(Engine.Find("PlantRewardTipPanel/Content/ImageRedEnvelope"));
        Assert.Null(Engine.Find("PlantRewardTipPanel/Content/ImageDiamond"));
        Assert.Equal("x5", Text("PlantRewardTipPanel/Content/TextRewardCount"));

        Engine.Click("PlantRewardTipPanel/Content/ButtonGet");
        Engine.Settle();
        Assert.Null(Engine.Find("PlantRewardTipPanel"));
        Assert.False(UIDataManager.Instance.isPlantRewardTipPanelOpen);
        Assert.Equal("x5", Text("GatherCropsSuccessPanel/Content/TextRedEnvelopeCount"));
        // Compares to three decimal places, because gold is a float mirror of the double income.
        Assert.Equal(income + 5, GameRun.User.income, 3);
        Assert.Equal(income + 5, PlayerInfo.Instance.gold, 3);
    }

    [Fact]
    public void RandomRedEnvelopeVideoCreditsTheEnvelopeAndTheHudWaitsAgain()
    {
        GameRun.Start();
        Engine.Advance(85);
        // The random envelope panel is absent at 85 seconds and present by 95.
        Assert.Null(Engine.Find("RandomRedEnvelopePanel"));
        Engine.Advance(10);
        Assert.NotNull(Engine.Find("PopupPanelContainer/RandomRedEnvelopePanel"));
        Assert.Equal(1, UIDataManager.Instance.randomRedEnvelopePanelOpenCount);

        double income = GameRun.User.income;
        int gains = GameRun.User.profitGains;
        Engine.Click("RandomRedEnvelopePanel/Content/ButtonOpen");
        Engine.Settle();
        Assert.Null(Engine.Find("RandomRedEnvelopePanel"));
        Assert.False(UIDataManager.Instance.isRandomRedEnvelopePanelOpen);
        // Opening the envelope adds one to profitGains and a positive amount to income.
        Assert.Equal(gains + 1, GameRun.User.profitGains);
        double reward = GameRun.User.income - income;
        Assert.True(reward > 0);
        // The success panel shows the reward's integer part.
        Assert.Equal("x" + (int)reward, Text("GatherCropsSuccessPanel/Content/TextRedEnvelopeCount"));
        ThinkingAnalytics.TrackedEvent e = ThinkingAnalytics.ThinkingAnalyticsAPI.TrackedEvents.Find(t => t.eventName == "farm_random_envelope");
        Assert.Equal(1, e.properties["farm_random_envelope"]);
        // The analytics event carries the count under its own name and a DateTime super property.
        Assert.IsType<System.DateTime>(e.superProperties["KEY_DYNAMIC_Time"]);

        Engine.Click("GatherCropsSuccessPanel/Content/ButtonClose");
        // Closing the success panel restarts the wait; the second envelope appears in the same
        // 85–95 second window, and the open count reaches 2.
        Engine.Advance(85);
        Assert.Null(Engine.Find("RandomRedEnvelopePanel"));
        Engine.Advance(10);
        Assert.NotNull(Engine.Find("RandomRedEnvelopePanel"));
        Assert.Equal(2, UIDataManager.Instance.randomRedEnvelopePanelOpenCount);
    }

    [Fact]
    public void DiamondVideoAdds300Diamonds()
    {
        GameRun.Start();
        int diamonds = GameRun.User.PropCount(200);
        Engine.Click("FarmHud/Diamond/ButtonAddDiamond");
        Engine.Step();
        Assert.NotNull(Engine.Find("WatchVideoGetRewardPanel/Content/Item2"));
        Engine.Click("WatchVideoGetRewardPanel/Content/ButtonGet");
        Engine.Settle();

        // One diamond video adds 300 of prop 200.
        Assert.Equal(diamonds + 300, GameRun.User.PropCount(200));
        Assert.Null(Engine.Find("WatchVideoGetRewardPanel"));
        Assert.NotNull(Engine.Find("GatherCropsSuccessPanel/Content/ImageDiamond"));
        Assert.Equal("x300", Text("GatherCropsSuccessPanel/Content/TextRedEnvelopeCount"));
        Engine.Click("GatherCropsSuccessPanel/Content/ButtonClose");
        Engine.Advance(2);
        // After the success panel closes, the HUD refreshes within two seconds in K-string form.
        Assert.Equal(StaticFunction.Instance.ConvertFloatToKString(diamonds + 300), Text("FarmHud/Diamond/TextDiamondCount"));
    }

    [Fact]
    public void OkCancelAlertRunsTheCallbackOfTheButtonAndReturnsToThePool()
    {
        GameRun.Start();
        string called = "";
        // Each callback appends to called, so the string shows both which callbacks ran and in
        // what order.
        AlertManager.Instance.ShowAlert("继续？", AlertType.OkCancel, () => called += "ok", () => called += "cancel");
        Engine.Step();
        GameObject alert = Engine.Find("AlertManager/AlertPanel");
        Assert.Equal("继续？", Text("AlertPanel/Content/TextContent"));
        Engine.Click("AlertPanel/Content/ButtonOK2");
        Assert.Equal("ok", called);
        // The click hides the alert immediately.
        Assert.False(alert.activeSelf);

        AlertManager.Instance.ShowAlert("继续？", AlertType.OkCancel, () => called += "ok", () => called += "cancel");
        Engine.Click("AlertPanel/Content/ButtonCancel");
        Assert.Equal("okcancel", called);
        Engine.Step();
        Assert.False(alert.activeSelf);
        // After a step, the hidden alert has been moved back under the pool's transform.
        Assert.Same(PoolManager.Instance.transform, alert.transform.parent);
    }

    [Fact]
    public void TipFadesBackToThePool()
    {
        GameRun.Start();
        // Clicking a locked land raises a tip naming its unlock level.
        Engine.Click("FarmLand9");
        GameObject tip = Engine.Find("AlertManager/TipsPanel");
        Assert.Equal("玩家达到6级解锁！", Text("TipsPanel/Content/TextTips"));
        // The tip is still visible at 1.4 seconds; by 4.4 seconds it has faded, been hidden and
        // returned to the pool.
        Engine.Advance(1.4f);
        Assert.True(tip.activeSelf);
        Engine.Advance(3);
        Assert.False(tip.activeSelf);
        Assert.Same(PoolManager.Instance.transform, tip.transform.parent);

        Engine.Click("FarmLand12");
        // The next tip reuses the same pooled object, with its CanvasGroup alpha reset to fully
        // opaque.
        Assert.Same(tip, Engine.Find("AlertManager/TipsPanel"));
        Assert.Equal("玩家达到9级解锁！", Text("TipsPanel/Content/TextTips"));
        Assert.Equal(1f, tip.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void SoundsPlayOnlyWithTheSwitchOn()
    {
        GameRun.Start();
        // Background music plays from start-up.
        Assert.True(Engine.Find("MusicManager").GetComponent<AudioSource>().isPlaying);
        Engine.Advance(1.5f);

        // With the effect switch off, the panel still opens but neither the click sound nor the
        // open sound plays.
        SoundEffectManager.Instance.isSoundEffectOn = false;
        Engine.Click("FarmHud/PlayerInfo/ButtonPhoto");
        Engine.Step();
        Assert.NotNull(Engine.Find("PlayerInfoPanel"));
        Assert.False(Playing("ButtonClickAudioSource"));
        Assert.False(Playing("OpenPanelAudioSource"));
        Engine.Click("PlayerInfoPanel/Content/ButtonClose");

        SoundEffectManager.Instance.isSoundEffectOn = true;
        Engine.Click("FarmHud/PlayerInfo/ButtonPhoto");
        // Turning the switch back on makes the same click play both sounds.
        Assert.True(Playing("ButtonClickAudioSource"));
        Assert.True(Playing("OpenPanelAudioSource"));
    }

    [Fact]
    public void AlertReusedFromThePoolShowsOnlyItsOwnButtonsAndCallbacks()
    {
        GameRun.Start();
        string called = "";
        AlertManager.Instance.ShowAlert("a", AlertType.OkCancel, () => called += "ok1", () => called += "cancel1");
        Engine.Step();
        GameObject alert = Engine.Find("AlertManager/AlertPanel");
        Engine.Click("AlertPanel/Content/ButtonCancel");
        Engine.Step();

        AlertManager.Instance.ShowAlert("b", AlertType.YesNo, () => called += "yes2", () => called += "no2");
        // The YesNo alert reuses the pooled panel and shows only the yes and no buttons.
        Assert.Same(alert, Engine.Find("AlertManager/AlertPanel"));
        Assert.Equal("b", Text("AlertPanel/Content/TextContent"));
        Assert.Null(Engine.Find("AlertPanel/Content/ButtonOK2"));
        Assert.Null(Engine.Find("AlertPanel/Content/ButtonCancel"));
        Assert.NotNull(Engine.Find("AlertPanel/Content/ButtonYes"));
        Engine.Click("AlertPanel/Content/ButtonNo");
        Engine.Step();

        AlertManager.Instance.ShowAlert("c");
        Assert.Same(alert, Engine.Find("AlertManager/AlertPanel"));
        Assert.Null(Engine.Find("AlertPanel/Content/ButtonYes"));
        Assert.Null(Engine.Find("AlertPanel/Content/ButtonNo"));
        Engine.Click("AlertPanel/Content/ButtonOK");
        // Only cancel1 and no2 ran, so the reused panel kept no earlier callback, and the plain OK
        // added nothing.
        Assert.Equal("cancel1no2", called);
        Assert.False(alert.activeSelf);
    }
}
