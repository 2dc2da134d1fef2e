/// <summary>
/// Message ids for game and UI events, split into numeric ranges by area. Every value is written
/// out by hand and the blocks do not appear in number order in the source, so a new member must
/// take a number that no existing member uses. If two names share a number, C# treats them as equal
/// and a switch could not tell them apart. The first block, 0 to 23, covers game state, server
/// request results, ad closing and refresh events.
/// </summary>
public enum QMsgType
{
    GamePause = 0,
    GameResume = 1,
    GenerateTank = 2,
    ClearTank = 3,
    ClearAllTank = 4,
    RequestGameInfoSuccess = 5,
    NetworkTimeOut = 6,
    RefreshVitality = 7,
    RequestAddPropSuccess = 8,
    RequestAddVitalitySuccess = 9,
    RequestSingleBattleListSuccess = 10,
    WeiXinBindSuccess = 11,
    RewardedVideoClosed = 12,
    InterstitialAdClosed = 13,
    RequestProfitTaskDetailSuccess = 14,
    RefreshMoney = 15,
    NativeAD_Load_Complete = 16,
    RequestTaskDetailSuccess = 17,
    RequestCostPropSuccess = 18,
    RequestTaskGainSuccess = 19,
    RequestWithDrawRecordSuccess = 20,
    RefreshUserInfo = 21,
    LaterRefreshUserInfo = 22,
    RequestLotteryResultSuccess = 23,

    /// <summary>
    /// The 10001 block holds messages for the fight info, main and question panels.
    /// </summary>
    FightInfoPanel_RefreshAll = 10001,
    FightInfoPanel_RefreshLife = 10002,
    FightInfoPanel_ShowBossLife = 10003,
    FightInfoPanel_RefreshBossLife = 10004,
    FightInfoPanel_HideBossLife = 10005,
    FightInfoPanel_UpdateVideoNum = 10006,
    FightInfoPanel_RefreshEnvelope = 10007,
    MainPanel_SetSelectedStageIndex = 10008,
    MainPanel_UpdateGold = 10009,
    MainPanel_UpdateSingState = 10010,
    MainPanel_SetSubscribe = 10011,
    MainPanel_UpdateTargetState = 10012,
    MainPanel_UpdateTaskState = 10013,
    MainPanel_OnClickWithdraw = 10014,
    MainPanel_UpdateHeadIcon = 10015,
    MainPanel_OnButtonStartClick = 10016,
    QuestionPanel_GotoNextQuestion = 10017,
    QuestionPanel_ResetContinueCorrectCount = 10018,
    QuestionPanel_Resume = 10019,
    QuestionPanel_RefreshRedEnvelope = 10020,
    QuestionPanel_OpenCorrectPanel = 10021,

    /// <summary>
    /// The 100 block holds messages for prize information.
    /// </summary>
    prizeInfo = 100,
    prizewinning = 101,
    prizeInfo_gain = 102,
    prizeInfo_list = 103,

    /// <summary>
    /// The 200 block holds messages for task lists, task details, sign-in and gains.
    /// </summary>
    task_list = 200,
    task_detail = 201,
    sign_list = 202,
    task_gain = 203,

    /// <summary>
    /// The 300 block holds messages for user props and their costs.
    /// </summary>
    user_prop = 300,
    user_cost = 301,
    user_costPropInfo = 302,

    /// <summary>
    /// The 400 block holds messages for withdrawal lists, creation and lookup.
    /// </summary>
    withdraw_withdrawDayList = 400,
    withdraw_create = 401,
    findWithdraw = 402,

    /// <summary>
    /// The 100001 block holds farm messages: planting, gathering, land unlocks, task bar, guide
    /// steps and hand or water animations.
    /// </summary>
    Farm_Close_PlantCropsPanel = 100001,
    Farm_Plant_Crop = 100002,
    Farm_FarmLand_Selected = 100003,
    Farm_Gather_Crop = 100004,
    Farm_Accelerate_FarmLand_Selected = 100005,
    Farm_Close_AccelerateCropsPanel = 100006,
    Farm_Refresh_PlantCropsPanelRender = 100007,
    Farm_Unlock_FarmLand = 100008,
    Farm_Close_TaskPanel = 100009,
    Farm__UpLevel_Unlock_FarmLand = 100010,
    Farm_Close_TaskBar = 100011,
    Farm_Open_TaskBar = 100012,
    Farm_Goto_Next_Guide_Step = 100013,
    Farm_Newbie_Guide_Get_Hand_Position = 100014,
    Farm_Newbie_Guide_Show_Hand = 100015,
    Farm_Reset_FarmLand_Sleep_Armature = 100016,
    Farm_Reset_FarmLand_Crops_Animation = 100017,
    Farm_FarmLand_Show_Hand = 100018,
    Farm_FarmLand_Hide_Hand = 100019,
    Farm_FarmLand_Show_Water_Animation = 100020,
    Farm_FarmLand_Hide_Water_Animation = 100021
}
