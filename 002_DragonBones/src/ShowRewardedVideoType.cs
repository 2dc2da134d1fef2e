/// <summary>
/// Reasons for showing a rewarded video, numbered from 0 for the main game.
/// </summary>
public enum ShowRewardedVideoType
{
    None = 0,
    GetStageReward = 1,
    Revive = 2,
    AddVitality = 3,
    OpenBox = 4,
    ChangePlaneModelColor = 5,
    RedEnvelope = 6,
    ResetStage = 7,

    /// <summary>
    /// Farm-related reasons start at 10001 so they stay clear of the first block.
    /// </summary>
    Gather_Crops = 10001,
    Add_Diamond = 10002,
    Task_Panel_Add_Diamond = 10003,
    Unlock_FarmLand = 10004,
    Daily_Reward = 10005,
    Lottery = 10006,
    Task_Bar_Add_Diamond = 10007,
    Main_Panel_WatchVideo = 10008,
    Random_Red_Envelope = 10009
}
