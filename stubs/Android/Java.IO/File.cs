// Stands in for Mono.Android's Java.IO.File (a path in the file system), over System.IO.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Runtime;

namespace Java.IO
{
    [Register ("java/io/File", DoNotGenerateAcw = true)]
    public class File : Java.Lang.Object, ISerializable
    {
        public static readonly string Separator = "/";
        public static readonly char SeparatorChar = '/';

        public File (string pathname)
        {
            Path = pathname ?? throw new ArgumentNullException (nameof (pathname));
        }

        public File (string parent, string child)
        {
            // Unlike java.io.File, this constructor does not throw when child is null.
            Path = parent == null ? child : System.IO.Path.Combine (parent, child);
        }

        public File (File parent, string child)
            : this (parent?.Path, child)
        {
        }

        public File (Java.Net.URI uri)
            : this (uri.Path)
        {
        }

        public File (Android.Net.Uri uri)
            : this (uri.Path)
        {
        }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath (Path);
        public File AbsoluteFile => new File (AbsolutePath);
        /// <summary>
        /// Symbolic links are not resolved here, unlike Java's canonical form, so this gives the
        /// same value as AbsolutePath.
        /// </summary>
        public string CanonicalPath => System.IO.Path.GetFullPath (Path);
        public File CanonicalFile => new File (CanonicalPath);
        public string Name => System.IO.Path.GetFileName (Path.TrimEnd ('/', '\\'));
        /// <summary>
        /// The parent comes from the absolute path. For new File("a"), java.io.File returns null,
        /// while this stub returns the working directory.
        /// </summary>
        public string Parent => System.IO.Path.GetDirectoryName (AbsolutePath.TrimEnd ('/', '\\'));
        public File ParentFile => Parent == null ? null : new File (Parent);
        public bool IsDirectory => Directory.Exists (Path);
        public bool IsFile => System.IO.File.Exists (Path);
        public bool IsHidden => Name.StartsWith (".", StringComparison.Ordinal);
        public long FreeSpace => new DriveInfo (AbsolutePath).AvailableFreeSpace;
        public long UsableSpace => FreeSpace;
        public long TotalSpace => new DriveInfo (AbsolutePath).TotalSize;

        public bool Exists () => System.IO.File.Exists (Path) || Directory.Exists (Path);
        /// <summary>
        /// Both methods only test existence, so a file the process may not read or write still
        /// gives true. Java checks access rights.
        /// </summary>
        public bool CanRead () => Exists ();
        public bool CanWrite () => Exists ();
        public long Length () => System.IO.File.Exists (Path) ? new FileInfo (Path).Length : 0;
        public long LastModified () => Exists () ? new DateTimeOffset (System.IO.File.GetLastWriteTimeUtc (Path)).ToUnixTimeMilliseconds () : 0;

        public bool Mkdir ()
        {
            if (Exists () || ParentFile == null || !ParentFile.IsDirectory)
                return false;
            Directory.CreateDirectory (Path);
            return true;
        }

        public bool Mkdirs ()
        {
            if (Exists ())
                return false;
            Directory.CreateDirectory (Path);
            return true;
        }

        public bool CreateNewFile ()
        {
            if (Exists ())
                return false;
            using (System.IO.File.Create (Path)) { }
            return true;
        }

        public bool Delete ()
        {
            try {
                if (System.IO.File.Exists (Path)) {
                    System.IO.File.Delete (Path);
                    return true;
                }
                if (Directory.Exists (Path)) {
                    // Only IOException is caught, so UnauthorizedAccessException propagates, where
                    // java.io.File would return false.
                    Directory.Delete (Path, false);
                    return true;
                }
            } catch (System.IO.IOException) {
            }
            return false;
        }

        public void DeleteOnExit ()
        {
            string path = Path;
            AppDomain.CurrentDomain.ProcessExit += (s, e) => new File (path).Delete ();
        }

        public bool RenameTo (File dest)
        {
            try {
                if (System.IO.File.Exists (Path))
                    System.IO.File.Move (Path, dest.Path);
                else if (Directory.Exists (Path))
                    Directory.Move (Path, dest.Path);
                else
                    return false;
                return true;
            } catch (System.IO.IOException) {
                return false;
            }
        }

        public string[] List ()
        {
            if (!IsDirectory)
                return null;
            var names = new List<string> ();
            foreach (var entry in Directory.EnumerateFileSystemEntries (Path))
                names.Add (System.IO.Path.GetFileName (entry));
            return names.ToArray ();
        }

        public File[] ListFiles ()
        {
            if (!IsDirectory)
                return null;
            var files = new List<File> ();
            foreach (var entry in Directory.EnumerateFileSystemEntries (Path))
                files.Add (new File (entry));
            return files.ToArray ();
        }

        public static File CreateTempFile (string prefix, string suffix, File directory)
        {
            string folder = directory?.Path ?? System.IO.Path.GetTempPath ();
            Directory.CreateDirectory (folder);
            // Java throws IllegalArgumentException when the prefix is shorter than three
            // characters. No such check is made here.
            string path = System.IO.Path.Combine (folder, prefix + Guid.NewGuid ().ToString ("N") + (suffix ?? ".tmp"));
            using (System.IO.File.Create (path)) { }
            return new File (path);
        }

        public static File CreateTempFile (string prefix, string suffix) => CreateTempFile (prefix, suffix, null);

        public Android.Net.Uri ToURI () => Android.Net.Uri.FromFile (this);

        public override string ToString () => Path;
        public override bool Equals (object obj) => obj is File other && other.Path == Path;
        public override int GetHashCode () => Path.GetHashCode ();
    }
}
