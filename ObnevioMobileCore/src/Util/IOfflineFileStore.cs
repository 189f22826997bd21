using MvvmCross.Plugin.File;

namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// The file store that holds the files kept for offline use.
    /// </summary>
    public interface IOfflineFileStore : IMvxFileStore
    {
    }
}
