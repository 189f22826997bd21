// Stands in for Mono.Android's Android.Provider.OpenableColumns, IOpenableColumns and
// DocumentsContract (column names of openable documents in content providers).
using Android.Runtime;

namespace Android.Provider
{
    [Register ("android/provider/OpenableColumns", "", "Android.Provider.IOpenableColumnsInvoker")]
    public interface IOpenableColumns : IJavaObject
    {
        public const string DisplayName = "_display_name";
        public const string Size = "_size";
    }

    /// <summary>The constants of IOpenableColumns, as Mono.Android exposes them.</summary>
    public static class OpenableColumns
    {
        public const string DisplayName = "_display_name";
        public const string Size = "_size";
    }

    [Register ("android/provider/DocumentsContract", DoNotGenerateAcw = true)]
    public sealed class DocumentsContract : Java.Lang.Object
    {
        /// <summary>
        /// Only checks for a content URI with an authority and a document path segment, while
        /// Android also requires the authority to belong to an installed documents provider.
        /// </summary>
        public static bool IsDocumentUri (Android.Content.Context context, Android.Net.Uri uri) => uri?.Authority != null && uri.Scheme == "content" && uri.PathSegments.Contains ("document");
        public static string GetDocumentId (Android.Net.Uri documentUri) => documentUri?.LastPathSegment;

        [Register ("android/provider/DocumentsContract$Document", DoNotGenerateAcw = true)]
        public sealed class Document : Java.Lang.Object
        {
            public const string ColumnDocumentId = "document_id";
            public const string ColumnDisplayName = "_display_name";
            public const string ColumnMimeType = "mime_type";
            public const string ColumnSize = "_size";
            public const string ColumnLastModified = "last_modified";
            public const string MimeTypeDir = "vnd.android.document/directory";
        }
    }
}
