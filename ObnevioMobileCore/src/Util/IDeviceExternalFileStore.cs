/*
 * Secure file store for external storage that reports whether it is writable.
 */
namespace Obnevio.Mobile.Core.Util
{
    public interface IDeviceExternalFileStore : ISecureFileStore
    {
        bool IsExternalStorageWritable { get; }
    }
}
