/*
 * Listener for SDK start-up, told of success or given a failure message.
 */
namespace AnyThinkAds.Api
{
    public interface ATSDKInitListener
    {
        void initSuccess();

        void initFail(string message);
    }
}
