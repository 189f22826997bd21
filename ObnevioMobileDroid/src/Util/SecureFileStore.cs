/*
 * Extends the MvvmCross file store with encrypted reads and writes, resolving ISecurityUtil from
 * the container on each call. Both methods catch every exception and report failure through their
 * bool result.
 */
using Android.Content;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Plugin.File;
using MvvmCross.Platforms.Android;
using SQLite.Net;
using SQLite.Net.Interop;
using SQLite.Net.Platform.XamarinAndroid;
using System;
using System.IO;
using System.Linq;

namespace Obnevio.Mobile.Droid.Util
{
    public class SecureFileStore : MvxIoFileStoreBase, ISecureFileStore
    {
        /// <summary>
        /// By default the store is rooted in the application's FilesDir, with the default path
        /// appended.
        /// </summary>
        public SecureFileStore() : base(true, Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext.FilesDir.Path){}
        public SecureFileStore(bool appendDefaultPath, string basePath) : base(appendDefaultPath, basePath)
        {
        }

        public bool TryReadBinaryEncryptedFile(string path, out byte[] contents, string iv)
        {
            try
            {
                var securityUtil = Mvx.IoCProvider.Resolve<ISecurityUtil>();
                // DecryptFile receives the path as given, without NativePath. On failure, contents
                // becomes an empty array, never null.
                contents = securityUtil.DecryptFile(path, iv);
                return true;
            }
            catch (Exception)
            {
                contents = new byte[0];
                return false;
            }
        }

        public bool TryWriteEncryptedFile(string path, System.Collections.Generic.IEnumerable<byte> contents, string iv)
        {
            try
            {
                var securityUtil = Mvx.IoCProvider.Resolve<ISecurityUtil>();
                // All bytes are materialized and encrypted before anything is written, so an
                // encryption failure never reaches WriteFile. The target path is mapped to native
                // form.
                var outBytes = securityUtil.EncryptBytes(contents.ToArray(), iv);
                WriteFile(NativePath(path), stream => {
                        stream.Write(outBytes, 0, outBytes.GetLength(0));
                    });
                // A full garbage collection and a wait for pending finalizers run after each write
                // that does not throw, before true is returned.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
