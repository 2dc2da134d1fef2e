// Stand-in for the ThinkingAnalytics (ThinkingData) SDK: events go to Debug.Log and a list, not to a server.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ThinkingAnalytics
{
    [Flags]
    public enum AUTO_TRACK_EVENTS
    {
        NONE = 0,
        APP_START = 1,
        APP_END = 2,
        APP_CRASH = 16,
        APP_INSTALL = 32,
        ALL = APP_START | APP_END | APP_CRASH | APP_INSTALL
    }

    public interface IDynamicSuperProperties
    {
        Dictionary<string, object> GetDynamicSuperProperties();
    }

    /// <summary>An event as Track received it, with the dynamic super properties at that moment.</summary>
    public class TrackedEvent
    {
        public string eventName;
        public Dictionary<string, object> properties;
        public Dictionary<string, object> superProperties;
    }

    /// <summary>
    /// Track logs one line and keeps the last 100 events in TrackedEvents (oldest first); Engine.Reset
    /// clears the events, the super-property source, the channel and the identity.
    /// </summary>
    public static class ThinkingAnalyticsAPI
    {
        public static readonly List<TrackedEvent> TrackedEvents = new List<TrackedEvent>();
        static readonly string deviceId = Guid.NewGuid().ToString("N");
        static IDynamicSuperProperties dynamicSuperProperties;
        static string distinctId;
        static string channel;
        static long timeOffsetMs;

        static ThinkingAnalyticsAPI()
        {
            Engine.OnReset += () =>
            {
                TrackedEvents.Clear();
                dynamicSuperProperties = null;
                distinctId = null;
                channel = null;
            };
        }

        public static void CalibrateTime(long timestamp)
        {
            timeOffsetMs = timestamp - DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }

        /// <summary>No network here: the local clock stands for the NTP server's.</summary>
        public static void CalibrateTimeWithNtp(string ntpServer)
        {
            timeOffsetMs = 0;
        }

        public static void EnableAutoTrack(AUTO_TRACK_EVENTS events, string appId = "")
        {
            // Only APP_START gives an event here, recorded at once. The SDK also records app end,
            // crash and install events when they happen.
            if ((events & AUTO_TRACK_EVENTS.APP_START) != 0) Track("ta_app_start", new Dictionary<string, object>(), appId);
        }

        public static void SetDynamicSuperProperties(IDynamicSuperProperties dynamicSuperProperties, string appId = "")
        {
            ThinkingAnalyticsAPI.dynamicSuperProperties = dynamicSuperProperties;
        }

        public static void setChannel(string channel)
        {
            ThinkingAnalyticsAPI.channel = channel;
        }

        public static void Identify(string distinctId, string appId = "")
        {
            ThinkingAnalyticsAPI.distinctId = distinctId;
        }

        public static string GetDeviceId() { return deviceId; }

        public static string GetDistinctId(string appId = "") { return distinctId ?? deviceId; }

        /// <summary>
        /// Flush does nothing in this stub, while the SDK sends its cached events to the server.
        /// </summary>
        public static void Flush(string appId = "") { }

        /// <summary>
        /// appId is ignored here, so every call shares one instance, unlike the SDK, which keeps
        /// separate instances per app id.
        /// </summary>
        public static void Track(string eventName, Dictionary<string, object> properties, string appId = "")
        {
            TrackedEvent e = new TrackedEvent
            {
                eventName = eventName,
                properties = properties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(properties),
                superProperties = dynamicSuperProperties == null ? new Dictionary<string, object>()
                    : new Dictionary<string, object>(dynamicSuperProperties.GetDynamicSuperProperties())
            };
            if (channel != null) e.superProperties["#channel"] = channel;
            TrackedEvents.Add(e);
            if (TrackedEvents.Count > 100) TrackedEvents.RemoveAt(0);
            Debug.Log("TA.Track " + eventName + " " + Format(e.properties) + " super " + Format(e.superProperties)
                + " (" + GetDistinctId() + ")");
        }

        static string Format(Dictionary<string, object> d)
        {
            return "{" + string.Join(", ", d.Select(p => p.Key + ": " + p.Value)) + "}";
        }
    }
}
