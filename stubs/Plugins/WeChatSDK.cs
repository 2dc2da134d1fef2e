// Stand-in for the WeChat open SDK's sign-in: there is no WeChat app here, so each login answers at once.
using System;

namespace WeChatSDK
{
    public class WXAuthResult
    {
        public int errCode;
        public string openId;
        public string unionId;
        public string accessToken;
    }

    public static class WXAPI
    {
        /// <summary>Answers with errCode 0 and fresh open id, union id and access token made for this call.</summary>
        public static void SendAuth(string appId, string scope, Action<WXAuthResult> callback)
        {
            string id = Guid.NewGuid().ToString("N");
            callback(new WXAuthResult
            {
                errCode = 0,
                openId = "o" + id.Substring(0, 27),
                unionId = "u" + id.Substring(5, 27),
                accessToken = "wx" + Guid.NewGuid().ToString("N")
            });
        }
    }
}
