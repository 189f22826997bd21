// Stands in for Mono.Android's Android.Content.ContentResolver, ContentValues and
// Android.Database.ICursor (access to content providers). Plain: file: URIs open the file; the
// media provider's images are those of the host's pictures folder (MediaLibrary); the documents
// provider's documents are the files other apps share (DeviceDocuments); no other content provider
// is installed.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Database;
using Android.Runtime;

namespace Android.Content
{
    [Register ("android/content/ContentResolver", DoNotGenerateAcw = true)]
    public class ContentResolver : Java.Lang.Object
    {
        public const string SchemeContent = "content";
        public const string SchemeFile = "file";
        public const string SchemeAndroidResource = "android.resource";

        internal ContentResolver ()
        {
        }

        /// <summary>
        /// The file a URI names: a file: URI, or a content: URI of the app's own file provider
        /// (authority starting with the package name, first path segment "root").
        /// </summary>
        static string PathOf (Android.Net.Uri uri)
        {
            string path = FileOf (uri);
            if (path == null)
                throw new Java.IO.FileNotFoundException ("No content provider: " + uri);
            return path;
        }

        static string FileOf (Android.Net.Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException (nameof (uri));
            if (uri.Scheme == null || uri.Scheme == SchemeFile)
                return uri.Path;
            if (Android.Provider.MediaLibrary.IsImages (uri))
                return Android.Provider.MediaLibrary.PathOf (uri);
            if (Android.Provider.DeviceDocuments.PathOf (uri) is string document)
                return document;
            if (uri.Scheme == SchemeContent && uri.Authority != null && uri.Authority.StartsWith (Android.App.AndroidHost.PackageName, StringComparison.Ordinal)) {
                var segments = uri.PathSegments;
                if (segments.Count > 1 && segments [0] == "root")
                    return "/" + string.Join ("/", System.Linq.Enumerable.Skip (segments, 1));
            }
            return null;
        }

        public Stream OpenInputStream (Android.Net.Uri uri)
        {
            string path = PathOf (uri);
            if (!File.Exists (path))
                throw new Java.IO.FileNotFoundException (path + ": open failed: ENOENT (No such file or directory)");
            return File.OpenRead (path);
        }

        public Stream OpenOutputStream (Android.Net.Uri uri) => File.Create (PathOf (uri));

        public Stream OpenOutputStream (Android.Net.Uri uri, string mode)
        {
            string path = PathOf (uri);
            // Only an "a" in the mode changes anything here, so "rw" truncates the file like "w",
            // while Android opens a file in "rw" for reading and writing without truncating it.
            return mode != null && mode.Contains ("a") ? new FileStream (path, FileMode.Append) : File.Create (path);
        }

        public string GetType (Android.Net.Uri url)
        {
            string path = url == null ? null : FileOf (url);
            if (path == null)
                return null;
            return Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension (Path.GetExtension (path).TrimStart ('.').ToLowerInvariant ());
        }

        /// <summary>
        /// The media provider answers with the host's pictures (no videos or sounds); a document
        /// with the document's columns; a file the resolver can reach gives one row with its
        /// display name, size and type; any
        /// other provider is not installed, so there is no cursor.
        /// </summary>
        public ICursor Query (Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            if (Android.Provider.MediaLibrary.IsImages (uri))
                return Android.Provider.MediaLibrary.Query (uri, projection);
            if (uri?.Scheme == SchemeContent && uri.Authority == Android.Provider.MediaStore.Authority)
                return new MatrixCursor (projection ?? new [] { "_id", "_display_name", "_data" });
            string path = uri == null ? null : FileOf (uri);
            if (path == null || !File.Exists (path))
                return null;
            if (uri.Authority == Android.Provider.DeviceDocuments.Authority)
                return Android.Provider.DeviceDocuments.Query (path, projection);
            var all = new [] { "_display_name", "_size", "mime_type", "_data", "date_modified" };
            var columns = projection ?? all;
            var row = new object [columns.Length];
            var info = new FileInfo (path);
            for (int i = 0; i < columns.Length; i++) {
                switch (columns [i]) {
                case "_display_name": row [i] = info.Name; break;
                case "_size": row [i] = info.Length; break;
                case "mime_type": row [i] = GetType (uri); break;
                case "_data": row [i] = info.FullName; break;
                case "date_modified": row [i] = new DateTimeOffset (info.LastWriteTimeUtc).ToUnixTimeSeconds (); break;
                }
            }
            var cursor = new MatrixCursor (columns);
            cursor.AddRow (row);
            return cursor;
        }
        /// <summary>
        /// Insert and Update never change anything here and give null and 0 even for the media
        /// provider, which on a device adds or updates rows.
        /// </summary>
        public Android.Net.Uri Insert (Android.Net.Uri url, ContentValues values) => null;
        public int Update (Android.Net.Uri uri, ContentValues values, string where, string[] selectionArgs) => 0;

        public int Delete (Android.Net.Uri url, string where, string[] selectionArgs)
        {
            if (url?.Scheme == SchemeFile && File.Exists (url.Path)) {
                File.Delete (url.Path);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Observers are never recorded or called here, so NotifyChange reaches no one, while
        /// Android calls each registered observer's OnChange for a matching URI.
        /// </summary>
        public void NotifyChange (Android.Net.Uri uri, Android.Database.ContentObserver observer) { }
        public void TakePersistableUriPermission (Android.Net.Uri uri, ActivityFlags modeFlags) { }
        public void RegisterContentObserver (Android.Net.Uri uri, bool notifyForDescendants, Android.Database.ContentObserver observer) { }
        public void UnregisterContentObserver (Android.Net.Uri observer) { }
    }

    [Register ("android/content/ContentValues", DoNotGenerateAcw = true)]
    public sealed class ContentValues : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object> ();

        public int Size () => values.Count;
        public bool ContainsKey (string key) => values.ContainsKey (key);
        public void Put (string key, string value) => values [key] = value;
        public void Put (string key, int value) => values [key] = value;
        public void Put (string key, long value) => values [key] = value;
        public void Put (string key, bool value) => values [key] = value;
        public void Put (string key, double value) => values [key] = value;
        public void Put (string key, byte[] value) => values [key] = value;
        public string GetAsString (string key) => values.TryGetValue (key, out var v) ? v?.ToString () : null;
        public void Remove (string key) => values.Remove (key);
        public void Clear () => values.Clear ();
    }
}

namespace Android.Database
{
    [Register ("android/database/Cursor", "", "Android.Database.ICursorInvoker")]
    public interface ICursor : IJavaObject
    {
        int Count { get; }
        int Position { get; }
        int ColumnCount { get; }
        bool IsClosed { get; }
        bool MoveToFirst ();
        bool MoveToNext ();
        bool MoveToPosition (int position);
        int GetColumnIndex (string columnName);
        int GetColumnIndexOrThrow (string columnName);
        string GetColumnName (int columnIndex);
        string[] GetColumnNames ();
        string GetString (int columnIndex);
        int GetInt (int columnIndex);
        long GetLong (int columnIndex);
        double GetDouble (int columnIndex);
        byte[] GetBlob (int columnIndex);
        bool IsNull (int columnIndex);
        void Close ();
    }

    [Register ("android/database/ContentObserver", DoNotGenerateAcw = true)]
    public abstract class ContentObserver : Java.Lang.Object
    {
        protected ContentObserver (Android.OS.Handler handler) { }
        public virtual void OnChange (bool selfChange) { }
    }
}
