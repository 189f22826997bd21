/*
 * Extends the MvvmCross file store with encrypted read and write that take an IV string and return
 * success as a bool.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Util
{
    public interface ISecureFileStore : MvvmCross.Plugin.File.IMvxFileStore
    {
        bool TryReadBinaryEncryptedFile(string path, out byte[] contents, string iv);
        bool TryWriteEncryptedFile(string path, IEnumerable<byte> contents, string iv);
    }
}
