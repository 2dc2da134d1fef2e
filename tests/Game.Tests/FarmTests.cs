/*
 * Plays the farm scene end to end through the Engine and GameRun harness. Each test starts a fresh
 * game, clicks plots and panel buttons by hierarchy path, and then checks both the rendered
 * objects and the server user's prop records. Engine.Settle follows every click that sends a
 * request, so the reply has been applied before the asserts; Engine.Step only moves one frame.
 * SetCrop writes straight into FarmLandManager's plot list and backdates the plant time, so growth
 * and gathering can be tested without waiting.
 */
using LitJson;
using UnityEngine;
using Xunit;

public class FarmTests
{
    /// <summary>
    /// Reads a TextMeshPro label by hierarchy path. A missing object makes Find return null and the
    /// GetComponent call throw, so a wrong path fails loudly instead of comparing against null.
    /// </summary>
    static string Text(string path)
    {
        return Engine.Find(path).GetComponent<TMPro.TMP_Text>().text;
    }

    /// <summary>
    /// Opens the plot's plant panel and picks the first crop entry, settling after each click so
    /// the panel is open and the plant request has been answered. The accelerate popup that
    /// planting opens is left open for the caller.
    /// </summary>
    static void Plant(string plot)
    {
        Engine.Click(plot);
        Engine.Settle();
        Engine.Click("PlantCropsPanel/Content/ScrollContent/Crop0");
        Engine.Settle();
    }

