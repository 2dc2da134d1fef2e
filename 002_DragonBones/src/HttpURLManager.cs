/*
 * Builds server request URLs. A lazily created single instance maps request keys to paths, and
 * GetHttpURL joins the base address to the path. The base comes from the FARM_SERVER_URL
 * environment variable when it is set, and from a built-in local address otherwise.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Server addresses: the base address (env FARM_SERVER_URL, default http://127.0.0.1:5080) plus
/// one path per request key, e.g. "prizeInfo_gain" gives http://127.0.0.1:5080/prizeInfo/gain/.
/// Callers append ids after the last '/'.
/// </summary>
public class HttpURLManager
{
    private static HttpURLManager instance;
    /// <summary>
    /// Created on first access; the private constructor keeps this the only instance.
    /// </summary>
    public static HttpURLManager Instance {
        get
        {
            if (instance == null)
                instance = new HttpURLManager();
            return instance;
        }
    }

    /// <summary>
    /// Every key HttpManager asks for, with its path.
    /// </summary>
    Dictionary<string, string> urlDic = new Dictionary<string, string>()
    {
        { "user_find", "user/find" },
        { "user_register", "user/register" },
        { "user_token", "user/token" },
        { "user_auth", "user/auth" },
        { "user_info", "user/info" },
        { "user_ping", "user/ping" },
        { "game_info", "game/info" },
        { "update_vitality", "update/vitality" },
        { "game_config", "game/config" },
        { "ad_list", "ad/list" },
        { "ad_finish", "ad/finish" },
        { "ad_h5", "ad/h5" },
        { "withdraw_list", "withdraw/list" },
        { "withdraw_create", "withdraw/create" },
        { "findWithdraw", "findWithdraw" },
        { "withdraw_withdrawDayList", "withdraw/withdrawDayList" },
        { "prizeInfo_info", "prizeInfo/info" },
        { "prizeInfo_prizewinning", "prizeInfo/prizewinning" },
        { "prizeInfo_list", "prizeInfo/list" },
        { "prizeInfo_gain", "prizeInfo/gain" },
        { "profitTaskinfo_list", "profitTaskinfo/list" },
        { "profitTaskinfo_detail", "profitTaskinfo/detail" },
        { "profitTaskinfo_gain", "profitTaskinfo/gain" },
        { "profitTaskinfo_reset", "profitTaskinfo/reset" },
        { "game_prop", "game/prop" },
        { "user_prop", "user/prop" },
        { "user_cost", "user/cost" },
        { "user_add", "user/add" },
        { "user_costPropInfo", "user/costPropInfo" },
        { "single_battleList", "single/battleList" },
        { "battle_total", "battle/total" },
        { "battle_list", "battle/list" },
        { "battle_scoreUpdate", "battle/scoreUpdate" },
        { "battle_gain", "battle/gain" },
        { "battle_gainProps", "battle/gainProps" },
        { "battle_reset", "battle/reset" },
        { "task_list", "task/list" },
        { "task_detail", "task/detail" },
        { "task_gain", "task/gain" },
        { "task_unGainNum", "task/unGainNum" },
        { "task_checkFinishTask", "task/checkFinishTask" },
        { "task_resetStatus", "task/resetStatus" },
        { "sign_list", "sign/list" },
        { "sign_gain", "sign/gain" },
    };

    HttpURLManager()
    {
    }

    /// <summary>
    /// The setting is read on each call. An unknown key throws KeyNotFoundException.
    /// </summary>
    public string GetHttpURL(string key)
    {
        string baseUrl = Environment.GetEnvironmentVariable("FARM_SERVER_URL");
        // An unset variable and one set to an empty string both fall back to the built-in address.
        if (string.IsNullOrEmpty(baseUrl))
            baseUrl = "http://127.0.0.1:5080";
        // TrimEnd drops every trailing slash of the base, so a base ending in '/' or '//' still
        // gives exactly one slash before the path, and the result always ends with '/'; e.g. key
        // task_gain gives the base plus "/task/gain/".
        return baseUrl.TrimEnd('/') + "/" + urlDic[key] + "/";
    }
}
