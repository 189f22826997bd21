// Stands in for MvvmCross 6.4: MvvmCross.Plugin.File.MvxIoFileStoreBase (namespace MvvmCross.Plugin.File).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MvvmCross.Logging;

namespace MvvmCross.Plugin.File
{
    /// <summary>
    /// A file store on the real file system. With appendDefaultPath every path is taken relative
    /// to basePath; otherwise paths are used as given.
    /// </summary>
    public abstract class MvxIoFileStoreBase : MvxFileStoreBase
    {
        private readonly bool _appendDefaultPath;
        private readonly string _basePath;

        protected MvxIoFileStoreBase(bool appendDefaultPath, string basePath)
        {
            _appendDefaultPath = appendDefaultPath;
            _basePath = basePath;
        }

        public override Stream OpenRead(string path)
        {
            var fullPath = AppendPath(path);
            if (!System.IO.File.Exists(fullPath))
            {
                return null;
            }
            return System.IO.File.OpenRead(fullPath);
        }

        public override Stream OpenWrite(string path)
        {
            var fullPath = AppendPath(path);
            return new FileStream(fullPath, FileMode.OpenOrCreate, FileAccess.Write);
        }

        public override bool Exists(string path)
        {
            return System.IO.File.Exists(AppendPath(path));
        }

        public override bool FolderExists(string folderPath)
        {
            return Directory.Exists(AppendPath(folderPath));
        }

        public override void EnsureFolderExists(string folderPath)
        {
            var fullPath = AppendPath(folderPath);
            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }
        }

        public override IEnumerable<string> GetFilesIn(string folderPath)
        {
            return Directory.GetFiles(AppendPath(folderPath));
        }

        public override void DeleteFile(string path)
        {
            System.IO.File.Delete(AppendPath(path));
        }

        public override void DeleteFolder(string folderPath, bool recursive)
        {
            Directory.Delete(AppendPath(folderPath), recursive);
        }

        public override long GetSize(string path)
        {
            var info = new FileInfo(AppendPath(path));
            return info.Exists ? info.Length : 0;
        }

        /// <summary>
        /// False when the source is missing, or the target exists and overwrite is not allowed, or
        /// the move fails.
        /// </summary>
        public override bool TryMove(string from, string to, bool overwrite)
        {
            try
            {
                var fullFrom = AppendPath(from);
                var fullTo = AppendPath(to);
                if (!System.IO.File.Exists(fullFrom))
                {
                    return false;
                }
                if (System.IO.File.Exists(fullTo))
                {
                    if (!overwrite)
                    {
                        return false;
                    }
                    System.IO.File.Delete(fullTo);
                }
                System.IO.File.Move(fullFrom, fullTo);
                return true;
            }
            catch (Exception exception)
            {
                MvxLog.Instance.ErrorException("Error during file move {0} : {1}", exception, from, to);
                return false;
            }
        }

        public override string NativePath(string path)
        {
            return AppendPath(path);
        }

        protected override void WriteFileCommon(string path, Action<Stream> streamAction)
        {
            var fullPath = AppendPath(path);
            if (System.IO.File.Exists(fullPath))
            {
                System.IO.File.Delete(fullPath);
            }
            using (var fileStream = System.IO.File.OpenWrite(fullPath))
            {
                streamAction?.Invoke(fileStream);
            }
        }

        protected override bool TryReadFileCommon(string path, Func<Stream, bool> streamAction)
        {
            var fullPath = AppendPath(path);
            if (!System.IO.File.Exists(fullPath))
            {
                return false;
            }
            using (var fileStream = System.IO.File.OpenRead(fullPath))
            {
                return streamAction(fileStream);
            }
        }

        protected override async Task<bool> TryReadFileCommonAsync(string path, Func<Stream, Task<bool>> streamAction)
        {
            var fullPath = AppendPath(path);
            if (!System.IO.File.Exists(fullPath))
            {
                return false;
            }
            using (var fileStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true))
            {
                return await streamAction(fileStream).ConfigureAwait(false);
            }
        }

        protected virtual string AppendPath(string path)
        {
            if (_appendDefaultPath)
            {
                // A null path becomes the base folder itself in this stub; MvvmCross hands the
                // null to Path.Combine, which throws ArgumentNullException.
                return Path.Combine(_basePath, path ?? string.Empty);
            }
            return path;
        }
    }
}