    /// <summary>
    /// Sets the crop on the client side only and moves its plant time back by elapsed units of
    /// ConvertDateTimeToInt. The following frame step lets the plot recompute its state and sprite.
    /// Elapsed 0 is a fresh crop that still occupies the plot; crop 1 at 100 is ripe.
    /// </summary>
    static void SetCrop(int plot, int cropID, int elapsed)
    {
        FarmLandInfo info = FarmLandManager.Instance.farmLandInfoList[plot];
        info.cropID = cropID;
        info.cropPlantTime = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now) - elapsed;
        Engine.Step();
    }

    [Fact]
    public void PlantingCropOneOnAnEmptyPlotSeedsItAndSavesItOnTheServer()
    {
        GameRun.Start();
        // Stock of prop 101 before planting; one planting must lower it by exactly one, which the
        // panel's remaining label must also show.
        int before = GameRun.User.PropCount(101);

        Engine.Click("FarmLand0");
        Engine.Settle();
        Assert.Equal("玉米", Text("PlantCropsPanel/Content/ScrollContent/Crop0/TextName"));
        Engine.Click("PlantCropsPanel/Content/ScrollContent/Crop0");
        Engine.Settle();

        Assert.NotNull(Engine.Find("FarmLand0/CropSpriteContainer/CropSprite1_0"));
        Assert.NotNull(Engine.Find("PopupPanelContainer/AccelerateCropsPanel"));
        // Plot 0's state lives on the server as a JSON remark on prop 230; plot i uses prop 230 +
        // i.
        JsonData remark = JsonMapper.ToObject(GameRun.User.props[230].remark);
        Assert.Equal(1, (int)remark["cropID"]);
        Assert.Equal((int)CropState.Seed, (int)remark["cropState"]);
        Assert.Equal(before - 1, GameRun.User.PropCount(101));
        Assert.Equal("剩余" + (before - 1) + "次", Text("PlantCropsPanel/Content/ScrollContent/Crop0/TextRemainTimes"));
    }

    [Fact]
    public void AccelerateRipensForTwentyDiamondsAndOffersTheDiamondVideoWithFewer()
    {
        GameRun.Start();
        // Balance of prop 200, shown on the HUD diamond label; accelerating costs 20.
        int diamonds = GameRun.User.PropCount(200);
        Plant("FarmLand0");
        Engine.Click("AccelerateCropsPanel/Content/ButtonAccelerate");
        Engine.Settle();

        // The sprite suffix is the crop state minus one, so _2 is the ripe sprite and _0 the seed
        // one.
        Assert.NotNull(Engine.Find("FarmLand0/CropSpriteContainer/CropSprite1_2"));
        Assert.NotNull(Engine.Find("FarmLand0/ImageCanGather"));
        Assert.Null(Engine.Find("AccelerateCropsPanel"));
        Assert.Equal(diamonds - 20, GameRun.User.PropCount(200));
        Assert.Equal((diamonds - 20).ToString(), Text("FarmHud/Diamond/TextDiamondCount"));

        // Leaves the balance one short of the price and restarts on the same device so the client
        // reloads the lowered count.
        GameRun.User.props[200].num = 19;
        GameRun.Start(keepDevice: true);
        Plant("FarmLand1");
        Engine.Click("AccelerateCropsPanel/Content/ButtonAccelerate");
        Engine.Settle();

        // Short of 20, the button opens the video panel's Item2 instead, the crop stays a seed and
        // the balance is untouched.
        Assert.NotNull(Engine.Find("WatchVideoGetRewardPanel/Content/Item2"));
        Assert.NotNull(Engine.Find("FarmLand1/CropSpriteContainer/CropSprite1_0"));
        Assert.Equal(19, GameRun.User.PropCount(200));
    }

    [Fact]
    public void GatheringARipePlotPaysGoldAndExpAndEmptiesIt()
    {
        GameRun.Start();
        Plant("FarmLand0");
        Engine.Click("AccelerateCropsPanel/Content/ButtonAccelerate");
        Engine.Click("PlantCropsPanel/Content/ButtonClose");
        Engine.Settle();
        double income = GameRun.User.income;

        Engine.Click("FarmLand0");
        Engine.Step();
        Engine.Click("GatherCropsPanel/Content/ButtonGet");
        Engine.Settle();

        // The gold paid for a gather varies between 2 and 19, so it is read back from income and
        // reused for the label and fly-text checks.
        int gain = (int)(GameRun.User.income - income);
        Assert.InRange(gain, 2, 19);
        Assert.Equal(5, GameRun.User.PropCount(1));
        Assert.Equal(0, (int)JsonMapper.ToObject(GameRun.User.props[230].remark)["cropID"]);
        Assert.Null(Engine.Find("FarmLand0/ImageCanGather"));
        // Gathering removes the crop sprites outright; hiding them would leave childCount above
        // zero.
        Assert.Equal(0, Engine.Find("FarmLand0/CropSpriteContainer").transform.childCount);
        Assert.Equal("x" + gain, Text("GatherCropsSuccessPanel/Content/TextRedEnvelopeCount"));

        Engine.Click("GatherCropsSuccessPanel/Content/ButtonClose");
        // Two seconds after closing the success panel the fly text shows the same gain while the
        // fly icon is already gone.
        Engine.Advance(2);
        Assert.Equal("+" + gain, Text("FlyIconContainer/FlyText"));
        Assert.Null(Engine.Find("FlyIconContainer/FlyIcon"));

        // Both layers fade together; the pooled text grows again when it is shown next.
        GameObject fly = Engine.Find("FlyIconContainer/FlyText");
        // Three seconds on, the text is partly faded and its child layer FlyText1 carries exactly
        // the same alpha.
        Engine.Advance(3);
        float alpha = fly.GetComponent<TMPro.TMP_Text>().color.a;
        Assert.InRange(alpha, 0.01f, 0.99f);
        Assert.Equal(alpha, Engine.Find("FlyText/FlyText1").GetComponent<TMPro.TMP_Text>().color.a);
        // After the fade the object is deactivated but kept; the second gather below must bring
        // back this very reference.
        Engine.Advance(10);
        Assert.False(fly.activeSelf);
        Plant("FarmLand0");
        Engine.Click("AccelerateCropsPanel/Content/ButtonAccelerate");
        Engine.Click("PlantCropsPanel/Content/ButtonClose");
        Engine.Settle();
        Engine.Click("FarmLand0");
        Engine.Step();
        Engine.Click("GatherCropsPanel/Content/ButtonGet");
        Engine.Settle();
        Engine.Click("GatherCropsSuccessPanel/Content/ButtonClose");
        Engine.Advance(2);
        Assert.True(fly.activeSelf);
        Assert.True(fly.transform.localScale.x > 1);
        // The reused object starts again fully opaque.
        Assert.Equal(1, fly.GetComponent<TMPro.TMP_Text>().color.a);
    }

    [Fact]
    public void UnlockVideoOpensTheFirstLockedPlotAndLevelPlotsTellTheirLevel()
    {
        GameRun.Start();
        double income = GameRun.User.income;

        // FarmLand5 is locked; claiming the unlock video opens plot 3, the first locked one, not
        // the clicked plot. Props 233 and 235 follow the 230 + plot numbering, and 660 is paid
        // into income.
        Engine.Click("FarmLand5");
        Engine.Step();
        Engine.Click("WatchVideoGetRewardPanel/Content/ButtonGet");
        Engine.Settle();

        Assert.Equal(1, GameRun.User.PropCount(233));
        Assert.Equal(0, GameRun.User.PropCount(235));
        Assert.Equal(income + 660, GameRun.User.income);
        Assert.Null(Engine.Find("FarmLand3/FarmLandLockedSprite"));
        Assert.Equal("x660", Text("GatherCropsSuccessPanel/Content/TextRedEnvelopeCount"));

        // Plot 9 is gated by level, so clicking it only shows a tip naming level 6.
        Engine.Click("FarmLand9");
        Assert.Equal("玩家达到6级解锁！", Text("AlertManager/TipsPanel/Content/TextTips"));
    }

    [Fact]
    public void GrowthStateFollowsTheTimeSincePlanting()
    {
        GameRun.Start();
        int mature = DataManager.Instance.GetCropInfo(3).matureTime;
        // The ages bracket both thresholds: just under a third of matureTime is still Seed, a
        // third is Plant, two short of maturity is still Plant, and matureTime is Fruit. With
        // matureTime 300 the ages are 98, 100, 298 and 300.
        int[] elapsed = { mature / 3 - 2, mature / 3, mature - 2, mature };
        CropState[] states = { CropState.Seed, CropState.Plant, CropState.Plant, CropState.Fruit };

        for (int i = 0; i < elapsed.Length; i++)
        {
            SetCrop(0, 3, elapsed[i]);
            Assert.Equal(states[i], FarmLandManager.Instance.farmLandInfoList[0].cropState);
            Assert.NotNull(Engine.Find("FarmLand0/CropSpriteContainer/CropSprite3_" + ((int)states[i] - 1)));
        }
    }

    [Fact]
    public void LevelUpAtTheExpThresholdCarriesOverAndUnlocksPlotsAtSixNineAndTwelve()
    {
        GameRun.Start();
        // Rows are start level, start exp, expected level and expected exp after gathering one
        // ripe crop 1, which adds 5 exp. 194 becomes 199 with no level-up; 195 reaches 200 and
        // carries 0 into level 6; 358 and 578 pass 360 and 580 and carry 3.
        int[,] cases = { { 5, 194, 5, 199 }, { 5, 195, 6, 0 }, { 8, 358, 9, 3 }, { 11, 578, 12, 3 } };

        for (int c = 0; c < cases.GetLength(0); c++)
        {
            // Level and exp are set on both the server user and the client PlayerInfo so both
            // sides start from the same values.
            GameRun.User.level = cases[c, 0];
            GameRun.User.props[1].num = cases[c, 1];
            PlayerInfo.Instance.playerLevel = cases[c, 0];
            PlayerInfo.Instance.SetPropCount(1, cases[c, 1]);
            SetCrop(0, 1, 100);
            Engine.Click("FarmLand0");
            Engine.Step();
            Engine.Click("GatherCropsPanel/Content/ButtonGet");
            Engine.Settle();

            int level = cases[c, 2];
            Assert.Equal(level, GameRun.User.level);
            Assert.Equal(level, PlayerInfo.Instance.playerLevel);
            Assert.Equal(cases[c, 3], GameRun.User.PropCount(1));
            if (level != cases[c, 0])
            {
                Assert.Null(Engine.Find("LockSprite" + level));
                // Reaching level L unlocks plots L+3 to L+5, for example 9, 10 and 11 at level 6.
                for (int i = level + 3; i < level + 6; i++)
                {
                    Assert.Equal(1, GameRun.User.PropCount(230 + i));
                    Assert.Null(Engine.Find("FarmLand" + i + "/FarmLandLockedSprite"));
                }
            }
            Engine.Click("GatherCropsSuccessPanel/Content/ButtonClose");
        }
        // Plot 8 lies below every range the rows unlock (9 to 17), so it must still be locked.
        Assert.NotNull(Engine.Find("FarmLand8/FarmLandLockedSprite"));
    }

    [Fact]
    public void FirstBlankPlotAndTheHintHandsPlot()
    {
        GameRun.Start();
        FarmLandManager manager = FarmLandManager.Instance;
        // With every plot empty the first blank index is 0, and after about ten idle seconds the
        // hint hand appears there.
        Assert.Equal(0, manager.GetBlankFarmLandIndex());
        Engine.Advance(10.5f);
        Assert.NotNull(Engine.Find("FarmLand0/Hand"));

        // Plot 0 gets a fresh crop and plot 2 a ripe one: the first blank is now 1, yet the hand
        // moves to the ripe plot 2.
        SetCrop(0, 1, 0);
        SetCrop(2, 1, 100);
        Assert.Equal(1, manager.GetBlankFarmLandIndex());
        Engine.Advance(10.5f);
        Assert.NotNull(Engine.Find("FarmLand2/Hand"));
        Assert.Null(Engine.Find("FarmLand0/Hand"));

        SetCrop(1, 1, 0);
        SetCrop(2, 1, 0);
        // Once plots 0 to 2 are planted, no open plot is blank or gatherable, so both lookups
        // return -1.
        Assert.Equal(-1, manager.GetBlankFarmLandIndex());
        Assert.Equal(-1, manager.GetShowHandFarmLandIndex());
    }

    [Fact]
    public void GroundStaysWithinItsBounds()
    {
        GameRun.Start();
        GameObject ground = Engine.Find("Map/Ground");
        Transform container = GroundController.Instance.groundContainer;

        // Small drags move the container one to one. Large drags clamp x to the range -6 to 8 and
        // y to the range -2.5 to 2.5.
        Engine.Drag(ground, Vector2.zero, new Vector2(1, -1));
        Assert.Equal(new Vector3(1, -1, 0), container.position);
        Engine.Drag(ground, Vector2.zero, new Vector2(50, 50));
        Assert.Equal(new Vector3(8, 2.5f, 0), container.position);
        Engine.Drag(ground, Vector2.zero, new Vector2(-50, -50));
        Assert.Equal(new Vector3(-6, -2.5f, 0), container.position);

        // An auto-move target outside the bounds ends clamped at the same limits.
        GroundController.Instance.StartAutoMove(new Vector3(20, -20, 0));
        Engine.Advance(6);
        Assert.Equal(new Vector3(8, -2.5f, 0), container.position);
    }
}
