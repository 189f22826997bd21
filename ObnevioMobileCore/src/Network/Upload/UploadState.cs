/*
 * Upload lifecycle, from not ready through processing to done or failed.
 */
namespace Obnevio.Mobile.Core.Network.Upload
{
    public enum UploadState
    {
        NotReady,
        Ready,
        Processing,
        Done,
        Failed
    }
}
