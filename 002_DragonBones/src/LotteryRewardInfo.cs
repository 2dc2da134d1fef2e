/*
 * Serializable description of one lottery reward: ids, item count and names.
 */
using System;
using UnityEngine;

[Serializable]
public class LotteryRewardInfo
{
    public int rewardID;
    public int rewardItemID;
    public float rewardItemCount;
    public string rewardName = "";
    public string prizeID = "";
}
