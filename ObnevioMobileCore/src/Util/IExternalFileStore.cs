using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using MvvmCross.Plugin.File;

namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// A file store in shared external storage, where documents are copied so that other apps can
    /// open them.
    /// </summary>
    public interface IExternalFileStore : IMvxFileStore
    {
        /// <summary>
        /// The external path an edoc is copied to, named after its entry.
        /// </summary>
        string ExternalPath(Edoc edoc);

        bool TryCopyEdocFromLocalToExternal(Edoc edoc, bool deleteExistingExternal, out string message);

        /// <summary>
        /// Copies a local file, decrypting it with iv when isEncrypted, to the external store
        /// under filename. With copy set an existing external file is replaced. On failure message
        /// holds the reason.
        /// </summary>
        bool TryCopyEdocFromLocalToExternal(string localPath, string filename, bool isEncrypted, string iv, bool copy, out string message);

        /// <summary>
        /// Deletes the files copied to the external store.
        /// </summary>
        void ClearExternalEdocs();
    }
}
