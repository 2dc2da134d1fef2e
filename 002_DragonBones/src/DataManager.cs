/*
 * Keeps the game's player progress and lookup tables in one lazily created singleton. Progress
 * values (times, flags, per-stage mission completion) are read from and written to PlayerPrefs
 * under fixed keys, and mission flags are stored as one LitJson string. The lookup tables are
 * built from JSON text assets fetched through XAssetResourceManager and turned into dictionaries
 * keyed by ID. Stages live in one flat list but are addressed as big stage and little stage, seven
 * little stages per big stage, with both numbers starting at 1. LoadStageMissionCompleteData must
 * run before GetBigStageInfoList or the mission methods, because they all index
 * stageMissionCompleteInfoList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// One group of seven little stages; isUnlock is set when any of its little stages is unlocked.
/// </summary>
public class BigStageInfo
{
    public bool isUnlock;
    public int stageIndex = 1;
    public List<LittleStageInfo> littleStageList;


    public BigStageInfo()
    {
        InitLittleStageArray();
    }
    /// <summary>
    /// stageIndex is set before the list is built so that every little stage gets the right
    /// big-stage number.
    /// </summary>
    public BigStageInfo(int stageIndex)
    {
        this.stageIndex = stageIndex;
        InitLittleStageArray();
    }

    /// <summary>
    /// Builds exactly seven entries numbered 1 to 7, each tagged with this group's stageIndex and
    /// holding its own fresh, empty mission info.
    /// </summary>
    void InitLittleStageArray ()
    {
        littleStageList = new List<LittleStageInfo>();
        for (int i = 0; i < 7; i++)
        {
            LittleStageInfo info = new LittleStageInfo(stageIndex, i + 1);
            littleStageList.Add(info);
        }
    }

    /// <summary>
    /// littleStageIndex starts at 1, so only values from 1 to 7 are valid; 0 or 8 throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void UnlockLittleStage (int littleStageIndex)
    {
        littleStageList[littleStageIndex - 1].isUnlock = true;
    }

    public LittleStageInfo GetLittleStage (int littleStageIndex)
    {
        return littleStageList[littleStageIndex - 1];
    }
}

public class DataManager
{
    /// <summary>
    /// 105 stages make 15 big stages of 7 each in GetBigStageInfoList.
    /// </summary>
    public const int MAX_STAGE_INDEX = 105;
    public string appVersion = "1.0.0";
    /// <summary>
    /// A count of unlocked stages in flat order: a value of 9 unlocks flat stages 0 to 8.
    /// </summary>
    public int currentUnLockStageIndex = 1;
    public int lastFinishStageIndex;
    public int maxStageCount = MAX_STAGE_INDEX;
    public bool allStageClear;
    public List<BigStageInfo> bigStageList;
    public List<StageMissionCompleteInfo> stageMissionCompleteInfoList;
    /// <summary>
    /// This and the other JSON-backed dictionaries stay null until their Load method runs, and
    /// their Get methods throw until then.
    /// </summary>
    Dictionary<int, DialogInfo> dialogInfoDic;
    string dialogJsonDir = "Json/Dialog.json";
    Dictionary<int, StageBaseInfo> stageBaseInfoDic;
    string stageBaseInfoJsonDir = "Json/StageBaseInfo.json";
    public Dictionary<int, StageServerInfo> stageServerInfoDic;
    Dictionary<int, RoleInfo> roleInfoDic;
    string roleJsonDir = "Json/Role.json";
    public List<QuestionInfo> questionInfoList;
    string questionJsonDir = "Json/QuestionData.json";
    Dictionary<int, StageProcessInfo> stageProcessInfoDic;
    string stageProcessInfoJsonDir = "Json/StageProcess.json";
    Dictionary<int, CropInfo> cropInfoDic;
    string cropJsonDir = "Json/Crop.json";

    public Dictionary<int, TaskBaseInfo> taskBaseInfoDic;
    public Dictionary<int, TaskInfo> taskInfoDic;

    public List<GetCashRecordInfo> getCashRecordInfoList;

    public Dictionary<int, LevelExpInfo> levelExpInfoDic;
    string levelExpJsonDir = "Json/Exp.json";

    public Dictionary<string, LotteryRewardInfo> lotteryRewardInfoDic;

    public RedEnvelopeInfo currentRedEnvelopeInfo;

    /// <summary>
    /// These times hold whatever integer StaticFunction.ConvertDateTimeToInt returns for a
    /// DateTime.
    /// </summary>
    public int lastFightTime;
    public int lastResetProfitTaskTime;
    public int lookedServiceAndPolicyFlag;

    private static DataManager instance;
    /// <summary>
    /// Created the first time it is read; every later read returns the same object.
    /// </summary>
    public static DataManager Instance {
        get
        {
            if (instance == null)
                instance = new DataManager();
            return instance;
        }
    }
    
    /// <summary>
    /// Creates only the collections that are filled at runtime; the JSON tables are created by
    /// their loaders.
    /// </summary>
    DataManager()
    {
        stageServerInfoDic = new Dictionary<int, StageServerInfo>();
        taskBaseInfoDic = new Dictionary<int, TaskBaseInfo>();
        taskInfoDic = new Dictionary<int, TaskInfo>();
        getCashRecordInfoList = new List<GetCashRecordInfo>();
        levelExpInfoDic = new Dictionary<int, LevelExpInfo>();
        lotteryRewardInfoDic = new Dictionary<string, LotteryRewardInfo>();
    }

    /// <summary>
    /// Player prefs are read before the JSON tables. Mission completion data is not part of this
    /// and needs its own LoadStageMissionCompleteData call.
    /// </summary>
    public void Init ()
    {
        LoadPlayerPrefData();
        LoadJsonData();
    }

    void LoadPlayerPrefData ()
    {
        LoadLastResetProfitTaskTime();
        LoadLastFightTime();
        LoadLookedServiceAndPolicyFlag();
    }
    void LoadJsonData ()
    {
        LoadCropInfo();
        LoadLevelExpInfo();
    }
    /// <summary>
    /// 初始化关卡任务状态
    /// </summary>
    void InitStageMissionCompleteInfoList()
    {

        // One entry per stage, so 105 entries by default, each starting with four false flags.
        stageMissionCompleteInfoList = new List<StageMissionCompleteInfo>();
        for (int i=0;i< maxStageCount;i++)
        {
            StageMissionCompleteInfo info = new StageMissionCompleteInfo();
            stageMissionCompleteInfoList.Add(info);
        }
    }
    /// <summary>
    /// 清除关卡任务状态数据
    /// </summary>
    public void ClearStageMissionCompleteData ()
    {
        // Only the stored key is removed; the list in memory is unchanged until
        // LoadStageMissionCompleteData rebuilds it.
        if (PlayerPrefs.HasKey("stageMissionCompleteData"))
            PlayerPrefs.DeleteKey("stageMissionCompleteData");
    }

    public void LoadLastFightTime ()
    {
        // When no value is stored, the current time is used but not written back; it is only saved
        // when SaveLastFightTime runs.
        if (!PlayerPrefs.HasKey("lastFightTime"))
            lastFightTime = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
        else
            lastFightTime = PlayerPrefs.GetInt("lastFightTime");
    }

    public void SaveLastFightTime ()
    {
        PlayerPrefs.SetInt("lastFightTime", lastFightTime);
    }

    public void LoadLookedServiceAndPolicyFlag ()
    {
        // Absent means 0, so a fresh install reads as not having seen the service and policy text.
        if (!PlayerPrefs.HasKey("lookedServiceAndPolicyFlag"))
            lookedServiceAndPolicyFlag = 0; 
        else
            lookedServiceAndPolicyFlag = PlayerPrefs.GetInt("lookedServiceAndPolicyFlag");
    }

    public void SaveLookedServiceAndPolicyFlag ()
    {
        PlayerPrefs.SetInt("lookedServiceAndPolicyFlag", lookedServiceAndPolicyFlag);
    }
    /// <summary>
    /// 清除用户是否已经阅读服务协议与政策的标志
    /// </summary>
    public void ClearLookedServiceAndPolicyFlag ()
    {
        if (PlayerPrefs.HasKey("lookedServiceAndPolicyFlag"))
            PlayerPrefs.DeleteKey("lookedServiceAndPolicyFlag");
    }

    /// <summary>
    /// 加载关卡任务状态
    /// </summary>
    public void LoadStageMissionCompleteData ()
    {
        // A missing key and a stored empty string both produce a fresh list of maxStageCount
        // entries.
        if (!PlayerPrefs.HasKey("stageMissionCompleteData"))
        {
            InitStageMissionCompleteInfoList();
        }else
        {
            string str = PlayerPrefs.GetString("stageMissionCompleteData");
            if (str == "")
            {
                InitStageMissionCompleteInfoList();
            }
            else
            {
                stageMissionCompleteInfoList = JsonMapper.ToObject<List<StageMissionCompleteInfo>>(str);
                // A shorter stored list is padded with fresh entries up to maxStageCount; 70
                // stored entries get 35 new ones added.
                for (int i = stageMissionCompleteInfoList.Count; i < maxStageCount; i++)
                {
                    StageMissionCompleteInfo info = new StageMissionCompleteInfo();
                    stageMissionCompleteInfoList.Add(info);
                }

            }
        }

    }
    /// <summary>
    /// 存储关卡任务状态
    /// </summary>
    public void SaveStageMissionCompleteData ()
    {
        // The whole list, including any padded entries, is written as one JSON string.
        string jsonStr = JsonMapper.ToJson(stageMissionCompleteInfoList);
        PlayerPrefs.SetString("stageMissionCompleteData", jsonStr);
    }

    public void SetStageMissionComplete (int bigStageIndex, int littleStageIndex, int missionIndex)
    {
        // Flat index from 1-based numbers: big 3, little 2 gives (3-1)*7 + (2-1) = 15.
        // missionIndex starts at 0 and must be below 4.
        int index = (bigStageIndex - 1) * 7 + (littleStageIndex - 1);
        stageMissionCompleteInfoList[index].SetMissionComplete(missionIndex);
    }
    public bool GetStageMissionCompleteState (int bigStageIndex, int littleStageIndex, int missionIndex)
    {
        int index = (bigStageIndex - 1) * 7 + (littleStageIndex - 1);
        return stageMissionCompleteInfoList[index].GetMissionCompleteState(missionIndex);
    }

    public StageMissionCompleteInfo GetStageMissionCompleteInfo (int bigStageIndex, int littleStageIndex)
    {
        int index = (bigStageIndex - 1) * 7 + (littleStageIndex - 1);
        return stageMissionCompleteInfoList[index];
    }

    /// <summary>
    /// Returns 0 when nothing is stored, and unlike the other loaders it keeps no cached field.
    /// </summary>
    public int GetLastAddVitlityTime ()
    {
        if (PlayerPrefs.HasKey("lastAddVitlityTime"))
            return PlayerPrefs.GetInt("lastAddVitlityTime");
        else
            return 0;
    }
    public void SaveLastAddVitlityTime (int lastAddVitlityTime)
    {
        PlayerPrefs.SetInt("lastAddVitlityTime", lastAddVitlityTime);
    }

    public List<BigStageInfo> GetBigStageInfoList ()
    {
        List<BigStageInfo> list = new List<BigStageInfo>();
        // Builds maxStageCount / 7 groups, 15 for 105, each locked at first.
        for (int i = 0; i < maxStageCount / 7; i++)
        {
            BigStageInfo bigStage = new BigStageInfo(i + 1);
            list.Add(bigStage);
        }
        // Flat stage i maps to big stage i/7+1 and little stage i-(big-1)*7+1. For i = 9 that
        // gives big 2, little 3. Each group that is reached is marked unlocked.
        for (int i = 0; i < currentUnLockStageIndex; i++)
        {
            int bigStageIndex = (i / 7) + 1;
            BigStageInfo bigStage = list[bigStageIndex - 1];
            bigStage.isUnlock = true;
            int littleStageIndex = i - (bigStageIndex - 1) * 7 + 1;
            bigStage.UnlockLittleStage(littleStageIndex);
        }
        // The same mission info objects as in stageMissionCompleteInfoList are attached, so later
        // SetStageMissionComplete calls show up through the returned stages as well.
        for (int i=0;i< stageMissionCompleteInfoList.Count;i++)
        {
            int bigStageIndex =( i / 7) +1;
            BigStageInfo bigStage = list[bigStageIndex - 1];

            int littleStageIndex = i - (bigStageIndex - 1) * 7 + 1;
            bigStage.GetLittleStage(littleStageIndex).missionCompleteInfo = stageMissionCompleteInfoList[i];
        }

        // The freshly built list replaces bigStageList on every call.
        this.bigStageList = list;
        return list;
    }

    //载入对话数据


    void LoadDialogInfo ()
    {
        // Flat dialog lines are grouped into DialogInfo objects by dialogID, keeping file order
        // within each dialog.
        List<DialogItemInfo> tempDialogItemList = JsonMapper.ToObject<List<DialogItemInfo>>(XAssetResourceManager.Instance.GetTextAsset(dialogJsonDir).text);

        dialogInfoDic = new Dictionary<int, DialogInfo>();

        int tempDialogID = -1;
        DialogInfo tempDialog = new DialogInfo();

        for (int i=0;i<tempDialogItemList.Count;i++)
        {
            DialogItemInfo tempDialogItem = tempDialogItemList[i];
            // The lookup only happens when the ID changes between lines. A run of equal IDs
            // appends to the same dialog, and an ID that reappears later is merged into its
            // existing dialog rather than replaced.
            if (tempDialogItem.dialogID != tempDialogID)
            {
                if (dialogInfoDic.ContainsKey(tempDialogItem.dialogID))
                {
                    tempDialog = dialogInfoDic[tempDialogItem.dialogID];
                }else
                {
                    tempDialog = new DialogInfo();
                    tempDialog.dialogID = tempDialogItem.dialogID;
                    dialogInfoDic[tempDialog.dialogID] = tempDialog;
                }
                tempDialogID = tempDialogItem.dialogID;
            }
            tempDialog.dialogItemList.Add(tempDialogItem);
        }
    }
    public DialogInfo GetDialogInfo (int dialogID)
    {
        // Returns null for an unknown dialogID.
        if (dialogInfoDic.ContainsKey(dialogID))
            return dialogInfoDic[dialogID];
        else
        {
            return null;
        }
            
    }

    void LoadStageBaseInfo ()
    {
        // Rows are keyed by stageID; a later row with the same ID replaces the earlier one.
        List<StageBaseInfo> infoList = JsonMapper.ToObject<List<StageBaseInfo>>(XAssetResourceManager.Instance.GetTextAsset(stageBaseInfoJsonDir).text);
        stageBaseInfoDic = new Dictionary<int, StageBaseInfo>();
        for (int i=0;i<infoList.Count;i++)
        {
            StageBaseInfo info = infoList[i];
            stageBaseInfoDic[info.stageID] = info;
        }
    }
    public StageBaseInfo GetStageBaseInfo (int stageID)
    {
        if (stageBaseInfoDic.ContainsKey(stageID))
            return stageBaseInfoDic[stageID];
        else
            return null;
    }

    public StageServerInfo GetStageServerInfo (int stageID)
    {
        if (stageServerInfoDic.ContainsKey(stageID))
            return stageServerInfoDic[stageID];
        else
            return null;
    }

    void LoadRoleInfo ()
    {
        // Keyed by roleID; later duplicates win.
        List<RoleInfo> infoList = JsonMapper.ToObject<List<RoleInfo>>(XAssetResourceManager.Instance.GetTextAsset(roleJsonDir).text);
        roleInfoDic = new Dictionary<int, RoleInfo>();
        for (int i = 0; i < infoList.Count; i++)
        {
            RoleInfo info = infoList[i];
            roleInfoDic[info.roleID] = info;
        }
    }

    public RoleInfo GetRoleInfo (int roleID)
    {
        if (roleInfoDic.ContainsKey(roleID))
            return roleInfoDic[roleID];
        else
            return null;
    }

    void LoadQuestionInfo ()
    {
        // Questions are kept as a list in file order, with no key.
        questionInfoList = JsonMapper.ToObject<List<QuestionInfo>>(XAssetResourceManager.Instance.GetTextAsset(questionJsonDir).text);
    }

    void LoadStageProcessInfo()
    {
        // Events are grouped by stageID in the same way as dialog lines, so runs append, and a
        // stageID that reappears is merged into its existing entry.
        List<StageProcessEventInfo> stageProcessEventInfoList = JsonMapper.ToObject<List<StageProcessEventInfo>>(XAssetResourceManager.Instance.GetTextAsset(stageProcessInfoJsonDir).text);
        Debug.Log("stageProcessEventInfoList.Count:" + stageProcessEventInfoList.Count);
        
        //创建stageProcessInfoDic
        stageProcessInfoDic = new Dictionary<int, StageProcessInfo>();
        int tempStageID = -1;

        StageProcessInfo stageProcessInfo = new StageProcessInfo();
        for (int i=0;i< stageProcessEventInfoList.Count;i++)
        {
            StageProcessEventInfo eventInfo = stageProcessEventInfoList[i];

            if (eventInfo.stageID != tempStageID)
            {
                if (stageProcessInfoDic.ContainsKey(eventInfo.stageID))
                {
                    stageProcessInfo = stageProcessInfoDic[eventInfo.stageID];
                }else
                {
                    stageProcessInfo = new StageProcessInfo();
                    stageProcessInfo.stageID = eventInfo.stageID;
                    stageProcessInfoDic[stageProcessInfo.stageID] = stageProcessInfo;
                }
                tempStageID = eventInfo.stageID;
            }
            stageProcessInfo.stageProcessEventInfoList.Add(eventInfo);
        }

        //创建StageStepList
        foreach (int stageID in stageProcessInfoDic.Keys)
        {
            stageProcessInfo = stageProcessInfoDic[stageID];
            stageProcessInfo.CreateStepInfoList();
        }
    }
    public StageProcessInfo GetStageProcessInfo (int stageID)
    {
        if (stageProcessInfoDic.ContainsKey(stageID))
            return stageProcessInfoDic[stageID];
        else
            return null;
    }
    void LoadCropInfo ()
    {
        // Keyed by cropID; later duplicates win.
        List<CropInfo> infoList = JsonMapper.ToObject<List<CropInfo>>(XAssetResourceManager.Instance.GetTextAsset(cropJsonDir).text);
        cropInfoDic = new Dictionary<int, CropInfo>();
        for (int i = 0; i < infoList.Count; i++)
        {
            CropInfo info = infoList[i];
            cropInfoDic[info.cropID] = info;
        }
    }

    public CropInfo GetCropInfo(int cropID)
    {
        if (cropInfoDic.ContainsKey(cropID))
            return cropInfoDic[cropID];
        else
            return null;
    }

    void LoadLevelExpInfo ()
    {
        // Keyed by level; later duplicates win.
        List<LevelExpInfo> infoList = JsonMapper.ToObject<List<LevelExpInfo>>(XAssetResourceManager.Instance.GetTextAsset(levelExpJsonDir).text);
        levelExpInfoDic = new Dictionary<int, LevelExpInfo>();
        for (int i = 0; i < infoList.Count; i++)
        {
            LevelExpInfo info = infoList[i];
            levelExpInfoDic[info.level] = info;
        }
    }

    /// <summary>
    /// Levels missing from the table fall back to a fixed 100000.
    /// </summary>
    public int GetExpByLevel (int level)
    {
        if (levelExpInfoDic.ContainsKey(level))
            return levelExpInfoDic[level].exp;
        else
        {
            return 100000;
        }
    }

    public LotteryRewardInfo GetLotteryRewardInfo (string prizeID)
    {
        if (lotteryRewardInfoDic.ContainsKey(prizeID))
            return lotteryRewardInfoDic[prizeID];
        else
            return null;
    }

    /// <summary>
    /// Unlike LoadLastFightTime, a missing value is set to now and saved at once, so the first
    /// launch fixes the reset reference time.
    /// </summary>
    public void LoadLastResetProfitTaskTime()
    {
        if (!PlayerPrefs.HasKey("lastResetProfitTaskTime"))
        {
            lastResetProfitTaskTime = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
            SaveLastResetProfitTaskTime();
        }
        else
            lastResetProfitTaskTime = PlayerPrefs.GetInt("lastResetProfitTaskTime");
    }

    public void SaveLastResetProfitTaskTime()
    {
        PlayerPrefs.SetInt("lastResetProfitTaskTime", lastResetProfitTaskTime);
    }

}

/// <summary>
/// All lines of one dialog, in the order they were loaded.
/// </summary>
public class DialogInfo
{
    public int dialogID;
    public List<DialogItemInfo> dialogItemList;
    public DialogInfo ()
    {
        dialogItemList = new List<DialogItemInfo>();
    }
}

/// <summary>
/// The parameterless constructor lets JsonMapper.ToObject create items; fields missing from the
/// JSON keep these defaults.
/// </summary>
public class DialogItemInfo
{
    public int dialogID = 1;
    public int npcID = 1;
    public string dialogContent = "前方发生紧急事故，请火速前往调救援！";
    public int photoPosition = 1;

    public DialogItemInfo ()
    {

    }
    /// <summary>
    /// dialogID is not set here and stays at its default of 1.
    /// </summary>
    public DialogItemInfo(int npcID,string dialogContent,int photoPosition=0)
    {
        this.dialogContent = dialogContent;
        this.npcID = npcID;
        this.photoPosition = photoPosition;
    }
}

/// <summary>
/// One stage in the big/little layout; its mission info is replaced with the shared list entry in
/// GetBigStageInfoList.
/// </summary>
public class LittleStageInfo
{
    public bool isUnlock;
    public int bigStageIndex = 1;
    public int littleStageIndex = 1;
    public StageMissionCompleteInfo missionCompleteInfo;

    public LittleStageInfo()
    {
        missionCompleteInfo = new StageMissionCompleteInfo();
    }
    public LittleStageInfo(int bigStageIndex,int littleStageIndex)
    {
        this.littleStageIndex = littleStageIndex;
        this.bigStageIndex = bigStageIndex;
        missionCompleteInfo = new StageMissionCompleteInfo();
    }
    public void SetStageIndex (int bigStageIndex, int littleStageIndex)
    {
        this.bigStageIndex = bigStageIndex;
        this.littleStageIndex = littleStageIndex;
    }
    /// <summary>
    /// 设置任务为通过状态
    /// </summary>
    /// <param name="missionIndex">任务编号，从0开始</param>
    public void SetMissionComplete (int missionIndex)
    {
        missionCompleteInfo.SetMissionComplete(missionIndex);
    }
}
/// <summary>
/// 飞机模型颜色
/// </summary>
public class PlaneModelColor
{
    public int r;
    public int g;
    public int b;
    public int a;
    public PlaneModelColor ()
    {
        this.r = 0;
        this.g = 0;
        this.b = 0;
        this.a = 0;
    }
    /// <summary>
    /// Each channel is clamped to 0–255 before it is stored: (300, -5, 128, 255) becomes (255, 0,
    /// 128, 255).
    /// </summary>
    public PlaneModelColor(int r,int g,int b,int a)
    {
        if (r < 0)
            r = 0;
        else if (r > 255)
            r = 255;
        this.r = r;
        if (g < 0)
            g = 0;
        else if (g > 255)
            g = 255;
        this.g = g;
        if (b < 0)
            b = 0;
        else if (b > 255)
            b = 255;
        this.b = b;
        if (a < 0)
            a = 0;
        else if (a > 255)
            a = 255;
        this.a = a;
    }
    /// <summary>
    /// Formats as "(r,g,b,a)", for example "(255,0,0,0)".
    /// </summary>
    public override string ToString()
    {
        return "(" + r + "," + g + "," + b + "," + a + ")";
    }
}
/// <summary>
/// 飞机模型装饰栏信息
/// </summary>
public class PlaneModelDressInfo
{
    public PlaneModelColor colorR;
    public PlaneModelColor colorG;
    public PlaneModelColor colorB;
    public int dressID = 19;

    /// <summary>
    /// Default dress uses red, green and blue slot colors, each with alpha 0.
    /// </summary>
    public PlaneModelDressInfo ()
    {
        dressID = 19;
        colorR = new PlaneModelColor(255, 0, 0, 0);
        colorG = new PlaneModelColor(0, 255, 0, 0);
        colorB = new PlaneModelColor(0, 0, 255, 0);
    }
}

public class QuestionInfo
{
    public string txt = "问题内容";
    public string answer = "1|2|3|4";
    public string correct = "0";

    List<string> answerList;
    public QuestionInfo ()
    {

    }
    /// <summary>
    /// The answer string is split on '|' the first time this is called and the result is cached.
    /// The default "1|2|3|4" gives four entries, and an answerID of 4 or more returns an empty
    /// string.
    /// </summary>
    public string GetAnswerStringByID(int answerID)
    {
        if (answerList==null)
        {
            answerList = new List<string>();
            string[] strArray = this.answer.Split('|');
            for (int i=0;i< strArray.Length;i++)
            {
                answerList.Add(strArray[i]);
            }
        }
        if (answerID >= answerList.Count)
            return "";
        return answerList[answerID];
    }
}


public class RewardInfo
{
    public int rewardID;
    public float rewardNum;
}

public class RoleInfo
{
    public int roleID = 1;
    public string roleName = "冰冰";
    public int photoID = 1;

    public RoleInfo ()
    {

    }
}

public class StageBaseInfo
{
    public int stageID = 1;       //关卡ID
    public int beforeFightDialogID = 1;
    public int afterFightDialogID = 1;
    public string bossName = "无";
    public int rescueGirlID;
    public int enemyCount = 10;
    public int diamondCount = 50;
    public int medalCount = 10;
    public int enemyDifficulty = 1;
    public int bossID;
    public int bossDifficulty = 1;



    public int demageRate = 100;

    public int enemyLifeRate = 100;

    public int bossLifeRate = 100;
    public int tankRate = 50;
    

    public StageBaseInfo ()
    {
            
    }
}



/// <summary>
/// Always four flags per stage, indexed 0 to 3; other indexes throw ArgumentOutOfRangeException.
/// </summary>
public class StageMissionCompleteInfo
{
    public List<bool> missionCompleteFlagList;
    public StageMissionCompleteInfo()
    {
        missionCompleteFlagList = new List<bool>();
        for (int i = 0; i < 4; i++)
        {
            missionCompleteFlagList.Add(false);
        }
    }
    /// <summary>
    /// 设置任务为通过状态
    /// </summary>
    /// <param name="missionIndex">任务编号，从0开始</param>
    public void SetMissionComplete(int missionIndex)
    {
        missionCompleteFlagList[missionIndex] = true;
    }
    public bool GetMissionCompleteState(int missionIndex)
    {
        return missionCompleteFlagList[missionIndex];
    }
}
public class StageProcessEventInfo
{
    public int stageID = 1;
    /// <summary>
    /// 此处的步骤由下向上堆积，步骤序号越小，对应的船队位置越靠下
    /// </summary>
    public int eventStep = 1;
    public int eventType;
    public int enemyID = 1;
    public int enemyActType = 1;
    public int enemyQueueType = 1;
    public int enemySkin = 1;
    public int enemyLife = 10;
    public int enemyDemage = 10;
    public int enemyDiamond = 5;
    public int dropItemID;

    public StageProcessEventInfo ()
    {

    }
}

/// <summary>
/// One stage's events, both as loaded and grouped into steps by eventStep.
/// </summary>
public class StageProcessInfo
{
    public int stageID = 1;
    public List<StageProcessEventInfo> stageProcessEventInfoList;
    public List<StageStepInfo> stageStepInfoList;
    
    public StageProcessInfo ()
    {
        stageProcessEventInfoList = new List<StageProcessEventInfo>();
        stageStepInfoList = new List<StageStepInfo>();
    }
    /// <summary>
    /// 根据stageProcessInfo里面的数据创建步骤信息并排序
    /// </summary>
    public void CreateStepInfoList ()
    {
        // The step list is rebuilt from scratch, so calling this again does not duplicate steps.
        stageStepInfoList = new List<StageStepInfo>();

        for (int i = 0; i < stageProcessEventInfoList.Count; i++)
        {
            StageProcessEventInfo tempInfo = stageProcessEventInfoList[i];
            // Each event finds its step by a linear search, and a step is created the first time
            // its eventStep appears.
            StageStepInfo stepInfo = GetStepInfoByStepID(tempInfo.eventStep);
            if (stepInfo == null)
            {
                stepInfo = new StageStepInfo();
                stepInfo.stageID = this.stageID;
                stepInfo.stepID = tempInfo.eventStep;
                stageStepInfoList.Add(stepInfo);
            }
            stepInfo.eventList.Add(tempInfo);
        }
        // List.Sort uses StageStepInfo's default comparison, so the final order is whatever that
        // type defines.
        stageStepInfoList.Sort();
    }
    public StageStepInfo GetStepInfoByStepID (int stepID)
    {
        for (int i=0;i<stageStepInfoList.Count;i++)
        {
            if (stageStepInfoList[i].stepID == stepID)
                return stageStepInfoList[i];
        }
        return null;
    }
}
