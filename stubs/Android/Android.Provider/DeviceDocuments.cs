// Stands in for the device's documents provider (content://com.android.externalstorage.documents):
// the files that other apps share with the app and that the document picker hands back, each a
// document whose id is the file's path. Not a type of Mono.Android: ContentResolver hands on to it,
// and the start command shares files through it as another app does.
using System;
using System.IO;
using System.Linq;
using Android.Database;

namespace Android.Provider
{
    public static class DeviceDocuments
    {
        public const string Authority = "com.android.externalstorage.documents";

        /// <summary>The content URI of the file's document, as the provider hands it to another app.</summary>
        public static Android.Net.Uri UriOf (string path) => Android.Net.Uri.Parse ("content://" + Authority + "/document/" + Uri.EscapeDataString (Path.GetFullPath (path)));

        /// <summary>The file of content://com.android.externalstorage.documents/document/ID; null for another URI.</summary>
        public static string PathOf (Android.Net.Uri uri)
        {
            var segments = uri?.Scheme == "content" && uri.Authority == Authority ? uri.PathSegments : null;
            return segments != null && segments.Count == 2 && segments [0] == "document" ? segments [1] : null;
        }

        /// <summary>The MIME type of a file, by its extension.</summary>
        public static string MimeTypeOf (string path) =>
            Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension (Path.GetExtension (path).TrimStart ('.').ToLowerInvariant ()) ?? "application/octet-stream";

        /// <summary>The document's row with the columns asked for (all of a document's without a projection).</summary>
        public static ICursor Query (string path, string[] projection)
        {
            var columns = projection ?? new [] { "document_id", "_display_name", "mime_type", "_size", "last_modified", "flags" };
            var info = new FileInfo (path);
            var cursor = new MatrixCursor (columns);
            cursor.AddRow (columns.Select (c => (object)(c switch {
                "document_id" => info.FullName,
                "_display_name" => info.Name,
                "mime_type" => MimeTypeOf (path),
                "_size" => info.Length,
                "last_modified" => new DateTimeOffset (info.LastWriteTimeUtc).ToUnixTimeMilliseconds (),
                "flags" => 0,
                _ => null,
            })).ToArray ());
            return cursor;
        }
    }
}
