// Stands in for Mono.Android's Android.Content.ContentResolver, ContentValues and
// Android.Database.ICursor (access to content providers). Plain: file: URIs open the file; no
// content provider is installed, so queries find nothing.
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

        static string PathOf (Android.Net.Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException (nameof (uri));
            if (uri.Scheme == null || uri.Scheme == SchemeFile)
                return uri.Path;
            throw new Java.IO.FileNotFoundException ("No content provider: " + uri);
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
            return mode != null && mode.Contains ("a") ? new FileStream (path, FileMode.Append) : File.Create (path);
        }

        public string GetType (Android.Net.Uri url)
        {
            if (url == null || (url.Scheme != null && url.Scheme != SchemeFile))
                return null;
            return Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension (Path.GetExtension (url.Path).TrimStart ('.').ToLowerInvariant ());
        }

        public ICursor Query (Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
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
