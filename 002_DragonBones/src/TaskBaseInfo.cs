/*
 * Serializable task definition: type, id, description, needed item and reward item.
 */
using System;
using UnityEngine;

[Serializable]
public class TaskBaseInfo
{
    public int taskType;
    public int taskID;
    public string taskDec = "";
    public int taskNeedItemID;
    public int taskNeedItemCount;
    public int taskRewardItemID;
    public float taskRewardItemCount;
}
