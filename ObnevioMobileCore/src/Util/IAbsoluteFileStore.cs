/*
 * MvvmCross file store extended with file-name and URI path lookups.
 */
using MvvmCross.Plugin.File;

namespace Obnevio.Mobile.Core.Util
{
    public interface IAbsoluteFileStore : IMvxFileStore
    {
        string GetFileName(string path);

        string GetUriPath(string path);
    }
}
