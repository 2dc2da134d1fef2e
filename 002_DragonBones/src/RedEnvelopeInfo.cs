using System.Collections.Generic;

/// <summary>
/// The current red-envelope (profit) task and the rewards it gives.
/// </summary>
public class RedEnvelopeInfo
{
    public int redEnvelopeInfoID;
    public List<RewardInfo> rewardList = new List<RewardInfo>();
}
