/*
 * Listener that receives the user's location as an integer code.
 */
namespace AnyThinkAds.Api
{
    public interface ATGetUserLocationListener
    {
        void didGetUserLocation(int location);
    }
}
