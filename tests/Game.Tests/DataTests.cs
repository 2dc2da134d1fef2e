/*
 * xUnit checks of the data tables, StaticFunction's time and list helpers, and PlayerInfo's
 * vitality refill. The tests that read the DataManager or PlayerInfo singletons call GameRun.Clear
 * first so they do not start from state left by another test.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class DataTests
{
    [Fact]
    public void InitLoadsCropAndExpTables()
    {
        GameRun.Clear();
        DataManager.Instance.Init();

        CropInfo corn = DataManager.Instance.GetCropInfo(1);
        Assert.Equal(12015, corn.taskID);
        Assert.Equal(101, corn.taskItemID);
        Assert.Equal(12029, DataManager.Instance.GetCropInfo(15).taskID);
        Assert.Equal(50, DataManager.Instance.GetExpByLevel(1));
        // A level as high as 999 is still expected to return a value, 100000, rather than fail.
        Assert.Equal(100000, DataManager.Instance.GetExpByLevel(999));
    }

    [Fact]
    public void TimeConversionsRoundTripAndFormat()
    {
        // The time has no milliseconds, so a whole-second conversion is expected to give it back
        // exactly, and the long form is expected to be the same instant in milliseconds (seconds
        // times 1000).
        DateTime now = new DateTime(2026, 12, 14, 10, 30, 15, DateTimeKind.Local);
        int seconds = StaticFunction.Instance.ConvertDateTimeToInt(now);
        Assert.Equal(now, StaticFunction.Instance.ConvertIntToDateTime(seconds));
        Assert.Equal((long)seconds * 1000, StaticFunction.Instance.ConvertDateTimeToLong(now));

        // 3725 seconds is 1 hour, 2 minutes and 5 seconds; a negative remainder is expected to
        // show as zero; the second format has only minutes and seconds, so 125 gives 02:05.
        Assert.Equal("01:02:05", StaticFunction.Instance.GetRemainTimeString(3725));
        Assert.Equal("00:00:00", StaticFunction.Instance.GetRemainTimeString(-4));
        Assert.Equal("02:05", StaticFunction.Instance.GetRemainTimeString2(125));
    }

    [Fact]
    public void ListsParseAndJoin()
    {
        Assert.Equal(new List<int> { 16, 17 }, StaticFunction.Instance.getListIntFromString("[16,17]"));
        Assert.Equal(new List<int> { 12015, 12030 }, StaticFunction.Instance.getListIntFromString("12015, 12030"));
        Assert.Equal("11,16,17", StaticFunction.Instance.JoinListWithChar(new List<int> { 11, 16, 17 }));
        Assert.Equal("[1,2]", StaticFunction.Instance.GetJsonDataArrayFromList(new List<int> { 1, 2 }).ToJson());
    }

    [Fact]
    public void VitalityRefillsByIntervalUpToMax()
    {
        GameRun.Clear();
        PlayerInfo player = PlayerInfo.Instance;
        int now = StaticFunction.Instance.ConvertDateTimeToInt(DateTime.Now);
        // With an interval of 5 and 11 minutes since the last refill, two whole intervals have
        // passed, so vitality goes from 10 to 12; 500 minutes would add 100 and is expected to
        // stop at maxVitality.
        player.addVitalityInterval = 5;
        player.vitality = 10;
        player.lastAddVitlityTime = now - 11 * 60;
        player.CalculateVitality();
        Assert.Equal(12, player.vitality);

        player.lastAddVitlityTime = now - 500 * 60;
        player.CalculateVitality();
        Assert.Equal(player.maxVitality, player.vitality);
    }
}
