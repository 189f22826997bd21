/*
 * Age buckets for past dates, numbered 0 (Future) through 7 (Older).
 */
namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    public enum AgoType
    {
        Future,
        Today,
        ThisWeek,
        LastWeek,
        TwoWeeksAgo,
        ThreeWeeksAgo,
        LastMonth,
        Older
    }
}
