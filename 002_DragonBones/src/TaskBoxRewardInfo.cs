/*
 * Serializable task box reward state: progress toward the needed count and whether the reward was
 * collected.
 */
using System;
using UnityEngine;

[Serializable]
public class TaskBoxRewardInfo
{
	public int taskID;
	public string taskDec = "";
	public int taskNeedItemID;
	public int taskNeedItemCount;
	public int taskCurrentItemCount;
	public int taskRewardItemID;
	public int taskRewardItemCount;
	public bool isTaskRewardGeted = false;
}
