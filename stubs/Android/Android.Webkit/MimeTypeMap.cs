// Stands in for Mono.Android's Android.Webkit.MimeTypeMap (file extension to MIME type).
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Webkit
{
    [Register ("android/webkit/MimeTypeMap", DoNotGenerateAcw = true)]
    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// A fixed table of common extensions; Android's map knows far more types, so an extension
        /// missing here gives null where a device gives a type.
        /// </summary>
        static readonly Dictionary<string, string> types = new Dictionary<string, string> {
            { "pdf", "application/pdf" }, { "txt", "text/plain" }, { "html", "text/html" }, { "htm", "text/html" },
            { "xml", "text/xml" }, { "csv", "text/comma-separated-values" }, { "json", "application/json" },
            { "jpg", "image/jpeg" }, { "jpeg", "image/jpeg" }, { "png", "image/png" }, { "gif", "image/gif" },
            { "bmp", "image/x-ms-bmp" }, { "webp", "image/webp" }, { "tif", "image/tiff" }, { "tiff", "image/tiff" },
            { "svg", "image/svg+xml" }, { "mp3", "audio/mpeg" }, { "wav", "audio/x-wav" }, { "m4a", "audio/mpeg" }, { "amr", "audio/amr" },
            { "mp4", "video/mp4" }, { "3gp", "video/3gpp" }, { "mov", "video/quicktime" }, { "zip", "application/zip" },
            { "doc", "application/msword" }, { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xls", "application/vnd.ms-excel" }, { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { "ppt", "application/vnd.ms-powerpoint" }, { "pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { "msg", "application/vnd.ms-outlook" }, { "eml", "message/rfc822" }, { "rtf", "application/rtf" },
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap ();

        public string GetMimeTypeFromExtension (string extension) => extension != null && types.TryGetValue (extension.ToLowerInvariant (), out var type) ? type : null;

        public string GetExtensionFromMimeType (string mimeType)
        {
            foreach (var pair in types)
                if (pair.Value == mimeType)
                    return pair.Key;
            return null;
        }

        public bool HasExtension (string extension) => extension != null && types.ContainsKey (extension.ToLowerInvariant ());
        public bool HasMimeType (string mimeType) => GetExtensionFromMimeType (mimeType) != null;

        public static string GetFileExtensionFromUrl (string url)
        {
            if (string.IsNullOrEmpty (url))
                return "";
            int cut = url.IndexOfAny (new [] { '?', '#' });
            if (cut >= 0)
                url = url.Substring (0, cut);
            int slash = url.LastIndexOf ('/');
            string name = slash >= 0 ? url.Substring (slash + 1) : url;
            int dot = name.LastIndexOf ('.');
            return dot >= 0 ? name.Substring (dot + 1) : "";
        }
    }
}
