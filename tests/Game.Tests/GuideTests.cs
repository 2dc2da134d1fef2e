/*
 * Walks the newbie guide from a first start through all eight dialog steps, pressing the guide's
 * hand button at each and checking what that step did, then restarts on the same device to show
 * the guide does not return. NewbieGuideStep finds the current step by matching the shown dialog
 * text against the controller's step list, so steps are told apart by their text.
 */
using UnityEngine;
using Xunit;

public class GuideTests
{
    static string Text(string path)
    {
        return Engine.Find(path).GetComponent<TMPro.TMP_Text>().text;
    }

    static void PressHand()
    {
        Engine.Click("NewbieGuidePanel/HandButton");
        Engine.Settle();
    }

    [Fact]
    public void TheGuidePlantsGathersAndLeadsToTheWeChatBindOnAFirstStartOnly()
    {
        GameRun.Start(guide: true);
        Engine.Step();
        GameServer.User user = GameRun.User;
        double income = user.income;
        int corn = user.PropCount(101);

        Assert.True(UIDataManager.Instance.isInNewbieGuide);
        Assert.Equal(1, NewbieGuideStep());
        // Step 1 has no hand and is dismissed through the full-screen mask instead.
        Assert.Null(Engine.Find("NewbieGuidePanel/Hand"));
        Engine.Click("NewbieGuidePanel/ButtonMask");

        Assert.Equal(2, NewbieGuideStep());
        PressHand();
        Assert.NotNull(Engine.Find("PlantCropsPanel"));

        Assert.Equal(3, NewbieGuideStep());
        PressHand();
        // The guided planting ripens within a second, yet it writes no remark to prop 230 and
        // spends no seed.
        Engine.Advance(1);
        Assert.NotNull(Engine.Find("FarmLand0/CropSpriteContainer/CropSprite1_2"));
        Assert.Equal("", user.props[230].remark);
        Assert.Equal(corn, user.PropCount(101));

        Assert.Equal(4, NewbieGuideStep());
        PressHand();
        // The guided gather pays a fixed 3000 into income and clears the crop sprite.
        Assert.Equal("x3000", Text("GatherCropsSuccessPanel/Content/TextRedEnvelopeCount"));
        Assert.Equal(income + 3000, user.income);
        Assert.Null(Engine.Find("FarmLand0/CropSpriteContainer/CropSprite1_2"));

        Engine.Advance(1);
        Assert.Equal(5, NewbieGuideStep());
        Assert.NotNull(Engine.Find("NewbieGuidePanel/Hand"));
        PressHand();
        Assert.Null(Engine.Find("GatherCropsSuccessPanel"));

        Assert.Equal(6, NewbieGuideStep());
        PressHand();
        Assert.NotNull(Engine.Find("GetCashPanel"));

        Assert.Equal(7, NewbieGuideStep());
        Assert.NotNull(Engine.Find("NewbieGuidePanel/Hand"));
        // The user has no openId before step 7; pressing the hand binds one, and the panel label
        // changes.
        Assert.Equal("", user.openId ?? "");
        PressHand();
        Assert.NotEqual("", user.openId ?? "");
        Assert.Equal("您已绑定提现微信", Text("GetCashPanel/Content/TextBindWeiXin"));

        Assert.Equal(8, NewbieGuideStep());
        PressHand();
        Assert.False(UIDataManager.Instance.isInNewbieGuide);
        Assert.Null(Engine.Find("NewbieGuidePanel"));

        // A second start with the guide requested skips it on a known device, and the player photo
        // sprite is loaded.
        GameRun.Start(keepDevice: true, guide: true);
        Engine.Step();
        Assert.False(UIDataManager.Instance.isInNewbieGuide);
        Assert.Null(Engine.Find("NewbieGuidePanel"));
        Assert.NotNull(Engine.Find("Photo/mask/ImagePhoto").GetComponent<UnityEngine.UI.Image>().sprite);
    }

    /// <summary>
    /// Returns the 1-based index of the step whose text is shown, or 0 when none matches, since
    /// FindIndex gives -1.
    /// </summary>
    static int NewbieGuideStep()
    {
        string text = Text("NewbieGuidePanel/Dialog/TextDialog");
        NewbieGuidePanelController guide = Engine.Find("NewbieGuidePanel").GetComponent<NewbieGuidePanelController>();
        return guide.stepInfoList.FindIndex(s => s.dialogContent == text) + 1;
    }
}
