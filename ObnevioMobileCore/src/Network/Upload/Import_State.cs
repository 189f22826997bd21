/*
 * Import outcome states, including in-progress and unknown.
 */
namespace Obnevio.Mobile.Core.Network.Upload
{
    public enum Import_State
    {
        IN_PROGRESS,
        COMPLETE,
        FAILED,
        CANCELED,
        UNKNOWN
    }
}
