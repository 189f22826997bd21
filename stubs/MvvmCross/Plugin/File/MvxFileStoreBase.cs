// Stands in for MvvmCross 6.4: MvvmCross.Plugin.File.MvxFileStoreBase (namespace MvvmCross.Plugin.File).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace MvvmCross.Plugin.File
{
    /// <summary>
    /// The text and binary reads and writes, built on the subclass's stream primitives.
    /// </summary>
    public abstract class MvxFileStoreBase : IMvxFileStore
    {
        public bool TryReadTextFile(string path, out string contents)
        {
            string result = null;
            var ok = TryReadFileCommon(path, stream =>
            {
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    result = reader.ReadToEnd();
                }
                return true;
            });
            contents = result;
            return ok;
        }

        public bool TryReadBinaryFile(string path, out byte[] contents)
        {
            byte[] result = null;
            var ok = TryReadFileCommon(path, stream =>
            {
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    result = memory.ToArray();
                }
                return true;
            });
            contents = result;
            return ok;
        }

        public bool TryReadBinaryFile(string path, Func<Stream, bool> readMethod)
        {
            return TryReadFileCommon(path, readMethod);
        }

        public Task<bool> TryReadBinaryFileAsync(string path, Func<Stream, Task<bool>> readMethod)
        {
            return TryReadFileCommonAsync(path, readMethod);
        }

        public void WriteFile(string path, string contents)
        {
            WriteFileCommon(path, stream =>
            {
                using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
                {
                    writer.Write(contents);
                }
            });
        }

        public void WriteFile(string path, IEnumerable<byte> contents)
        {
            WriteFileCommon(path, stream =>
            {
                var bytes = contents as byte[] ?? contents.ToArray();
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            });
        }

        public void WriteFile(string path, Action<Stream> writeMethod)
        {
            WriteFileCommon(path, writeMethod);
        }

        public string PathCombine(string items0, string items1)
        {
            return Path.Combine(items0, items1);
        }

        public abstract bool TryMove(string from, string to, bool overwrite);

        public abstract bool Exists(string path);

        public abstract bool FolderExists(string folderPath);

        public abstract string NativePath(string path);

        public abstract void EnsureFolderExists(string folderPath);

        public abstract IEnumerable<string> GetFilesIn(string folderPath);

        public abstract void DeleteFile(string path);

        public abstract void DeleteFolder(string folderPath, bool recursive);

        public abstract Stream OpenRead(string path);

        public abstract Stream OpenWrite(string path);

        public abstract long GetSize(string path);

        protected abstract void WriteFileCommon(string path, Action<Stream> streamAction);

        protected abstract bool TryReadFileCommon(string path, Func<Stream, bool> streamAction);

        protected abstract Task<bool> TryReadFileCommonAsync(string path, Func<Stream, Task<bool>> streamAction);
    }
}
