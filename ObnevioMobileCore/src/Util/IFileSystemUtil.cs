/*
 * File helpers: newest file in a folder with its bytes, resource bytes, size and checksum.
 */
namespace Obnevio.Mobile.Core.Util
{
    public interface IFileSystemUtil
    {
        string GetLatestCreatedFile(string folderPath, out byte[] data);
        byte[] GetResourceFile(string path);

        ulong GetFileSizeInBytes(string path);

        string GetCheckSum(string path);
    }
}
