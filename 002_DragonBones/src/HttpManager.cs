/*
 * Acts as the client's single network facade. Each public Request method builds a form dictionary
 * or a JsonData body, resolves its endpoint through HttpURLManager by a key, and hands it to
 * HttpDriver along with a private success callback and a private failure callback. Success
 * callbacks parse the reply with LitJson, write results into the shared PlayerInfo, DataManager
 * and UIDataManager singletons, and announce changes through QFramework logic messages that UI
 * code listens for. Login is a chain: StartLogin finds the user, registers when the server reports
 * no account, fetches a token, authenticates, and then loads game info, which fans out the
 * remaining startup requests and starts a repeating ping. Failure callbacks mostly just log, so a
 * failed step ends its chain with no retry.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using LitJson;
using QFramework;

/// <summary>
/// Implements IMsgSender so that the SendLogicMsg extension calls on this can dispatch QFramework
/// messages; some handlers send through QMsgSender.Instance instead.
/// </summary>
public class HttpManager : MonoBehaviour,IMsgSender
{
    /// <summary>
    /// Set in Awake to the latest instance; other code, and RequestTaskGainSuccess itself, reach
    /// this object through it.
    /// </summary>
    public static HttpManager Instance;
    void Awake()
    {
        Instance = this;
        // Keeps the manager alive across scene loads, so its pending callbacks and the ping timer
        // survive scene changes.
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start()
    {
        // The device ID is only read on Android; elsewhere PlayerInfo.divceID keeps whatever value
        // it already had, and every login request sends that value as both user name and password.
        if (Application.platform == RuntimePlatform.Android)
        {
            PlayerInfo.Instance.divceID = GetDivceID();
        }
    }

    /// <summary>
    /// Entry point of the login chain; each later step is started only from the previous step's
    /// success callback.
    /// </summary>
    public void StartLogin()
    {
        RequestUserFind();
    }

    /// <summary>
    /// Asks the current Unity activity, through JNI, for its GetAndroidID result, then optionally
    /// extends it with a locally stored number.
    /// </summary>
    private string GetDivceID()
    {
        string deviceID="";
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // Calls a Java method named GetAndroidID on the activity object; the using blocks
                // release both JNI references once the string has been read.
                deviceID = jo.Call<string>("GetAndroidID");
            }
        }

        // A positive stored number is appended after a "0" separator, so ID "abc" with number 7
        // becomes "abc07"; zero or a negative number leaves the ID unchanged.
        int secretDeviceID = PlayerInfo.Instance.LoadSecretDeviceID();
        if (secretDeviceID > 0)
        {
            deviceID = deviceID+"0"+secretDeviceID;
        }

        Debug.Log("deviceID"+ deviceID);
        return deviceID;
    }

    public void RequestUserFind()
    {
        // Sent as a form dictionary rather than JsonData; the login steps use HttpDriver.Request
        // while later calls use JsonDataRequest, and the two kinds of failure callback differ in
        // the type of their data argument.
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["userName"] = PlayerInfo.Instance.divceID;
        data["clientVersion"] = DataManager.Instance.appVersion;
        string url =  HttpURLManager.Instance.GetHttpURL("user_find");
        Debug.Log("url:" + url);
        HttpDriver.Instance.Request(HttpRequestType.Post, url, RequestUserFindSuccess, RequestUserFindFailed, data);
    }

    private void RequestUserFindSuccess(string jsonStr)
    {
        JsonData json = JsonMapper.ToObject(jsonStr);
        Debug.Log("RequestUserFindSuccess:"+jsonStr);
        // An error_code of "-1" means the lookup found no account for this device, so a
        // registration starts instead and no profile fields are read. Any other error_code falls
        // through, and the chain continues to the token request.
        if (json.Contains("error_code") && json["error_code"].ToString()=="-1")
        {
            RequestUserRegister();
            return;
        }
        // Each profile field is copied only when present, so a missing field leaves the earlier
        // PlayerInfo value in place.
        if (json.Contains("fullName"))
        {
            PlayerInfo.Instance.fullName = json["fullName"].ToString();
        }
        if (json.Contains("uid"))
        {
            PlayerInfo.Instance.user_uid = json["uid"].ToString();
        }
        if (json.Contains("uuid"))
        {
            PlayerInfo.Instance.user_uuid = json["uuid"].ToString();
        }
        if (json.Contains("phone"))
        {
            PlayerInfo.Instance.userPhone = json["phone"].ToString();
        }
        if (json.Contains("openId"))
        {
            PlayerInfo.Instance.wxopenId = json["openId"].ToString();
        }
        if (json.Contains("imgUrl"))
        {
            PlayerInfo.Instance.wxImgUrl = json["imgUrl"].ToString();
        }
        // Fetching the token is the next step both after a found user and after registration.
        RequestGetToken();
    }

    private void RequestUserFindFailed(int code, string error, string url, Dictionary<string, string> data)
    {
        // Only logs; login stops here with no retry and no message to the UI.
        Debug.Log("RequestUserFindFailed");
    }

    // 注册用户
    public void RequestUserRegister()
    {
        // The guest suffix is the last eight digits of the current UTC tick count; ticks ending in
        // ...0012345678 give "12345678", which is appended to the fixed prefix to form the display
        // name.
        string guestID = System.DateTime.UtcNow.Ticks.ToString();
        guestID = guestID.Substring(guestID.Length-8,8);
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["userName"] = PlayerInfo.Instance.divceID;
        // The device ID serves as both user name and password; RequestGetToken sends the same
        // pair, so the two must stay in step.
        data["password"] = PlayerInfo.Instance.divceID;
        data["fullName"] = "游客" + guestID;
        string url = HttpURLManager.Instance.GetHttpURL("user_register");
        Debug.Log("url:" + url);
        HttpDriver.Instance.Request(HttpRequestType.Post, url, RequestUserRegisterSuccess, RequestUserRegisterFailed, data);
    }

    private void RequestUserRegisterSuccess(string jsonStr)
    {
        JsonData json = JsonMapper.ToObject(jsonStr);
        Debug.Log("RequestUserRegisterSuccess:" + jsonStr);
        // Registration reads only name, uid and uuid; the phone and WeChat fields keep their
        // previous values.
        if (json.Contains("fullName"))
        {
            PlayerInfo.Instance.fullName = json["fullName"].ToString();
        }
        if (json.Contains("uid"))
        {
            PlayerInfo.Instance.user_uid = json["uid"].ToString();
        }
        if (json.Contains("uuid"))
        {
            PlayerInfo.Instance.user_uuid = json["uuid"].ToString();
        }
        // Marks that this session created the account; it is set before the token step starts.
        PlayerInfo.Instance.isRegister = true;
        RequestGetToken();
    }

    private void RequestUserRegisterFailed(int code, string error, string url, Dictionary<string, string> data)
    {
        Debug.Log("RequestUserRegisterFailed");
    }

    // 获取token
    public void RequestGetToken()
    {
        // A password grant: the username/password pair is exchanged for an access token.
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["username"] = PlayerInfo.Instance.divceID;
        data["password"] = PlayerInfo.Instance.divceID;
        data["grant_type"] = "password";
        string url = HttpURLManager.Instance.GetHttpURL("user_token");
        Debug.Log("url:" + url);
        HttpDriver.Instance.Request(HttpRequestType.Post, url, RequestGetTokenSuccess, RequestGetTokenFailed, data);
    }

    private void RequestGetTokenSuccess(string jsonStr)
    {
        JsonData json = JsonMapper.ToObject(jsonStr);
        Debug.Log("RequestGetTokenSuccess");
        // Without access_token the chain ends with only a log entry; with it, the token is saved
        // to PlayerInfo before RequestUserAuth reads it.
        if (json.Contains("access_token"))
        {
            PlayerInfo.Instance.tokenId = json["access_token"].ToString();
            RequestUserAuth();
        }
        else
        {
            Debug.Log("账户异常！！！");
        }
    }

    private void RequestGetTokenFailed(int code, string error, string url, Dictionary<string, string> data)
    {
        Debug.Log("RequestGetTokenFailed");
    }

    public void RequestUserAuth()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        // The token travels as a form field in the body.
        data["access_token"] = PlayerInfo.Instance.tokenId;
        string url = HttpURLManager.Instance.GetHttpURL("user_auth");
        Debug.Log("url:" + url);
        HttpDriver.Instance.Request(HttpRequestType.Post, url, RequestUserAuthSuccess, RequestUserAuthFailed, data);
    }

    /// <summary>
    /// The reply body is only logged; any successful reply moves on to loading game info.
    /// </summary>
    private void RequestUserAuthSuccess(string jsonStr)
    {
        Debug.Log("RequestUserAuthSuccess:" + jsonStr);
        RequestGameInfo();
    }

    private void RequestUserAuthFailed(int code, string error, string url, Dictionary<string, string> data)
    {
        Debug.Log("RequestUserAuthFailed");
    }

    // 更新用户微信信息
    public void RequestUserInfo()
    {
        // Unlike the login steps, this body is JSON and carries the game token together with the
        // WeChat identifiers held by WeChatManager, which must be filled before the call.
        JsonData data = new JsonData();
        data["access_token"] = PlayerInfo.Instance.tokenId;
        data["openId"] = WeChatManager.Instance.wxopenId;
        data["unionId"] = WeChatManager.Instance.wxunionid;
        data["wx_access_token"] = WeChatManager.Instance.wx_access_token;
        string url = HttpURLManager.Instance.GetHttpURL("user_info");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestUserInfoSuccess, RequestUserInfoFailed, data);
    }

    private void RequestUserInfoSuccess(string jsonStr)
    {
        Debug.Log("RequestUserInfoSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        // Any error_code stops the update before PlayerInfo changes: 208 shows its own tip, and
        // every other code, including -1, shows the general binding-failure tip.
        if (json.Contains("error_code"))
        {
            int error_code = int.Parse(json["error_code"].ToString());
            if (error_code == -1)
            {
                AlertManager.Instance.ShowTips("微信绑定失败！");
            }
            else if (error_code == 208)
            {
                AlertManager.Instance.ShowTips("已绑定过其他账号，请更换微信重新绑定！");
            }
            else
            {
                AlertManager.Instance.ShowTips("微信绑定失败！");
            }
            return;
        }
        if (json.Contains("fullName"))
        {
            PlayerInfo.Instance.fullName = json["fullName"].ToString();
        }
        if (json.Contains("openId"))
        {
            PlayerInfo.Instance.wxopenId = json["openId"].ToString();
        }
        if (json.Contains("imgUrl"))
        {
            PlayerInfo.Instance.wxImgUrl = json["imgUrl"].ToString();
        }
        AlertManager.Instance.ShowTips("微信绑定成功！");
        // Sent only when no error_code was returned, after PlayerInfo holds the new name, openId
        // and image URL.
        this.SendLogicMsg(QMsgType.WeiXinBindSuccess);
    }

    private void RequestUserInfoFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestUserInfoFailed");
    }

    // 心跳
    public void RequestUserPing()
    {
        // Sends only the current token; the reply is logged and not checked.
        JsonData data = new JsonData();
        data["access_token"] = PlayerInfo.Instance.tokenId;
        string url = HttpURLManager.Instance.GetHttpURL("user_ping");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestUserPingSuccess, RequestUserPingFailed, data);
    }

    private void RequestUserPingSuccess(string jsonStr)
    {
        Debug.Log("RequestUserPingSuccess:" + jsonStr);
    }

    private void RequestUserPingFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestUserPingFailed");
    }

    /// <summary>
    /// Last step of the login chain, sent with the token stored by RequestGetTokenSuccess.
    /// </summary>
    public void RequestGameInfo()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["access_token"] = PlayerInfo.Instance.tokenId;
        string url = HttpURLManager.Instance.GetHttpURL("game_info");
        Debug.Log("url:" + url);
        HttpDriver.Instance.Request(HttpRequestType.Post, url, RequestGameInfoSuccess, RequestGameInfoFailed, data);
    }

    private void RequestGameInfoSuccess(string jsonStr)
    {
        Debug.Log("RequestGameInfoSuccess:" + jsonStr);

        JsonData json = JsonMapper.ToObject(jsonStr);
        // The whole data object is kept as userInfo. income and level are optional, but reward is
        // read unconditionally, so a reply without it throws before any message is sent.
        PlayerInfo.Instance.userInfo = json["data"];
        if (json["data"].Contains("income"))
        {
            PlayerInfo.Instance.gold = float.Parse(json["data"]["income"].ToString());
        }
        PlayerInfo.Instance.vitality = int.Parse(json["data"]["reward"].ToString());
        if (json["data"].Contains("level"))
        {
            // The cast works when level arrives as a JSON integer; a string value would not
            // convert this way.
            PlayerInfo.Instance.playerLevel = (int)json["data"]["level"];
        }
        // Records the moment vitality was synced, as an int from StaticFunction, so later vitality
        // gain can be counted from this point.
        PlayerInfo.Instance.lastAddVitlityTime = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
        this.SendLogicMsg(QMsgType.RefreshVitality);
        this.SendLogicMsg(QMsgType.RefreshMoney);
        // Starts the rest of the startup loads; they go out one after another without waiting, so
        // their replies may arrive in any order.
        RequestGameConfig();
        RequestGamePropList();
        RequestUserProp();
        // The same type list, 11, 16 and 17, is sent to both the task list and the task detail
        // request, page 1 with up to 100 entries.
        List<int> typeids = new List<int>();
        typeids.Add(11);
        typeids.Add(16);
        typeids.Add(17);
        RequestTaskList(1, 100, typeids, true);
        // RequestTaskDetailSuccess looks each task up in taskInfoDic, which RequestTaskListSuccess
        // fills, so the detail reply is only usable once the list reply has been stored.
        RequestTaskDetail(1, 100, typeids, true);
        RequestProfitTaskDetail();
        RequestLotteryRewardInfo();
        RequestBattleList(1, 1);
        RequestSingleBattleList();
        // Starts the repeating ping; every successful game info reply calls it again.
        userPing();
    }
    /// <summary>
    /// Sends a ping now and schedules itself to run again after a delay of 300 on vp_Timer, so
    /// pings repeat for as long as this object lives.
    /// </summary>
    void userPing(){
        vp_Timer.Handle Timer = new vp_Timer.Handle();
        // The handle is cancelled inside the callback before the next call creates a fresh handle
        // for the next round.
        vp_Timer.In(300, () => {
            Timer.Cancel();
            userPing();
        }, Timer);
        RequestUserPing();
    }

    private void RequestGameInfoFailed(int code, string error, string url, Dictionary<string, string> data)
    {
        Debug.Log("RequestGameInfoFailed");
    }

    /// <summary>
    /// Reports a new vitality total; the seed field carries StaticFunction's int for the current
    /// time.
    /// </summary>
    public void RequestAddVitality(int vitality)
    {
        JsonData data = new JsonData();
        data["reward"] = vitality;
        data["seed"] = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
        string url = HttpURLManager.Instance.GetHttpURL("update_vitality");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestAddVitalitySuccess, RequestAddVitalityFailed, data);
    }

    private void RequestAddVitalitySuccess(string jsonStr)
    {
        Debug.Log("RequestAddVitalitySuccess:" + jsonStr);

        JsonData json = JsonMapper.ToObject(jsonStr);
        // The server's reward value replaces the local vitality rather than adding to it; then
        // both the refresh message and the success message go out.
        PlayerInfo.Instance.vitality = int.Parse(json["data"]["reward"].ToString());
        this.SendLogicMsg(QMsgType.RefreshVitality);
        this.SendLogicMsg(QMsgType.RequestAddVitalitySuccess);
    }

    private void RequestAddVitalityFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestAddVitalityFailed");
    }

    // 游戏配置
    public void RequestGameConfig()
    {
        JsonData data = new JsonData();
        // Setting the type to Object makes the otherwise empty JsonData serialize as an empty JSON
        // object body; every request that sends no fields uses the same pattern.
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("game_config");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestGameConfigSuccess, RequestGameConfigFailed, data);
    }

    private void RequestGameConfigSuccess(string jsonStr)
    {
       JsonData json = JsonMapper.ToObject(jsonStr);
        // The data field is parsed again from its text, which works when the server sends the
        // configuration as JSON encoded inside a string.
        JsonData data = JsonMapper.ToObject(json["data"].ToString());
        PlayerInfo.Instance.gameCfg = data;
        // interval must be present and numeric; it becomes addVitalityInterval.
        PlayerInfo.Instance.addVitalityInterval = int.Parse(data["interval"].ToString());
        Debug.LogError("addVitalityInterval:" + PlayerInfo.Instance.addVitalityInterval);

        Debug.Log("RequestGameConfigSuccess:" + jsonStr);
    }

    private void RequestGameConfigFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestGameConfigFailed");
    }

    // 获取广告列表
    public void RequestADList(int type = 0)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("ad_list");
        // A positive type is appended as a path segment, so type 3 gives base + "/3"; 0 or less
        // requests the unfiltered list.
        if (type > 0)
        {
            url = url + "/" + type;
        }
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestADListSuccess, RequestADListFailed, data);
    }

    private void RequestADListSuccess(string jsonStr)
    {
        Debug.Log("RequestADListSuccess:" + jsonStr);
    }

    private void RequestADListFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestADListFailed");
    }

    // 广告完成回调
    public void RequestADFinish()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("ad_finish");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestADFinishSuccess, RequestADFinishFailed, data);
    }

    private void RequestADFinishSuccess(string jsonStr)
    {
        Debug.Log("RequestADFinishSuccess:" + jsonStr);
    }

    private void RequestADFinishFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestADFinishFailed");
    }

    public void RequestADH5()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("ad_h5");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestADH5Success, RequestADH5Failed, data);
    }

    private void RequestADH5Success(string jsonStr)
    {
        Debug.Log("RequestADH5Success:" + jsonStr);
    }

    private void RequestADH5Failed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestADH5Failed");
    }

    public void RequestWithDrawRecord(UnityAction<string> callback = null)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("withdraw_list");
        Debug.Log("url:" + url);
        // The trailing true and callback go to HttpDriver in the same positions that
        // RequestTaskList fills from its showWaiting and callback parameters.
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestWithDrawRecordSuccess, RequestWithDrawRecordFailed, data, true, callback);
    }

    private void RequestWithDrawRecordSuccess(string jsonStr)
    {
        Debug.Log("RequestWithDrawRecordSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        JsonData dataList = json["data"];
        // The record list is replaced on every reply, so records from an earlier call never mix
        // with new ones.
        DataManager.Instance.getCashRecordInfoList = new List<GetCashRecordInfo>();
        for (int i = 0; i < dataList.Count;i++){
            GetCashRecordInfo getCashRecordInfo = new GetCashRecordInfo();
            // createTime is split at spaces: element 0 becomes the day text and element 1 the time
            // text, so a value "D T" yields "D" and "T". A value without a space leaves no element
            // 1 and throws.
            string[] timeArray = dataList[i]["createTime"].ToString().Split(' ');
            getCashRecordInfo.recoreDay = timeArray[0];
            getCashRecordInfo.recoreTime = timeArray[1];
            // num is parsed as a float and formatted with StaticFunction.FormatFloatDot1 before it
            // is stored.
            getCashRecordInfo.cashCount = StaticFunction.Instance.FormatFloatDot1(float.Parse(dataList[i]["num"].ToString()));
            DataManager.Instance.getCashRecordInfoList.Add(getCashRecordInfo);
        }
        QMsgSender.Instance.SendLogicMsg(QMsgType.RequestWithDrawRecordSuccess);
    }

    private void RequestWithDrawRecordFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestWithDrawRecordFailed");
    }

    public void RequestCreateWithDrawApply(int chooseNum, float num)
    {
        JsonData data = new JsonData();
        // The choice, the amount and a time seed go in the body; the reply is forwarded whole in
        // the withdraw_create message, with no local state change.
        data["choose"] = chooseNum;
        data["num"] = num;
        data["seed"] = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
        string url = HttpURLManager.Instance.GetHttpURL("withdraw_create");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestCreateWithDrawApplySuccess, RequestCreateWithDrawApplyFailed, data);
    }

    private void RequestCreateWithDrawApplySuccess(string jsonStr)
    {
        Debug.Log("RequestCreateWithDrawApplySuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        this.SendLogicMsg(QMsgType.withdraw_create,json);
    }

    private void RequestCreateWithDrawApplyFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestCreateWithDrawApplyFailed");
    }
    public void RequestFindWithdraw(int chooseNum, float num)
    {
        JsonData data = new JsonData();
        data["choose"] = chooseNum;
        data["num"] = num;
        data["seed"] = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
        // Same body as RequestCreateWithDrawApply, but sent to the findWithdraw endpoint and
        // answered with the findWithdraw message.
        string url = HttpURLManager.Instance.GetHttpURL("findWithdraw");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestFindWithdrawSuccess, RequestFindWithdrawFailed, data);
    }
    private void RequestFindWithdrawSuccess(string jsonStr)
    {
        Debug.Log("RequestFindWithdrawSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        this.SendLogicMsg(QMsgType.findWithdraw, json);
    }

    private void RequestFindWithdrawFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestFindWithdrawFailed");
    }
    public void RequestDrawApplyDailyTips()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("withdraw_withdrawDayList");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestDrawApplyDailyTipsSuccess, RequestDrawApplyDailyTipsFailed, data);
    }

    private void RequestDrawApplyDailyTipsSuccess(string jsonStr)
    {
        Debug.Log("RequestDrawApplyDailyTipsSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        // The parsed reply is forwarded unchanged for listeners to read.
        this.SendLogicMsg(QMsgType.withdraw_withdrawDayList, json);
    }

    private void RequestDrawApplyDailyTipsFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestDrawApplyDailyTipsFailed");
    }

    public void RequestLotteryRewardInfo()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("prizeInfo_info");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestLotteryRewardInfoSuccess, RequestLotteryRewardInfoFailed, data);
    }

    private void RequestLotteryRewardInfoSuccess(string jsonStr)
    {
        Debug.Log("RequestLotteryRewardInfoSuccess:" + jsonStr);
        // The prize table is rebuilt from scratch each time; RequestLotteryResultSuccess later
        // looks winning prizes up in it by prizeId.
        DataManager.Instance.lotteryRewardInfoDic = new Dictionary<string, LotteryRewardInfo>();
        JsonData json = JsonMapper.ToObject(jsonStr);
        JsonData dataList = json["data"];
        for (int j = 0; j < dataList.Count; j++)
        {
            LotteryRewardInfo lotteryRewardInfo = new LotteryRewardInfo();
            lotteryRewardInfo.rewardID = (int)dataList[j]["id"];
            lotteryRewardInfo.rewardName = dataList[j]["title"].ToString();
            lotteryRewardInfo.prizeID = dataList[j]["prizeId"].ToString();
            // rewards is optional. When present, it holds a single object whose id and value are
            // parsed from its text; without it, the item fields keep their defaults.
            if (dataList[j].Contains("rewards"))
            {
                JsonData rewards = JsonMapper.ToObject(dataList[j]["rewards"].ToString());
                lotteryRewardInfo.rewardItemID = (int)rewards["id"];
                lotteryRewardInfo.rewardItemCount = float.Parse(rewards["value"].ToString());
            }
            // Keyed by prizeId as text, so when two entries share a prizeId only the later one
            // remains.
            DataManager.Instance.lotteryRewardInfoDic[lotteryRewardInfo.prizeID] = lotteryRewardInfo;
        }
        this.SendLogicMsg(QMsgType.prizeInfo, json);
    }

    private void RequestLotteryRewardInfoFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestLotteryRewardInfoFailed");
    }

    // 请求抽奖结果
    public void RequestLotteryResult()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        int currentTime = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
        // The time int is appended directly to the endpoint with no separator, e.g. base +
        // "12345".
        string url = HttpURLManager.Instance.GetHttpURL("prizeInfo_prizewinning")+ currentTime;
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestLotteryResultSuccess, RequestLotteryResultFailed, data);
    }

    private void RequestLotteryResultSuccess(string jsonStr)
    {
        Debug.Log("RequestLotteryResultSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        // The raw reply is broadcast first, whatever its code, so listeners of prizewinning see
        // failures as well as wins.
        this.SendLogicMsg(QMsgType.prizewinning, json);
        JsonData datas = json["data"];
        int code = (int)json["code"];
        string msg = json["msg"].ToString();
        // Any code other than 200 shows a tip that includes the server's msg, then stops.
        if (code != 200)
        {
            AlertManager.Instance.ShowTips("抽奖失败，"+msg+"!");
            return;
        }
        string prizeId = datas["prizeId"].ToString();
        // A prizeId missing from the table loaded by RequestLotteryRewardInfo ends the handler
        // silently, and RequestLotteryResultSuccess is not sent. The table must already have been
        // loaded, since a null dictionary would throw here.
        if (!DataManager.Instance.lotteryRewardInfoDic.ContainsKey(prizeId))
        {
            return;
        }
        // The matched entry is handed to UIDataManager for the result screen before the success
        // message is sent.
        UIDataManager.Instance.lotteryResultRewardInfo = DataManager.Instance.lotteryRewardInfoDic[prizeId];
        Debug.LogError("抽奖结果："+UIDataManager.Instance.lotteryResultRewardInfo.rewardName);
        QMsgSender.Instance.SendLogicMsg(QMsgType.RequestLotteryResultSuccess);
    }

    private void RequestLotteryResultFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestLotteryResultFailed");
        // A failure is reported through the same prizewinning message as a success, carrying only
        // the driver's code so listeners can tell the two apart.
        JsonData json = new JsonData();
        json["code"] = code;
        this.SendLogicMsg(QMsgType.prizewinning, json);
    }

    // 抽奖记录
    public void RequestLotteryRecord()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("prizeInfo_list");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestLotteryRecordSuccess, RequestLotteryRecordFailed, data);
    }

    private void RequestLotteryRecordSuccess(string jsonStr)
    {
        Debug.Log("RequestLotteryRecordSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        this.SendLogicMsg(QMsgType.prizeInfo_list, json);
    }

    private void RequestLotteryRecordFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestLotteryRecordFailed");
    }

    // 领取奖励
    public void RequestLotteryGain(int lotteryID)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        // The lottery record ID is appended straight onto the endpoint text.
        string url = HttpURLManager.Instance.GetHttpURL("prizeInfo_gain")+lotteryID;
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestLotteryGainSuccess, RequestLotteryGainFailed, data);
    }

    private void RequestLotteryGainSuccess(string jsonStr)
    {
        Debug.Log("RequestLotteryGainSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        this.SendLogicMsg(QMsgType.prizeInfo_gain,json);
    }

    private void RequestLotteryGainFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestLotteryGainFailed");
    }

    // 红包任务列表
    public void RequestProfitTaskList()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("profitTaskinfo_list");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestProfitTaskListSuccess, RequestProfitTaskListFailed, data);
    }

    private void RequestProfitTaskListSuccess(string jsonStr)
    {
        Debug.Log("RequestProfitTaskListSuccess:" + jsonStr);
    }

    private void RequestProfitTaskListFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestProfitTaskListFailed");
    }

    // 任务详情
    public void RequestProfitTaskDetail(UnityAction<string> callback = null)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("profitTaskinfo_detail");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestProfitTaskDetailSuccess, RequestProfitTaskDetailFailed, data, true, callback);
    }

    private void RequestProfitTaskDetailSuccess(string jsonStr)
    {
        Debug.Log("RequestProfitTaskDetailSuccess:" + jsonStr);
        // A fresh RedEnvelopeInfo replaces the previous one, so rewards from an earlier reply are
        // dropped. Its rewardList must be created by RedEnvelopeInfo itself, since entries are
        // added to it here without it being set.
        DataManager.Instance.currentRedEnvelopeInfo = new RedEnvelopeInfo();
        JsonData json = JsonMapper.ToObject(jsonStr);
        DataManager.Instance.currentRedEnvelopeInfo.redEnvelopeInfoID = int.Parse(json["data"]["id"].ToString());
        // rewards is parsed again from its text, and every entry is added and logged.
        JsonData rewards = JsonMapper.ToObject(json["data"]["rewards"].ToString());
        for (int i = 0; i < rewards.Count; i++)
        {
            RewardInfo rewardInfo = new RewardInfo();
            rewardInfo.rewardID = (int)rewards[i]["id"];
            rewardInfo.rewardNum = float.Parse(rewards[i]["value"].ToString());
            Debug.LogError("ID:"+ DataManager.Instance.currentRedEnvelopeInfo.redEnvelopeInfoID + " RedEnvelopeRewardInfo ID:"+rewardInfo.rewardID+" Num:"+rewardInfo.rewardNum);
            DataManager.Instance.currentRedEnvelopeInfo.rewardList.Add(rewardInfo);
        }

        DataManager.Instance.currentRedEnvelopeInfo.redEnvelopeInfoID = int.Parse(json["data"]["id"].ToString());
        this.SendLogicMsg(QMsgType.RequestProfitTaskDetailSuccess);
    }

    private void RequestProfitTaskDetailFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestProfitTaskDetailFailed");
    }

    // 领取红包
    public void RequestProfitTaskGain(int profitTaskID, int chooseNum = 1, UnityAction<string> callback = null)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        // The task ID and the choice become two path segments, so ID 5 with the default choice 1
        // gives base + "5/1".
        string url = HttpURLManager.Instance.GetHttpURL("profitTaskinfo_gain") + profitTaskID+"/"+ chooseNum;
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestProfitTaskGainSuccess, RequestProfitTaskGainFailed, data, true, callback);
    }

    private void RequestProfitTaskGainSuccess(string jsonStr)
    {
        Debug.Log("RequestProfitTaskGainSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        JsonData rewards = JsonMapper.ToObject(json["data"]["rewards"].ToString());
        for (int i = 0; i < rewards.Count; i++)
        {
            RewardInfo rewardInfo = new RewardInfo();
            rewardInfo.rewardID = (int)rewards[i]["id"];
            rewardInfo.rewardNum = float.Parse(rewards[i]["value"].ToString());
            Debug.LogError("RedEnvelopeGainRewardInfo ID:" + rewardInfo.rewardID + " Num:" + rewardInfo.rewardNum);
            // Only the first reward is shown in the panel and passed to PlayerInfo.setGold; later
            // entries are only logged.
            if (i == 0)
            {
                MainUIManager.Instance.ShowGatherCropsSuccessPanel(rewardInfo);
                PlayerInfo.Instance.setGold(rewardInfo.rewardNum);
            }
        }
    }

    private void RequestProfitTaskGainFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestProfitTaskGainFailed");
    }

    // 重置任务状态
    public void RequestProfitTaskReset(int profitTaskLogID, int profitTaskID = 100, UnityAction<string> callback = null)
    {
        JsonData data = new JsonData();
        // The body fields are fixed at num 1 and typeid 5, plus the time seed. The IDs travel in
        // the path as logID "/" taskID, with taskID defaulting to 100.
        data["num"] = 1;
        data["typeid"] = 5;
        data["seed"] = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
        string url = HttpURLManager.Instance.GetHttpURL("profitTaskinfo_reset") + profitTaskLogID+"/"+ profitTaskID;
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestProfitTaskResetSuccess, RequestProfitTaskResetFailed, data, true, callback);
    }

    private void RequestProfitTaskResetSuccess(string jsonStr)
    {
        Debug.Log("RequestProfitTaskResetSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        // Handles the reply exactly like RequestProfitTaskGainSuccess: only the first reward is
        // shown and credited.
        JsonData rewards = JsonMapper.ToObject(json["data"]["rewards"].ToString());
        for (int i = 0; i < rewards.Count; i++)
        {
            RewardInfo rewardInfo = new RewardInfo();
            rewardInfo.rewardID = (int)rewards[i]["id"];
            rewardInfo.rewardNum = float.Parse(rewards[i]["value"].ToString());
            Debug.LogError("RedEnvelopeGainRewardInfo ID:" + rewardInfo.rewardID + " Num:" + rewardInfo.rewardNum);
            if (i == 0)
            {
                MainUIManager.Instance.ShowGatherCropsSuccessPanel(rewardInfo);
                PlayerInfo.Instance.setGold(rewardInfo.rewardNum);
            }
        }
    }

    private void RequestProfitTaskResetFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestProfitTaskResetFailed");
    }

    // 商店道具列表
    public void RequestGamePropList()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("game_prop");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestGamePropListSuccess, RequestGamePropListFailed, data);
    }

    private void RequestGamePropListSuccess(string jsonStr)
    {
        Debug.Log("RequestGamePropListSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        // The data array is handed to PlayerInfo.setGameProp as is; no message follows.
        PlayerInfo.Instance.setGameProp(json["data"]);
    }

    private void RequestGamePropListFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestGamePropListFailed");
    }

    // 用户持有道具列表
    public void RequestUserProp()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("user_prop");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestUserPropSuccess, RequestUserPropFailed, data);
    }

    private void RequestUserPropSuccess(string jsonStr)
    {
        Debug.Log("RequestUserPropSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        // PlayerInfo's held-prop store is refreshed first, then the same data is broadcast as
        // user_prop.
        PlayerInfo.Instance.SetUserProp(json["data"]);
        this.SendLogicMsg(QMsgType.user_prop, json["data"]);
    }

    private void RequestUserPropFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestUserPropFailed");
    }

    // 消耗道具
    public void RequestCostProp(int propID = -1, int num = -1, int propPower = -1, int propStatus=-1,int income = -1,UnityAction<string> callback = null,int level = -1)
    {
        JsonData data = new JsonData();
        if (propID > -1)
        {
            data["propId"] = propID;
        }
        if (num > -1)
        {
            data["num"] = num;
        }
        if (propPower > -1)
        {
            data["propPower"] = propPower;
        }
        if (propStatus > -1)
        {
            data["propStatus"] = propStatus;
        }
        if (income > -1)
        {
            data["income"] = income;
        }
        if (level > -1)
        {
            data["level"] = level;
        }
        data["seed"] = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
        string url = HttpURLManager.Instance.GetHttpURL("user_cost");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestCostPropSuccess, RequestCostPropFailed, data,true, callback);
    }

    private void RequestCostPropSuccess(string jsonStr)
    {
        Debug.Log("RequestCostPropSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        JsonData responseData = json["data"];
        // The server reply carries the prop's new count; it replaces num on the entry from
        // PlayerInfo.GetUserProp instead of subtracting locally.
        int propID = (int)responseData["propId"];
        int propCount = (int)responseData["num"];
        JsonData propData = PlayerInfo.Instance.GetUserProp(propID);
        propData["num"] = propCount;
        QMsgSender.Instance.SendLogicMsg(QMsgType.RequestCostPropSuccess);
    }

    private void RequestCostPropFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestCostPropFailed");
    }

    // 添加道具
    public void RequestAddProp(int propID, int num= -1, int propPower = -1, int propStatus = -1, int income = -1, UnityAction<string> callback = null, string remark = "", int level=-1)
    {
        JsonData data = new JsonData();
        // propId is always sent; the other fields follow the same above -1 rule as
        // RequestCostProp, and remark is sent only when it is not empty.
        data["propId"] = propID;
        if (num > -1)
        {
            data["num"] = num;
        }
        if (propPower > -1)
        {
            data["propPower"] = propPower;
        }
        if (propStatus > -1)
        {
            data["propStatus"] = propStatus;
        }
        if (income > -1)
        {
            data["income"] = income;
        }
        if (level>-1)
        {
            data["level"] = level;
        }
        if (remark!="")
        {
            data["remark"] = remark;
        }
        data["seed"] = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
        string url = HttpURLManager.Instance.GetHttpURL("user_add");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestAddPropSuccess, RequestAddPropFailed, data,true,callback);
    }

    private void RequestAddPropSuccess(string jsonStr)
    {
        Debug.Log("RequestAddPropSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        JsonData responseData = json["data"];
        int propID = (int)responseData["propId"];
        int propCount = (int)responseData["num"];
        JsonData propData = PlayerInfo.Instance.GetUserProp(propID);
        // A prop not yet held is stored under its ID as the whole reply object; a held one only
        // gets its num replaced with the server's count.
        if (propData == null)
        {
            PlayerInfo.Instance.userPropDic[propID] = responseData;
        }else{
            propData["num"] = propCount;
        }

        this.SendLogicMsg(QMsgType.RequestAddPropSuccess);
    }

    private void RequestAddPropFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestAddPropFailed");
    }

    public void RequestUserPropCostNum(int propID)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        // The prop ID is appended directly to the endpoint; the reply's data is broadcast as
        // user_costPropInfo.
        string url = HttpURLManager.Instance.GetHttpURL("user_costPropInfo") + propID;
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestUserPropCostNumSuccess, RequestUserPropCostNumFailed, data);
    }

    private void RequestUserPropCostNumSuccess(string jsonStr)
    {
        Debug.Log("RequestUserPropCostNumSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        this.SendLogicMsg(QMsgType.user_costPropInfo, json["data"]);
    }

    private void RequestUserPropCostNumFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestUserPropCostNumFailed");
    }

    // 关卡列表
    public void RequestSingleBattleList(int battleID=0)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("single_battleList");
        // Same path rule as RequestADList: a positive battle ID becomes a "/ID" segment, and the
        // default 0 requests the whole progress record.
        if (battleID > 0)
        {
            url = url + "/" + battleID;
        }
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestSingleBattleListSuccess, RequestSingleBattleListFailed, data);
    }

    private void RequestSingleBattleListSuccess(string jsonStr)
    {
        Debug.Log("RequestSingleBattleListSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        // No data means no stage has been finished: the last finished stage is 0 and stage 1 is
        // unlocked.
        if (!json.Contains("data"))
        {
            DataManager.Instance.lastFinishStageIndex = 0;
            DataManager.Instance.allStageClear = false;
            DataManager.Instance.currentUnLockStageIndex = 1;
            this.SendLogicMsg(QMsgType.RequestSingleBattleListSuccess);
            return;
        }

        // battleId is the last stage the player finished, and the next one is unlocked until
        // maxStageCount is reached. With 30 stages, battleId 12 unlocks 13, while battleId 30
        // marks all stages clear and keeps 30 unlocked.
        int lastFinishStageIndex =int.Parse(json["data"]["battleId"].ToString());
        DataManager.Instance.lastFinishStageIndex = lastFinishStageIndex;

        if (lastFinishStageIndex < DataManager.Instance.maxStageCount)
        {
            DataManager.Instance.allStageClear = false;
            DataManager.Instance.currentUnLockStageIndex = lastFinishStageIndex+1;


        }
        else
        {
            DataManager.Instance.allStageClear = true;
            DataManager.Instance.currentUnLockStageIndex = DataManager.Instance.maxStageCount;
        }
        // When only stage 1 is open, the main panel is told to select stage 1; the no-data path
        // above does not send this.
        if (DataManager.Instance.currentUnLockStageIndex<=1)
        {
            QMsgSender.Instance.SendLogicMsg(QMsgType.MainPanel_SetSelectedStageIndex, 1, 1);
        }
       this.SendLogicMsg(QMsgType.RequestSingleBattleListSuccess);
    }

    private void RequestSingleBattleListFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestSingleBattleListFailed");
    }


    // 关卡进度
    public void RequestBattleTotal()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("battle_total");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestBattleTotalSuccess, RequestBattleTotalFailed, data);
    }

    private void RequestBattleTotalSuccess(string jsonStr)
    {
        Debug.Log("RequestBattleTotalSuccess:" + jsonStr);
    }

    private void RequestBattleTotalFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestBattleTotalFailed");
    }

    //全部关卡列表
    public void RequestBattleList(int pageNo, int pageSize)
    {
        JsonData data = new JsonData();
        data["pageNo"] = pageNo;
        data["pageSize"] = pageSize;
        string url = HttpURLManager.Instance.GetHttpURL("battle_list");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestBattleListSuccess, RequestBattleListFailed, data);
    }

    private void RequestBattleListSuccess(string jsonStr)
    {
        Debug.Log("RequestBattleListSuccess:" + jsonStr);
        // The stage table is created once and then updated in place, so stages missing from a
        // later reply keep their earlier entries.
        if (DataManager.Instance.stageServerInfoDic == null)
        {
            DataManager.Instance.stageServerInfoDic = new Dictionary<int, StageServerInfo>();
        }

        JsonData json = JsonMapper.ToObject(jsonStr);
        // Each element of data becomes one StageServerInfo, with id, level, mission and remark
        // read unconditionally.
        for (int k = 0; k < json["data"].Count; k++) {
            StageServerInfo stageServerInfo = new StageServerInfo();
            stageServerInfo.stageID = (int)json["data"][k]["id"];
            stageServerInfo.level = (int)json["data"][k]["level"];
            stageServerInfo.missionAward = (int)json["data"][k]["mission"];
            stageServerInfo.remark = json["data"][k]["remark"].ToString();
            stageServerInfo.rewardList = new List<RewardInfo>();
            // rewards and the optional props are stored as JSON text inside the stage object and
            // parsed again; props fill additionalRewardList, which stays empty when props is
            // absent.
            JsonData rewards = JsonMapper.ToObject(json["data"][k]["rewards"].ToString());
            for (int j = 0;j< rewards.Count;j++)
            {
                RewardInfo rewardInfo = new RewardInfo();
                rewardInfo.rewardID = (int)rewards[j]["id"];
                rewardInfo.rewardNum = float.Parse(rewards[j]["value"].ToString());
                stageServerInfo.rewardList.Add(rewardInfo);
            }
            stageServerInfo.additionalRewardList = new List<RewardInfo>();
            if (json["data"][k].Contains("props"))
            {
                JsonData props = JsonMapper.ToObject(json["data"][k]["props"].ToString());
                for (int j = 0; j < props.Count; j++)
                {
                    RewardInfo rewardInfo = new RewardInfo();
                    rewardInfo.rewardID = (int)props[j]["id"];
                    rewardInfo.rewardNum = float.Parse(props[j]["value"].ToString());
                    stageServerInfo.additionalRewardList.Add(rewardInfo);
                }
            }
            // Keyed by stage id, so a repeated id overwrites the earlier stage info.
            DataManager.Instance.stageServerInfoDic[stageServerInfo.stageID] = stageServerInfo;
        }
    }

    private void RequestBattleListFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestBattleListFailed");
    }


    // 提交闯关记录
    public void RequestBattleScoreUpdate(int battleID,int level,int point,int mission,int num = 1)
    {
        // Sends the stage's result with num defaulting to 1; the reply is only logged, and
        // progress is not refreshed.
        JsonData data = new JsonData();
        data["battleId"] = battleID;
        data["level"] = level;
        data["num"] = num;
        data["missionAward"] = mission;
        data["point"] = point;
        string url = HttpURLManager.Instance.GetHttpURL("battle_scoreUpdate");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestBattleScoreUpdateSuccess, RequestBattleScoreUpdateFailed, data);
    }

    private void RequestBattleScoreUpdateSuccess(string jsonStr)
    {
        Debug.Log("RequestBattleScoreUpdateSuccess:" + jsonStr);
    }

    private void RequestBattleScoreUpdateFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestBattleScoreUpdateFailed");
    }


    /// <summary>
    /// RequestBattleGain and RequestBattleGainProps differ only in their endpoint; both append the
    /// battle ID directly and only log the propsAward they receive.
    /// </summary>
    public void RequestBattleGain(int battleID)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("battle_gain")+ battleID;
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestBattleGainSuccess, RequestBattleGainFailed, data);
    }

    private void RequestBattleGainSuccess(string jsonStr)
    {
        Debug.Log("RequestBattleGainSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        // propsAward is parsed and each entry logged; nothing is stored or credited locally here.
        JsonData rewards = JsonMapper.ToObject(json["data"]["propsAward"].ToString());
        for (int i = 0; i < rewards.Count; i++)
        {
            RewardInfo rewardInfo = new RewardInfo();
            rewardInfo.rewardID = (int)rewards[i]["id"];
            rewardInfo.rewardNum = float.Parse(rewards[i]["value"].ToString());
            Debug.LogError("StageGainRewardInfo ID:" + rewardInfo.rewardID + " Num:" + rewardInfo.rewardNum);
        }
    }

    private void RequestBattleGainFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestBattleGainFailed");
    }

    public void RequestBattleGainProps(int battleID)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("battle_gainProps") + battleID;
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestBattleGainPropsSuccess, RequestBattleGainPropsFailed, data);
    }

    private void RequestBattleGainPropsSuccess(string jsonStr)
    {
        Debug.Log("RequestBattleGainPropsSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        JsonData rewards = JsonMapper.ToObject(json["data"]["propsAward"].ToString());
        for (int i = 0; i < rewards.Count; i++)
        {
            RewardInfo rewardInfo = new RewardInfo();
            rewardInfo.rewardID = (int)rewards[i]["id"];
            rewardInfo.rewardNum = float.Parse(rewards[i]["value"].ToString());
            Debug.LogError("StageGainRewardInfo ID:" + rewardInfo.rewardID + " Num:" + rewardInfo.rewardNum);
        }
    }

    private void RequestBattleGainPropsFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestBattleGainPropsFailed");
    }

    // 关卡重置
    public void RequestBattleReset(int battleID)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("battle_reset") + battleID;
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestBattleResetSuccess, RequestBattleResetFailed, data);
    }

    private void RequestBattleResetSuccess(string jsonStr)
    {
        Debug.Log("RequestBattleResetSuccess:" + jsonStr);
        // After a reset, stage progress is fetched again so the unlock state matches the server.
        RequestSingleBattleList();
    }

    private void RequestBattleResetFailed(int code, string error, string url, JsonData data)
    {
        AlertManager.Instance.ShowTips("关卡重置失败！");
        Debug.Log("RequestBattleResetFailed");
    }

    //任务列表
    public void RequestTaskList(int pageNo, int pageSize, List<int> typeids, bool showWaiting = true, UnityAction<string> callback = null)
    {
        JsonData data = new JsonData();
        data["pageNo"] = pageNo;
        data["pageSize"] = pageSize;
        // typeids is sent only when non-empty, so an empty list requests tasks of every type;
        // RequestTaskDetail always sends it.
        if (typeids.Count > 0)
        {
            data["typeids"] = StaticFunction.Instance.GetJsonDataArrayFromList(typeids);
        }
        string url = HttpURLManager.Instance.GetHttpURL("task_list");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestTaskListSuccess, RequestTaskListFailed, data, showWaiting, callback);
    }

    private void RequestTaskListSuccess(string jsonStr)
    {
        Debug.Log("RequestTaskListSuccess:" + jsonStr);
        // Both task tables are created once and kept across calls.
        if (DataManager.Instance.taskBaseInfoDic == null)
        {
            DataManager.Instance.taskBaseInfoDic = new Dictionary<int, TaskBaseInfo>();
        }
        if (DataManager.Instance.taskInfoDic == null)
        {
            DataManager.Instance.taskInfoDic = new Dictionary<int, TaskInfo>();
        }

        JsonData json = JsonMapper.ToObject(jsonStr);
        JsonData dataList = json["data"];
        for (int i= 0; i < dataList.Count; i++) {
            TaskBaseInfo taskBaseInfo = new TaskBaseInfo();
            taskBaseInfo.taskID = (int)dataList[i]["id"];
            taskBaseInfo.taskDec = dataList[i]["title"].ToString();
            taskBaseInfo.taskType = (int)dataList[i]["typeid"];
            JsonData rewards = JsonMapper.ToObject(dataList[i]["rewards"].ToString());
            // Only the first reward is read, as the loop runs for j = 0 alone; rewards must have
            // at least one entry.
            for (int j = 0; j < 1; j++)
            {
                taskBaseInfo.taskRewardItemID = (int)rewards[j]["id"];
                taskBaseInfo.taskRewardItemCount = float.Parse(rewards[j]["value"].ToString());
            }
            // The needed count is the last ':'-separated piece of script with its final character
            // removed, so "a:b:12;" gives "12;" and then 12.
            string[] scriptParts = dataList[i]["script"].ToString().Split(':');
            string needNum = scriptParts[scriptParts.Length-1];
            taskBaseInfo.taskNeedItemCount = int.Parse(needNum.Substring(0,needNum.Length-1)) ;
            // The first stored entry for a task ID wins; later list replies do not replace
            // existing base or progress entries.
            if (!DataManager.Instance.taskBaseInfoDic.ContainsKey(taskBaseInfo.taskID))
            {
                DataManager.Instance.taskBaseInfoDic[taskBaseInfo.taskID] = taskBaseInfo;
            }
            TaskInfo taskInfo = new TaskInfo();
            taskInfo.taskID = taskBaseInfo.taskID;
            taskInfo.taskDec = taskBaseInfo.taskDec;
            taskInfo.taskType = taskBaseInfo.taskType;
            taskInfo.taskRewardItemID = taskBaseInfo.taskRewardItemID;
            taskInfo.taskRewardItemCount = taskBaseInfo.taskRewardItemCount;
            taskInfo.taskNeedItemCount = taskBaseInfo.taskNeedItemCount;
            if (!DataManager.Instance.taskInfoDic.ContainsKey(taskInfo.taskID))
            {
                DataManager.Instance.taskInfoDic[taskInfo.taskID] = taskInfo;
            }
        }

    }

    private void RequestTaskListFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestTaskListFailed");
    }

    //任务完成详情
    public void RequestTaskDetail(int pageNo, int pageSize, List<int> typeids, bool showWaiting = true, UnityAction<string> callback = null)
    {
        JsonData data = new JsonData();
        data["pageNo"] = pageNo;
        data["pageSize"] = pageSize;
        data["typeids"] = StaticFunction.Instance.GetJsonDataArrayFromList(typeids);
        string url = HttpURLManager.Instance.GetHttpURL("task_detail");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestTaskDetailSuccess, RequestTaskDetailFailed, data,showWaiting,callback);
    }

    private void RequestTaskDetailSuccess(string jsonStr)
    {
        Debug.Log("RequestTaskDetailSuccess:" + jsonStr);

        JsonData json = JsonMapper.ToObject(jsonStr);
        JsonData dataList = json["data"];
        for (int i = 0; i < dataList.Count; i++)
        {
            int taskID = (int)dataList[i]["taskId"];
            // The indexer throws when the task ID was not stored by RequestTaskListSuccess, so the
            // list reply must be processed before the detail reply.
            TaskInfo taskInfo = DataManager.Instance.taskInfoDic[taskID];

            taskInfo.taskCurrentItemCount = (int)dataList[i]["finishNum"];
            taskInfo.id = (int)dataList[i]["id"];
            // gain and finish arrive as integers: 0 maps to false and any other value to true.
            if ((int)dataList[i]["gain"] == 0)
            {
                taskInfo.isTaskRewardGeted = false;
            }
            else
            {
                taskInfo.isTaskRewardGeted = true;
            }
            if ((int)dataList[i]["finish"] == 0)
            {
                taskInfo.isTaskFinished = false;
            }
            else
            {
                taskInfo.isTaskFinished = true;
            }
            // hidden must be a JSON boolean for this cast to work.
            taskInfo.isHidden = (bool)dataList[i]["hidden"];
        }
        QMsgSender.Instance.SendLogicMsg(QMsgType.RequestTaskDetailSuccess);
    }

    private void RequestTaskDetailFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestTaskDetailFailed");
    }

    //领取任务
    public void RequestTaskGain(int taskID, int chooseNum = 0, UnityAction<string> callback = null)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        // The task ID and the choice become path segments, so task 7 with the default choice 0
        // gives base + "7/0".
        string url = HttpURLManager.Instance.GetHttpURL("task_gain") + taskID+"/"+ chooseNum;
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestTaskGainSuccess, RequestTaskGainFailed, data,true,callback);
    }

    private void RequestTaskGainSuccess(string jsonStr)
    {

        Debug.Log("RequestTaskGainSuccess:" + jsonStr);

        JsonData json = JsonMapper.ToObject(jsonStr);
        int code = (int)json["code"];
        string msg = json["msg"].ToString();
        // A code of -1 shows a failure tip with the server's msg and leaves the task untouched;
        // other codes proceed.
        if (code == -1)
        {
            AlertManager.Instance.ShowTips("提现失败，"+msg+"！");
            return;
        }

        JsonData taskData = json["data"];
        int taskID = (int)taskData["taskId"];
        // Task progress and flags are refreshed from the reply the same way as in
        // RequestTaskDetailSuccess, and the task must already be in taskInfoDic.
        TaskInfo taskInfo = DataManager.Instance.taskInfoDic[taskID];
        taskInfo.taskCurrentItemCount = (int)taskData["finishNum"];
        taskInfo.id = (int)taskData["id"];
        if ((int)taskData["gain"] == 0)
        {
            taskInfo.isTaskRewardGeted = false;
        }
        else
        {
            taskInfo.isTaskRewardGeted = true;
        }
        if ((int)taskData["finish"] == 0)
        {
            taskInfo.isTaskFinished = false;
        }
        else
        {
            taskInfo.isTaskFinished = true;
        }
        JsonData rewards = JsonMapper.ToObject(taskData["rewards"].ToString());
        RewardInfo rewardInfo = new RewardInfo();
        // Only the first reward entry decides what the client does next.
        rewardInfo.rewardID = (int)rewards[0]["id"];
        rewardInfo.rewardNum = float.Parse(rewards[0]["value"].ToString());
        Debug.LogError("taskInfo.taskType:"+ taskInfo.taskType);
        // Type 11 lowers local gold by the reward scaled by 10000 and truncated, so a reward of
        // 0.5 takes 5000. Type 38 only shows the tip panel. All other types show the reward panel
        // and credit the reward.
        if (taskInfo.taskType == 11)
        {
            PlayerInfo.Instance.gold = PlayerInfo.Instance.gold - (int)(rewardInfo.rewardNum * 10000);
            MainUIManager.Instance.ShowHappyTipPanel("提现成功\n红包已发到微信钱包！", "温馨提示");
            QMsgSender.Instance.SendLogicMsg(QMsgType.RefreshMoney);
        }
        else
        {
            if (taskInfo.taskType == 38)
            {
                MainUIManager.Instance.ShowHappyTipPanel("提现成功\n红包已发到微信钱包！", "温馨提示");
            }
            else
            {
                MainUIManager.Instance.ShowGatherCropsSuccessPanel(rewardInfo);
                if (rewardInfo.rewardID == 1)
                {
                    // For reward ID 1, the held count plus the reward is compared with the amount
                    // needed at the current level. With 100 needed, 80 held and a reward of 30,
                    // the total of 110 reaches it, so the level goes up and 100 is spent through
                    // RequestCostProp; otherwise RequestAddProp(1, 0) is sent.
                    int expNeedForUpLevel = DataManager.Instance.GetExpByLevel(PlayerInfo.Instance.playerLevel);
                    if (PlayerInfo.Instance.GetPropCount(1) + (int)rewardInfo.rewardNum >= expNeedForUpLevel)
                    {
                        PlayerInfo.Instance.playerLevel += 1;
                        // Reaching level 6, 9 or 12 also sends the farm-land unlock message with
                        // the new level.
                        if (PlayerInfo.Instance.playerLevel == 6 || PlayerInfo.Instance.playerLevel == 9 || PlayerInfo.Instance.playerLevel == 12)
                        {
                            QMsgSender.Instance.SendLogicMsg(QMsgType.Farm__UpLevel_Unlock_FarmLand, PlayerInfo.Instance.playerLevel);
                        }
                        // The positional arguments leave propPower, propStatus and income unset
                        // and put 1 in the level field.
                        Instance.RequestCostProp(1, expNeedForUpLevel, -1, -1, -1, null, 1);
                    }
                    else
                    {
                        RequestAddProp(1, 0);
                    }
                }
                else
                {
                    // A gold reward is credited locally and both gold displays are refreshed
                    // before the add request goes out.
                    if (rewardInfo.rewardID == PlayerAttribute.Gold)
                    {
                        PlayerInfo.Instance.setGold(rewardInfo.rewardNum);
                        QMsgSender.Instance.SendLogicMsg(QMsgType.RefreshMoney);
                        QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.MainPanel_UpdateGold);
                    }
                    // num 0 is above -1, so the request includes num 0 for the rewarded prop.
                    RequestAddProp(rewardInfo.rewardID, 0);
                }
            }
        }
        // Sent on every path past the code check, after any follow-up requests have been started.
        QMsgSender.Instance.SendLogicMsg(QMsgType.RequestTaskGainSuccess);
    }

    private void RequestTaskGainFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestTaskGainFailed");
    }

    public void RequestTaskUnGainNum(List<int> typeids = null, UnityAction<string> callback = null)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        // The type IDs are joined with commas and appended to the endpoint, so [11, 16] adds
        // "11,16"; the waiting flag is false for this call.
        string typestr = StaticFunction.Instance.JoinListWithChar(typeids, ',');
        string url = HttpURLManager.Instance.GetHttpURL("task_unGainNum") + typestr;
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestTaskUnGainNumSuccess, RequestTaskUnGainNumFailed, data,false, callback);
    }

    private void RequestTaskUnGainNumSuccess(string jsonStr)
    {

        Debug.Log("RequestTaskUnGainNumSuccess:" + jsonStr);
    }

    private void RequestTaskUnGainNumFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestTaskUnGainNumFailed");
    }

    public void RequestCheckFinishTask(int typeID = -1, int num = -1, int taskID = -1)
    {
        JsonData data = new JsonData();
        // Same optional-field rule as RequestCostProp: typeid, num and taskid are sent only when
        // above -1, plus the time seed.
        if (typeID>-1)
        {
            data["typeid"] = typeID;
        }
        if (num > -1)
        {
            data["num"] = num;
        }
        if (taskID>-1)
        {
            data["taskid"] = taskID;
        }
        data["seed"] = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
        string url = HttpURLManager.Instance.GetHttpURL("task_checkFinishTask");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestCheckFinishTaskSuccess, RequestCheckFinishTaskFailed, data);
    }

    private void RequestCheckFinishTaskSuccess(string jsonStr)
    {
        Debug.Log("RequestCheckFinishTaskSuccess:" + jsonStr);
    }

    private void RequestCheckFinishTaskFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestCheckFinishTaskFailed");
    }

    public void RequestTaskResetStatus(int typeID = -1, int num = -1, int taskID = -1)
    {
        JsonData data = new JsonData();
        if (typeID > -1)
        {
            data["typeid"] = typeID;
        }
        if (num > -1)
        {
            data["num"] = num;
        }
        if (taskID > -1)
        {
            data["taskid"] = taskID;
        }
        data["seed"] = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);
        string url = HttpURLManager.Instance.GetHttpURL("task_resetStatus");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestTaskResetStatusSuccess, RequestTaskResetStatusFailed, data);
    }

    private void RequestTaskResetStatusSuccess(string jsonStr)
    {
        Debug.Log("RequestTaskResetStatusSuccess:" + jsonStr);
    }

    private void RequestTaskResetStatusFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestTaskResetStatusFailed");
    }


    // 签到列表
    public void RequestSignList(int pageNo, int pageSize)
    {
        JsonData data = new JsonData();
        data["pageNo"] = pageNo;
        data["pageSize"] = pageSize;
        string url = HttpURLManager.Instance.GetHttpURL("sign_list");
        Debug.Log("url:" + url);
        // Passes false in the position RequestTaskList uses for showWaiting; the parsed reply is
        // broadcast as sign_list.
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestSignListSuccess, RequestSignListFailed, data,false);
    }

    private void RequestSignListSuccess(string jsonStr)
    {
        Debug.Log("RequestSignListSuccess:" + jsonStr);
        JsonData json = JsonMapper.ToObject(jsonStr);
        this.SendLogicMsg(QMsgType.sign_list, json);
    }

    private void RequestSignListFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestSignListFailed");
    }

    //签到功能
    public void RequestSignGain()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        string url = HttpURLManager.Instance.GetHttpURL("sign_gain");
        Debug.Log("url:" + url);
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, RequestSignGainSuccess, RequestSignGainFailed, data);
    }

    private void RequestSignGainSuccess(string jsonStr)
    {
        Debug.Log("RequestSignGainSuccess:" + jsonStr);

        // The reply is parsed but not used beyond the log.
        JsonData json = JsonMapper.ToObject(jsonStr);
    }

    private void RequestSignGainFailed(int code, string error, string url, JsonData data)
    {
        Debug.Log("RequestSignGainFailed");
    }


}
