// Stands in for the device's media provider (content://media/external/images/media): the image
// files of the pictures folder the host is given (ANDROID_PICTURES_DIR; none without it), each
// folder holding images a bucket. Not a type of Mono.Android: ContentResolver hands on to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Database;

namespace Android.Provider
{
    internal static class MediaLibrary
    {
        static readonly string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" };

        /// <summary>Whether the URI names the images of the external media store or one of them.</summary>
        public static bool IsImages (Android.Net.Uri uri) =>
            uri?.Scheme == "content" && uri.Authority == MediaStore.Authority
            && uri.ToString ().StartsWith (MediaStore.Images.Media.ExternalContentUri.ToString (), StringComparison.Ordinal);

        /// <summary>The image files, in path order; an image's id is its place in this list plus one.</summary>
        static List<string> Files ()
        {
            string folder = System.Environment.GetEnvironmentVariable ("ANDROID_PICTURES_DIR");
            if (string.IsNullOrEmpty (folder) || !Directory.Exists (folder))
                return new List<string> ();
            return Directory.GetFiles (folder, "*", SearchOption.AllDirectories)
                .Where (f => imageExtensions.Contains (Path.GetExtension (f).ToLowerInvariant ()))
                .OrderBy (f => f, StringComparer.Ordinal).ToList ();
        }

        /// <summary>The file of content://media/external/images/media/ID; null when there is none.</summary>
        public static string PathOf (Android.Net.Uri uri)
        {
            var files = Files ();
            return long.TryParse (uri.LastPathSegment, out long id) && id > 0 && id <= files.Count ? files [(int)id - 1] : null;
        }

        /// <summary>The rows of the images (or of the one image the URI names) with the columns asked for.</summary>
        public static ICursor Query (Android.Net.Uri uri, string[] projection)
        {
            var files = Files ();
            var columns = projection ?? new [] { "_id", "_display_name", "_data" };
            var cursor = new MatrixCursor (columns);
            string one = uri.ToString () == MediaStore.Images.Media.ExternalContentUri.ToString () ? null : PathOf (uri);
            for (int i = 0; i < files.Count; i++) {
                if (one != null && files [i] != one)
                    continue;
                var info = new FileInfo (files [i]);
                string bucket = info.DirectoryName;
                long taken = new DateTimeOffset (info.LastWriteTimeUtc).ToUnixTimeMilliseconds ();
                cursor.AddRow (columns.Select (c => (object)(c switch {
                    "_id" => i + 1,
                    "bucket_id" => BucketId (bucket),
                    "bucket_display_name" => Path.GetFileName (bucket),
                    "_display_name" => info.Name,
                    "mime_type" => Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension (info.Extension.TrimStart ('.').ToLowerInvariant ()),
                    "_size" => info.Length,
                    "datetaken" => taken,
                    "date_added" => taken / 1000,
                    "date_modified" => taken / 1000,
                    "orientation" => 0,
                    "_data" => info.FullName,
                    "title" => Path.GetFileNameWithoutExtension (info.Name),
                    _ => null,
                })).ToArray ());
            }
            return cursor;
        }

        /// <summary>A folder's bucket id: a hash of its path that is the same in every run.</summary>
        static int BucketId (string folder)
        {
            unchecked {
                int hash = (int)2166136261;
                foreach (char c in folder)
                    hash = (hash ^ c) * 16777619;
                return hash & 0x7fffffff;
            }
        }
    }
}
