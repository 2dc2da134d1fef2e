/*
 * Serializable settings for one crop; the accelerate panel reads matureTime from it to work out
 * remaining growth time.
 */
using System;
using UnityEngine;

[Serializable]
public class CropInfo
{
    public int cropID;
    public int taskID;
    public string cropName = "小麦";
    public int matureTime = 15;
    public int maxRewardCount = 1500;
    public int dailyMaxPlantTimes = 10;
    public int completeNeedDiamond = 20;
    public int taskItemID = 101;
}
