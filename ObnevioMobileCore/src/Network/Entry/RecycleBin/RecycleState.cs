/*
 * Progress states of a recycle operation, numbered 0 to 4.
 */
namespace Obnevio.Mobile.Core.Network.Entry.RecycleBin
{
    public enum RecycleState
    {
        NOT_STARTED,
        ABORTED,
        FAILED,
        FINISHED,
        IN_PROGRESS,
    }
}
