/*
 * Serializable task state holding the server row id, progress counts, reward, and status flags. It
 * sorts so that uncollected tasks list first. The row renderer sends id for gain requests and
 * taskID for reset requests and prop choices.
 */
using System;
using UnityEngine;

[Serializable]
public class TaskInfo : IComparable<TaskInfo>
{
	public int id;
	public int taskType;
	public int taskID;
	public string taskDec = "";
	public int taskNeedItemID;
	public int taskNeedItemCount;
	public int taskCurrentItemCount;
	public int taskRewardItemID;
	public float taskRewardItemCount;
	public bool isTaskRewardGeted=false;
	public bool isTaskFinished = false;
	public bool isHidden;

	/// <summary>
	/// Sort keys in order: tasks whose reward is not yet collected (isTaskRewardGeted false) come
	/// first, then finished before unfinished, then taskID ascending.
	/// </summary>
	public int CompareTo(TaskInfo other)
    {
        if (isTaskRewardGeted)
        {
            if (other.isTaskRewardGeted)
            {
                if (isTaskFinished && !other.isTaskFinished)
                {
                    return -1;
                }
                else if (!isTaskFinished && other.isTaskFinished)
                {
                    return 1;
                }

                // Reached only when both tasks have the same isTaskFinished value.
                if (taskID > other.taskID)
                {
                    return 1;
                }
                else if (taskID == other.taskID)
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
                // A collected task sorts after any uncollected one, whatever either task's
                // finished state.
                return 1;
            }
        }
        else
        {
            if (other.isTaskRewardGeted)
            {
                return -1;
            }
            else
            {
                // Example: uncollected finished 12045, uncollected unfinished 12043 and collected
                // finished 12044 sort as 12045, 12043, 12044.
                if (isTaskFinished && !other.isTaskFinished)
                {
                    return -1;
                }
                else if (!isTaskFinished && other.isTaskFinished)
                {
                    return 1;
                }

                // Equal taskIDs with equal flags return 0, so their relative order depends on the
                // sort used.
                if (taskID > other.taskID)
                {
                    return 1;
                }
                else if (taskID == other.taskID)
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
