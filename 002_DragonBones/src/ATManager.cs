/*
 * Holds static message-tool and SDK client objects; loadToolsPlugins creates the message tools,
 * then calls init, which creates the SDK client only once.
 */
using AnyThinkAds.Android;
using AnyThinkAds.Api;
using AnyThinkAds.Common;
using UnityEngine;

public class ATManager
{
    public static ATMsgTools msgTools;
    private static ATSDKAPIClient sdkInitHelper;
    public static ATNativeAdView anyThinkNativeAdView;

    public static void loadToolsPlugins()
    {
        msgTools = new ATMsgTools();
        init();
    }

    public static void printLogI(string msg)
    {
        // msgTools stays null until loadToolsPlugins has run.
        msgTools.printLogI(msg);
    }

    public static void init()
    {
        Debug.Log("manager init---->");
        if(sdkInitHelper == null)
        {
            sdkInitHelper = new ATSDKAPIClient();
        }
    }
}
