using System.IO;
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
