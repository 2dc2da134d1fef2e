/// <summary>
/// Rewards for watching a video: a red envelope, diamonds or a farmland unlock.
/// </summary>
public enum WatchVideoGetRewardType
{
    GetRedEnvelope = 0,
    GetDiamond = 1,
    UnlockFarmLand = 2
}
