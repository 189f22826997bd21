/*
 * Provides ExternalFileStore behavior under the IOfflineFileStore interface. Both constructors
 * only forward to the base class, passing appendDefaultPath and basePath through unchanged.
 */
using Obnevio.Mobile.Core.Util;
using MvvmCross.Plugin.File;
using Obnevio.Mobile.Droid.View.Document;

namespace Obnevio.Mobile.Droid.Util
{
    public class OfflineFileStore : Droid.Bindings.Views.ExternalFileStore, IOfflineFileStore
    {
        public OfflineFileStore()
        { }
        public OfflineFileStore(bool appendDefaultPath, string basePath) : base(appendDefaultPath, basePath)
        { }
    }
}
