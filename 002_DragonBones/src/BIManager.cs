/*
 * Sets up the analytics SDK for the whole session as a persistent singleton and passes events on
 * to it. Awake calibrates time from the local clock and then from an NTP server. Start turns on
 * automatic app start, end and install tracking, registers this object for dynamic properties,
 * identifies the user by device id and flushes.
 */
using System.Collections.Generic;
using UnityEngine;
using ThinkingAnalytics;

public class BIManager :  MonoBehaviour, IDynamicSuperProperties
{
    public static BIManager Instance;

	/// <summary>
	/// Builds a new dictionary with the current local time on every call; it becomes active once
	/// Start registers this object as the provider.
	/// </summary>
	public Dictionary<string, object> GetDynamicSuperProperties()
	{
		Dictionary<string, object> result = new Dictionary<string, object>();
		result.Add("KEY_DYNAMIC_Time", System.DateTime.Now);
		return result;
	}


	private void Awake()
    {
        DontDestroyOnLoad(this);

        Instance = this;

        ThinkingAnalyticsAPI.CalibrateTime(StaticFunction.Instance.ConvertDateTimeToLong(System.DateTime.Now));
        ThinkingAnalyticsAPI.CalibrateTimeWithNtp("ntp.aliyun.com");
    }

    // Start is called before the first frame update
    void Start()
    {
        ThinkingAnalyticsAPI.EnableAutoTrack(AUTO_TRACK_EVENTS.APP_START | AUTO_TRACK_EVENTS.APP_END | AUTO_TRACK_EVENTS.APP_INSTALL);
        ThinkingAnalyticsAPI.SetDynamicSuperProperties(this);
        // 渠道记录
        ThinkingAnalyticsAPI.setChannel("fkcyx");
        ThinkingAnalyticsAPI.Identify(ThinkingAnalyticsAPI.GetDeviceId());

        Debug.Log("TA.TAExample - current disctinct ID is: " + ThinkingAnalyticsAPI.GetDistinctId());
        Debug.Log("TA.TAExample - the device ID is: " + ThinkingAnalyticsAPI.GetDeviceId());

        ThinkingAnalyticsAPI.Flush();
    }
    /// <summary>
    /// Callers reach this through Instance, which is set in Awake.
    /// </summary>
    public void Track(string eventName, Dictionary<string, object> properties)
    {
        ThinkingAnalyticsAPI.Track(eventName, properties, "");
    }
}
