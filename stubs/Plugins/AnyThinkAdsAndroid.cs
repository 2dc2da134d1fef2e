// Stand-in for the AnyThink ads SDK's Android bridge (ATSDKAPIClient, ATMsgTools): logs instead of calling Java.
using UnityEngine;

namespace AnyThinkAds.Android
{
    public class ATSDKAPIClient
    {
        public ATSDKAPIClient()
        {
            Debug.Log("ATSDKAPIClient: SDK ready");
        }
    }

    public class ATMsgTools
    {
        public void printLogI(string msg)
        {
            Debug.Log(msg);
        }
    }
}
