using System;
using System.Collections.Generic;
using LitJson;
using QFramework;
using UnityEngine;

/// <summary>
/// The logged-in player: account fields from login, money, vitality, config and props.
/// </summary>
public class PlayerInfo
{
    private static PlayerInfo instance;
    public static PlayerInfo Instance {
        get
        {
            if (instance == null)
                instance = new PlayerInfo();
            return instance;
        }
    }

    public string divceID = "";
    public string fullName = "";
    public string user_uid = "";
    public string user_uuid = "";
    public string userPhone = "";
    public string wxopenId = "";
    public string wxImgUrl = "";
    public string tokenId = "";
    public bool isRegister;

    public JsonData userInfo;
    public JsonData gameCfg;
    public JsonData gameProp;
    public Dictionary<int, JsonData> userPropDic = new Dictionary<int, JsonData>();

    public float gold;
    public int playerLevel = 1;
    public int vitality;
    public int maxVitality = 30;
    /// <summary>
    /// Minutes per vitality point, from the game config.
    /// </summary>
    public int addVitalityInterval = 5;
    public int lastAddVitlityTime;

    public int profitTaskID;
    public int boxCount;
    public bool isGetSubscribe;
    public bool isShowSubscribe;
    public bool isShowHand = true;
    public int newGuideIndex;

    /// <summary>
    /// Off Android the device id is one made for this install and kept in PlayerPrefs; on Android
    /// HttpManager replaces it with the phone's id.
    /// </summary>
    PlayerInfo()
    {
        if (!PlayerPrefs.HasKey("divceID"))
            PlayerPrefs.SetString("divceID", Guid.NewGuid().ToString("N"));
        divceID = PlayerPrefs.GetString("divceID");
    }

    /// <summary>
    /// Adds to the balance; a negative value takes away.
    /// </summary>
    public void setGold(float value)
    {
        gold += value;
    }

    /// <summary>
    /// One point for every addVitalityInterval minutes since lastAddVitlityTime, up to
    /// maxVitality. Whole intervals are used up; at the cap the clock restarts from now.
    /// </summary>
    public void CalculateVitality()
    {
        int now = StaticFunction.Instance.ConvertDateTimeToInt(DateTime.Now);
        int interval = addVitalityInterval * 60;
        if (vitality >= maxVitality || interval <= 0)
        {
            lastAddVitlityTime = now;
            return;
        }
        int count = (now - lastAddVitlityTime) / interval;
        if (count <= 0)
            return;
        lastAddVitlityTime += count * interval;
        vitality = Math.Min(vitality + count, maxVitality);
        if (vitality >= maxVitality)
            lastAddVitlityTime = now;
        QMsgSender.Instance.SendLogicMsg(QMsgType.RefreshVitality);
    }

    /// <summary>
    /// A config value that is itself a JSON object, e.g. "{\"1\":5,\"2\":10}", as string pairs.
    /// </summary>
    public Dictionary<string, string> getCfgData(string cfgStr)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        JsonData data = JsonMapper.ToObject(cfgStr);
        foreach (string key in data.Keys)
        {
            dic[key] = data[key] == null ? "" : data[key].ToString();
        }
        return dic;
    }

    /// <summary>
    /// A field of the game info (userInfo) as text; "" when it is absent.
    /// </summary>
    public string getUserData(string key)
    {
        if (userInfo == null || !userInfo.Contains(key) || userInfo[key] == null)
            return "";
        return userInfo[key].ToString();
    }

    public void setGameProp(JsonData data)
    {
        gameProp = data;
    }

    /// <summary>
    /// The user's props, a list of objects with "propId" and "num", keyed by prop id.
    /// </summary>
    public void SetUserProp(JsonData data)
    {
        userPropDic = new Dictionary<int, JsonData>();
        for (int i = 0; i < data.Count; i++)
        {
            userPropDic[int.Parse(data[i]["propId"].ToString())] = data[i];
        }
    }

    /// <summary>
    /// Null when the user has no such prop.
    /// </summary>
    public JsonData GetUserProp(int propID)
    {
        if (userPropDic.ContainsKey(propID))
            return userPropDic[propID];
        return null;
    }

    /// <summary>
    /// 0 when the user has no such prop.
    /// </summary>
    public int GetPropCount(int propID)
    {
        JsonData prop = GetUserProp(propID);
        if (prop == null || !prop.Contains("num"))
            return 0;
        return int.Parse(prop["num"].ToString());
    }

    public void SetPropCount(int propID, int count)
    {
        JsonData prop = GetUserProp(propID);
        if (prop == null)
        {
            prop = new JsonData();
            prop["propId"] = propID;
            userPropDic[propID] = prop;
        }
        prop["num"] = count;
    }

    public void LoadBoxCount()
    {
        boxCount = PlayerPrefs.GetInt("boxCount", 0);
    }

    public void SaveBoxCount()
    {
        PlayerPrefs.SetInt("boxCount", boxCount);
    }

    /// <summary>
    /// A number added to the Android id so one phone can start a new account; 0 when unset.
    /// </summary>
    public int LoadSecretDeviceID()
    {
        return PlayerPrefs.GetInt("secretDeviceID", 0);
    }
}
