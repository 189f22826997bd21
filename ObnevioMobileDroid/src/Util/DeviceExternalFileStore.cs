/*
 * Reads and writes files under a fixed app folder on external storage, decrypting after a read and
 * encrypting before a write with an ISecurityUtil that is resolved from the MvvmCross IoC
 * container on each call. Both Try methods catch every exception and report it only as false, so
 * callers see success or failure and never an exception. A failed read sets contents to an empty
 * array, never null.
 */
using MvvmCross;
using MvvmCross.Plugin.File;
using Obnevio.Mobile.Core.Util;
using Android.OS;
using System.Linq;

namespace Obnevio.Mobile.Droid.Util
{
    /* This class facilitates interaction with the 
     * external file storage. */
    public class DeviceExternalFileStore : MvxIoFileStoreBase, IDeviceExternalFileStore
    {
        /// <summary>
        /// True only when the storage state equals the mounted state exactly; a read-only mount or
        /// any other state gives false.
        /// </summary>
        public bool IsExternalStorageWritable
        {
            get
            {
                string mediaState = Android.OS.Environment.ExternalStorageState;
                return mediaState == Android.OS.Environment.MediaMounted;
            }
        }

        /// <summary>
        /// Roots the store at a fixed subfolder of the external storage directory, so relative
        /// paths given to this store resolve under it.
        /// </summary>
        public DeviceExternalFileStore() : base(true,
            Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/com.obnevio.mobile.droid/files/")
        {

        }

        public bool TryReadBinaryEncryptedFile(string path, out byte[] contents, string iv)
        {
            try
            {
                if (TryReadBinaryFile(path, out contents))
                {
                    ISecurityUtil securityUtil = Mvx.IoCProvider.Resolve<ISecurityUtil>();
                    // Decryption runs only after a successful raw read. If decryption throws, the
                    // catch below still resets contents to an empty array.
                    contents = securityUtil.DecryptBytes(contents, iv);
                    return true;
                }

                contents = new byte[0];
                return false;
            }
            catch (System.Exception)
            {
                contents = new byte[0];
                return false;
            }
        }

        public bool TryWriteEncryptedFile(string path, System.Collections.Generic.IEnumerable<byte> contents, string iv)
        {
            try
            {
                ISecurityUtil securityUtil = Mvx.IoCProvider.Resolve<ISecurityUtil>();
                // The whole sequence is copied to an array and encrypted before WriteFile is
                // called, so a failed encryption leaves the file on disk untouched.
                byte[] outBytes = securityUtil.EncryptBytes(contents.ToArray(), iv); 
                WriteFile(NativePath(path), stream =>
                {
                    // The encrypted buffer is written in one call over its full length.
                    stream.Write(outBytes, 0, outBytes.GetLength(0));
                });

                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
