/*
 * Image processing outcome: still processing, done, or finished with errors.
 */
namespace Obnevio.Mobile.Core.Network.Upload
{
    public enum ImageProcessingState
    {
        Processing,
        Done,
        HasErrors,
    }
}
