using UnityEngine;
using WeChatSDK;

/// <summary>
/// WeChat sign-in for binding the account: the SDK's answer (open id, union id, access token) is
/// kept here and sent to the server through HttpManager.RequestUserInfo.
/// </summary>
public class WeChatManager : MonoBehaviour
{
    public static WeChatManager Instance;

    private const string appId = "wx3a5c7e9b1d2f4a6c";

    public string wxopenId = "";
    public string wxunionid = "";
    public string wx_access_token = "";

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
    }

    public void WeChatLogin()
    {
        WXAPI.SendAuth(appId, "snsapi_userinfo", OnWeChatLogin);
    }

    void OnWeChatLogin(WXAuthResult result)
    {
        // errCode 0 is success; a cancelled or refused sign-in sends nothing to the server.
        if (result.errCode != 0)
        {
            Debug.Log("WeChatLogin failed: " + result.errCode);
            AlertManager.Instance.ShowTips("微信授权失败！");
            return;
        }
        wxopenId = result.openId;
        wxunionid = result.unionId;
        wx_access_token = result.accessToken;
        HttpManager.Instance.RequestUserInfo();
    }
}
