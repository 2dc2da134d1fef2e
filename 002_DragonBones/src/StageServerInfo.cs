/*
 * Holds stage data: the reward lists for a stage and the ordered steps, each with its event list.
 * Every list is created empty in its constructor, so a new object never holds a null list.
 */
using System.Collections.Generic;

//---------------------------关卡信息----------------------------
public class StageServerInfo
{
    public int stageID = 1;
    public int level = 1;
    // 通关奖励
    public List<RewardInfo> rewardList;
    // 额外奖励
    public List<RewardInfo> additionalRewardList;
    // 击杀boss的赏金(金币数值)
    public int missionAward;
    public string remark = "";

    public StageServerInfo()
    {
        rewardList = new List<RewardInfo>();
        additionalRewardList = new List<RewardInfo>();
    }
}

//---------------------------步骤信息----------------------------
public class StageStepInfo : System.IComparable<StageStepInfo>
{
    public int stageID = 1;
    public int stepID = 1;
    // 发生事件
    public List<StageProcessEventInfo> eventList;

    public StageStepInfo()
    {
        eventList = new List<StageProcessEventInfo>();
    }

    /// <summary>
    /// Orders steps by stepID alone, from smallest to largest. stageID is ignored, so steps from
    /// different stages that share a stepID compare as equal.
    /// </summary>
    public int CompareTo(StageStepInfo other)
    {
        if (this.stepID < other.stepID)
        {
            return -1;
        }
        else if (this.stepID == other.stepID)
        {
            return 0;
        }
        return 1;
    }
}
