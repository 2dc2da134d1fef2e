/*
 * Serializable crop entry whose sort order puts crops that can still be planted today ahead of
 * used-up ones.
 */
using System;
using UnityEngine;

[Serializable]
public class CropRenderInfo : IComparable<CropRenderInfo>
{
    public int cropID;
    public int dailyRemainPlantTimes = 10;

    /// <summary>
    /// Crops with dailyRemainPlantTimes above 0 come first, then those at 0 or below, and cropID
    /// rises inside each group. Example: {id 5, 2 left}, {id 3, 0 left}, {id 4, 1 left} sort as 4,
    /// 5, 3.
    /// </summary>
    public int CompareTo(CropRenderInfo other)
    {
        if (dailyRemainPlantTimes <= 0)
        {
            if (other.dailyRemainPlantTimes <= 0)
            {
                if (cropID > other.cropID)
                {
                    return 1;
                }
                else if (cropID == other.cropID)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if (other.dailyRemainPlantTimes <= 0)
            {
                return -1;
            }
            else
            {
                if (cropID > other.cropID)
                {
                    return 1;
                }
                else if (cropID == other.cropID)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }
    }
}
