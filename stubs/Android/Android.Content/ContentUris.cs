// Stands in for Mono.Android's Android.Content.ContentUris (ids at the end of content URIs).
using Android.Runtime;

namespace Android.Content
{
    [Register ("android/content/ContentUris", DoNotGenerateAcw = true)]
    public class ContentUris : Java.Lang.Object
    {
        /// <summary>
        /// The URI is built as text, so any query or fragment ends up ahead of the appended id,
        /// unlike Android, which adds the id as a path segment.
        /// </summary>
        public static Android.Net.Uri WithAppendedId (Android.Net.Uri contentUri, long id) =>
            Android.Net.Uri.Parse (contentUri.ToString ().TrimEnd ('/') + "/" + id.ToString (System.Globalization.CultureInfo.InvariantCulture));

        /// <summary>
        /// A non-numeric last segment gives -1 here, whereas Android throws NumberFormatException.
        /// </summary>
        public static long ParseId (Android.Net.Uri contentUri) =>
            long.TryParse (contentUri?.LastPathSegment, out long id) ? id : -1;
    }
}
