/*
 * Lifecycle states of an asynchronous job, from not started to finished or cancelled.
 */
namespace Obnevio.Mobile.Core.Network.Upload
{
    public enum AsynchronousBaseClass_State
    {
        NOT_STARTED,
        PROCESSING,
        FAILED,
        FINISHED,
        CANCELLED
    }
}
