using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Time, number and list helpers. Times are Unix seconds read in local time.
/// </summary>
public class StaticFunction
{
    private static StaticFunction instance;
    public static StaticFunction Instance {
        get
        {
            if (instance == null)
                instance = new StaticFunction();
            return instance;
        }
    }

    static readonly DateTime unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    StaticFunction()
    {
    }

    public int ConvertDateTimeToInt(DateTime time)
    {
        return (int)(time.ToUniversalTime() - unixStart).TotalSeconds;
    }

    public DateTime ConvertIntToDateTime(int time)
    {
        return unixStart.AddSeconds(time).ToLocalTime();
    }

    /// <summary>
    /// Unix milliseconds, as the analytics SDK takes them.
    /// </summary>
    public long ConvertDateTimeToLong(DateTime time)
    {
        return (long)(time.ToUniversalTime() - unixStart).TotalMilliseconds;
    }

    /// <summary>
    /// 999 stays "999"; 1000 and more show in thousands with up to two decimals, 12345 as "12.34K".
    /// </summary>
    public string ConvertFloatToKString(float value)
    {
        if (value < 1000)
            return FormatFloatDot2(value).ToString();
        return FormatFloatDot2(value / 1000) + "K";
    }

    /// <summary>
    /// Cut (not rounded) to one decimal: 1.29 gives 1.2. NaN and infinity stay as they are.
    /// </summary>
    public float FormatFloatDot1(float value)
    {
        if (float.IsNaN(value) || float.IsInfinity(value))
            return value;
        return (float)(Math.Truncate((decimal)value * 10) / 10);
    }

    /// <summary>
    /// Cut (not rounded) to two decimals: 1.239 gives 1.23. NaN and infinity stay as they are.
    /// </summary>
    public float FormatFloatDot2(float value)
    {
        if (float.IsNaN(value) || float.IsInfinity(value))
            return value;
        return (float)(Math.Truncate((decimal)value * 100) / 100);
    }

    /// <summary>
    /// "[1,2,3]" or "1,2,3" gives 1, 2, 3; empty pieces are skipped.
    /// </summary>
    public List<int> getListIntFromString(string str)
    {
        List<int> list = new List<int>();
        string[] pieces = str.Trim().TrimStart('[').TrimEnd(']').Split(',');
        for (int i = 0; i < pieces.Length; i++)
        {
            string piece = pieces[i].Trim();
            if (piece != "")
                list.Add(int.Parse(piece));
        }
        return list;
    }

    public JsonData GetJsonDataArrayFromList(List<int> list)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Array);
        for (int i = 0; i < list.Count; i++)
        {
            data.Add(list[i]);
        }
        return data;
    }

    /// <summary>
    /// 11, 16, 17 gives "11,16,17"; a null list gives "".
    /// </summary>
    public string JoinListWithChar(List<int> list, char separator = ',')
    {
        if (list == null)
            return "";
        return string.Join(separator.ToString(), list);
    }

    /// <summary>
    /// Seconds as "hh:mm:ss": 3725 gives "01:02:05"; below zero shows "00:00:00".
    /// </summary>
    public string GetRemainTimeString(int seconds)
    {
        if (seconds < 0)
            seconds = 0;
        return (seconds / 3600).ToString("00") + ":" + (seconds % 3600 / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
    }

    /// <summary>
    /// Seconds as "mm:ss" (a crop's time left): 125 gives "02:05", 3725 gives "62:05"; below zero
    /// shows "00:00".
    /// </summary>
    public string GetRemainTimeString2(int seconds)
    {
        if (seconds < 0)
            seconds = 0;
        return (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
    }
}
