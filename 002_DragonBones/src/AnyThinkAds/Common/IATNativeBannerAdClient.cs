/*
 * Native banner ad client contract keyed by placement id: load, check readiness, show in an ATRect
 * with string options, and remove.
 */
using System.Collections.Generic;
using AnyThinkAds.Api;

namespace AnyThinkAds.Common
{
    public interface IATNativeBannerAdClient
    {
        void loadAd(string placementId, string mapJson);

        bool adReady(string placementId);

        void setListener(ATNativeBannerAdListener listener);

        void showAd(string placementId, ATRect rect, Dictionary<string, string> pairs);

        void removeAd(string placementId);
    }
}
