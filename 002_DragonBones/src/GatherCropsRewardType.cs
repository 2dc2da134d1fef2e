/// <summary>
/// Rewards for gathering crops: a red envelope, diamonds or experience.
/// </summary>
public enum GatherCropsRewardType
{
    RedEnvelope = 0,
    Diamond = 1,
    Exp = 2
}
