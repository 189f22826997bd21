/*
 * Caller info for analytics: checked with CanGetCallerInfo, read, then passed to event tracking.
 */
namespace Obnevio.Mobile.Core.Util
{
    public interface IAnalyticsUtil
    {
        bool CanGetCallerInfo();

        string GetCallerInfo();

        void TrackEventWithCallerInfo(string callerInfo);
    }
}
