// Stands in for MvvmCross 6.4: MvvmCross.Plugin.File.IMvxFileStore (namespace MvvmCross.Plugin.File).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace MvvmCross.Plugin.File
{
    /// <summary>
    /// File access relative to the store's base folder.
    /// </summary>
    public interface IMvxFileStore
    {
        bool TryReadTextFile(string path, out string contents);

        bool TryReadBinaryFile(string path, out byte[] contents);

        bool TryReadBinaryFile(string path, Func<Stream, bool> readMethod);

        Task<bool> TryReadBinaryFileAsync(string path, Func<Stream, Task<bool>> readMethod);

        void WriteFile(string path, string contents);

        void WriteFile(string path, IEnumerable<byte> contents);

        void WriteFile(string path, Action<Stream> writeMethod);

        bool TryMove(string from, string to, bool overwrite);

        bool Exists(string path);

        bool FolderExists(string folderPath);

        string PathCombine(string items0, string items1);

        string NativePath(string path);

        void EnsureFolderExists(string folderPath);

        IEnumerable<string> GetFilesIn(string folderPath);

        void DeleteFile(string path);

        void DeleteFolder(string folderPath, bool recursive);

        Stream OpenRead(string path);

        Stream OpenWrite(string path);

        long GetSize(string path);
    }
}
