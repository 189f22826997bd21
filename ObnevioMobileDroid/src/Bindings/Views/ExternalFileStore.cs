/*
 * Copies document files into an "edocs" folder under the app's internal files directory and clears
 * that folder again. Every path this store builds goes through the AppendPath override: it
 * URL-encodes the relative name and joins it to RootFolder, and it ignores the base path given to
 * the constructor. A copy first picks whichever store, device external or secure, already holds
 * the source. It then reuses or replaces an existing target and writes the file, either decrypted
 * through memory or by a plain file copy. Failures come back as a false result with a message
 * rather than as an exception.
 */
using Android.App;
using Java.IO;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Android;
using MvvmCross.Plugin.File;
using System;
using System.IO;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class ExternalFileStore : MvxIoFileStoreBase, IExternalFileStore
    {
        public ExternalFileStore() : base(true, MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext.FilesDir.Path)
        {
        }

        public ExternalFileStore(bool appendDefaultPath, string basePath) : base(appendDefaultPath, basePath)
        {
        }

        /// <summary>
        /// Evaluated on every access from the application context, so it always points at "edocs"
        /// inside the current files directory.
        /// </summary>
        private static string RootFolder
        {
            get { return Path.Combine(Application.Context.FilesDir.AbsolutePath, "edocs"); }
        }

        private void EnsureExternalRootFolderExists()
        {
            // Creates the root folder by passing an empty relative path to the base class's folder
            // creation.
            EnsureFolderExists("");
        }

        protected override string AppendPath(string path)
        {
            // Encoding happens before joining, so characters that URL encoding escapes in an entry
            // name never appear raw in the final path.
            string newPath = Path.Combine(RootFolder, MvvmCross.Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(path));
            return newPath;
        }

        public string ExternalPath(Edoc edoc)
        {
            // The name is the entry's name, a dot and the edoc extension, so a "Report" entry with
            // extension "pdf" maps to the encoded "Report.pdf" under RootFolder.
            var fileName = MvvmCross.Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(edoc.EntryId).Entity.Name + "." + edoc.Extension;

            return AppendPath(fileName);
        }

        public bool TryCopyEdocFromLocalToExternal(Edoc edoc, bool deleteExistingExternal, out string message)
        {
            var localPath = edoc.LocalLocation;
            var filename = MvvmCross.Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(edoc.EntryId).Entity.Name + "." + edoc.Extension;
            return TryCopyEdocFromLocalToExternal(localPath, filename, edoc.IsEncrypted, edoc.Iv, deleteExistingExternal, out message);
        }

        public bool TryCopyEdocFromLocalToExternal(string localPath, string filename, bool isEncrypted, string iv, bool deleteExistingExternal, out string message)
        {
            try
            {
                ISecureFileStore secureFileStore;

                // The device external store is checked first, so when both stores hold localPath
                // the external one is used.
                if (MvvmCross.Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>().Exists(localPath))
                {
                    secureFileStore = MvvmCross.Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>();
                }
                else if (MvvmCross.Mvx.IoCProvider.Resolve<ISecureFileStore>().Exists(localPath))
                {
                    secureFileStore = MvvmCross.Mvx.IoCProvider.Resolve<ISecureFileStore>();
                }
                else
                {
                    message = BaseApp.GetString("MSG_FILE_DOES_NOT_EXIST");
                    return false;
                }

                if (Exists(filename))
                {
                    // When the target exists and must not be replaced, it counts as success with
                    // an empty message and nothing is copied.
                    if (deleteExistingExternal)
                        DeleteFile(filename);
                    else
                    {
                        message = string.Empty;
                        return true;
                    }
                }

                // The root folder may not exist yet on first copy or after clearing, so it is
                // created before any write.
                EnsureExternalRootFolderExists();
                if (isEncrypted)
                {
                    try
                    {
                        // The whole decrypted file is held in one buffer before writing, so large
                        // files can exhaust memory.
                        secureFileStore.TryReadBinaryEncryptedFile(localPath, out byte[] buffer, iv);
                        System.IO.File.WriteAllBytes(AppendPath(filename), buffer);
                    }
                    catch (Java.Lang.OutOfMemoryError)
                    {
                        // Rethrown as a managed exception with a localized message so the outer
                        // catch returns it as the failure message.
                        throw new Exception(BaseApp.GetString("MSG_OUT_OF_MEMORY"));
                    }
                }
                else
                {
                    // Unencrypted files are copied byte for byte from the store's native path.
                    System.IO.File.Copy(secureFileStore.NativePath(localPath), AppendPath(filename));
                }

                message = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                // Logging happens only when a logger is registered, so a failed copy still returns
                // its message without one.
                if (MvvmCross.Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    MvvmCross.Mvx.IoCProvider.Resolve<INLogUtil>().Error($"Error during edoc copy from local to external {localPath} : {ex.ToLongString()}");
                }
                message = ex.Message;
                return false;
            }
        }

        public void ClearExternalEdocs()
        {
            string path = RootFolder;
            Java.IO.File dir = new Java.IO.File(path);
            // A missing folder means there is nothing to clear, and the folder itself is never
            // deleted.
            if (!dir.Exists())
                return;

            Java.IO.File[] files = dir.ListFiles();
            foreach (Java.IO.File file in files)
            {
                file.Delete();
            }
        }
    }
}
