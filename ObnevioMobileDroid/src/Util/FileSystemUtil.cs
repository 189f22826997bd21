using System.IO;
using System.Linq;
using Android.App;
using Android.Net;
using Java.IO;
using MvvmCross;
using MvvmCross.Plugin.File;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Droid.Util
{
    public class FileSystemUtil : IFileSystemUtil
    {
        readonly IMvxFileStore _fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();

        public ulong GetFileSizeInBytes(string path)
        {
            return (ulong)new Java.IO.File(path).Length();
        }

        /// <summary>
        /// The newest file of the folder by creation time, with its bytes; null and no data when
        /// the folder is missing or empty.
        /// </summary>
        public string GetLatestCreatedFile(string folderPath, out byte[] data)
        {
            data = null;
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
                return null;

            var latest = new DirectoryInfo(folderPath).GetFiles()
                .OrderByDescending(f => f.CreationTimeUtc)
                .FirstOrDefault();
            if (latest == null)
                return null;

            data = System.IO.File.ReadAllBytes(latest.FullName);
            return latest.FullName;
        }

        /// <summary>
        /// The bytes of a file packed with the app (its assets), e.g. "1.tif"; null when there
        /// is no such asset.
        /// </summary>
        public byte[] GetResourceFile(string path)
        {
            try
            {
                using (var asset = Application.Context.Assets.Open(path))
                using (var memoryStream = new MemoryStream())
                {
                    asset.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
            catch (Java.IO.IOException)
            {
                return null;
            }
        }

        public string GetCheckSum(string path)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // Returns null for a missing file rather than throwing.
                if (!_fileStore.Exists(path))
                    return null;

                using (Stream stream = Application.Context.ContentResolver.OpenInputStream(Uri.Parse("file://" + path)))
                {
                    // Gives the lowercase hex MD5 with no dashes, 32 characters long.
                    return System.BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower();
                }
            }
        }
    }
}
