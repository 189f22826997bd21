// Stands in for Mono.Android's Android.Content.ClipData (clipboard content or the items an intent carries).
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
    [Register ("android/content/ClipData", DoNotGenerateAcw = true)]
    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> items = new List<Item> ();

        public ClipData (string label, string[] mimeTypes, Item item)
        {
            Label = label;
            MimeTypes = mimeTypes;
            items.Add (item);
        }

        public string Label { get; }
        public string[] MimeTypes { get; }
        public int ItemCount => items.Count;
        public Item GetItemAt (int index) => items [index];
        public void AddItem (Item item) => items.Add (item);

        public static ClipData NewPlainText (string label, string text) => new ClipData (label, new [] { "text/plain" }, new Item (text));
        /// <summary>
        /// The resolver is ignored and the MIME type is always text/uri-list here, while Android
        /// asks the resolver for the URI's types.
        /// </summary>
        public static ClipData NewUri (ContentResolver resolver, string label, Android.Net.Uri uri) => new ClipData (label, new [] { "text/uri-list" }, new Item (uri));
        public static ClipData NewRawUri (string label, Android.Net.Uri uri) => new ClipData (label, new [] { "text/uri-list" }, new Item (uri));

        [Register ("android/content/ClipData$Item", DoNotGenerateAcw = true)]
        public class Item : Java.Lang.Object
        {
            public Item (string text) { Text = text; }
            public Item (Android.Net.Uri uri) { Uri = uri; }
            public string Text { get; }
            public Android.Net.Uri Uri { get; }
            /// <summary>
            /// The context is ignored and a URI item gives only the URI's text here, while Android
            /// first tries to read the content the URI names as text.
            /// </summary>
            public string CoerceToText (Context context) => Text ?? Uri?.ToString ();
        }
    }
}
