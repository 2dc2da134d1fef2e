/*
 * Launches a game run and checks that the main screen shows the in-test server user's values.
 * These are income, the prop 200 count and the level on the HUD, a lock sprite on each of the 18
 * farm lands whose prop (230 + index) is missing, and the first of today's tasks on the task bar.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MainScreenTests
{
    static string Text(string path)
    {
        return Engine.Find(path).GetComponent<TMPro.TMP_Text>().text;
    }

    [Fact]
    public void StartReachesTheMainScreenWithTheServersValues()
    {
        GameRun.Start();
        Engine.Step();
        GameServer.User user = GameRun.User;

        Assert.NotNull(Engine.Find("BasePanelContainer/MainPanel"));
        Assert.Equal(StaticFunction.Instance.ConvertFloatToKString((float)user.income), Text("FarmHud/RedEnvelope/TextRedEnvelopeCount"));
        Assert.Equal(user.PropCount(200).ToString(), Text("FarmHud/Diamond/TextDiamondCount"));
        Assert.Equal("LV." + user.level, Text("FarmHud/PlayerInfo/TextLevel"));

        for (int i = 0; i < 18; i++)
        {
            bool locked = Engine.Find("FarmLand" + i + "/FarmLandLockedSprite") != null;
            // Land i is locked exactly when the user holds none of prop 230 + i.
            Assert.Equal(user.PropCount(230 + i) == 0, locked);
        }

        // The task list depends on the day of the month: odd days use day1TaskIDList, even days
        // day2TaskIDList.
        List<int> today = System.DateTime.Now.Day % 2 == 1 ? UIDataManager.Instance.day1TaskIDList : UIDataManager.Instance.day2TaskIDList;
        string dec = DataManager.Instance.taskInfoDic[today[0]].taskDec.Replace("%C", "<color=#CB3601>").Replace("%E", "</color>");
        Assert.Equal(dec, Text("TaskBar/Content/TextTaskDec"));
    }
}
