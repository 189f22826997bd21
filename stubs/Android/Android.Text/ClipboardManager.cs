// Stands in for Mono.Android's clipboards: Android.Text.ClipboardManager (the old text clipboard) and
// Android.Content.ClipboardManager (the clip-data clipboard), one shared clip kept in memory.
using Android.Runtime;

namespace Android.Text
{
    [Register ("android/text/ClipboardManager", DoNotGenerateAcw = true)]
    public abstract class ClipboardManager : Java.Lang.Object
    {
        public abstract Java.Lang.ICharSequence TextFormatted { get; set; }
        public string Text { get => TextFormatted?.ToString (); set => TextFormatted = value == null ? null : new Java.Lang.String (value); }
        public abstract bool HasText { get; }
    }
}

namespace Android.Content
{
    [Register ("android/content/ClipboardManager", DoNotGenerateAcw = true)]
    public class ClipboardManager : Android.Text.ClipboardManager
    {
        internal ClipboardManager ()
        {
        }

        public ClipData PrimaryClip { get; set; }
        public bool HasPrimaryClip => PrimaryClip != null;
        public ClipDescription PrimaryClipDescription => PrimaryClip == null ? null : new ClipDescription (PrimaryClip.Label, PrimaryClip.MimeTypes);

        public override Java.Lang.ICharSequence TextFormatted {
            get => PrimaryClip == null || PrimaryClip.ItemCount == 0 ? null : new Java.Lang.String (PrimaryClip.GetItemAt (0).CoerceToText (null) ?? "");
            // Null clears the clip here, while Android instead stores a plain-text clip with a
            // null label, not text, holding null text.
            set => PrimaryClip = value == null ? null : ClipData.NewPlainText ("text", value.ToString ());
        }

        public override bool HasText => HasPrimaryClip;
        public void ClearPrimaryClip () => PrimaryClip = null;
    }

    [Register ("android/content/ClipDescription", DoNotGenerateAcw = true)]
    public class ClipDescription : Java.Lang.Object
    {
        public const string MimetypeTextPlain = "text/plain";

        readonly string[] mimeTypes;

        public ClipDescription (string label, string[] mimeTypes)
        {
            Label = label;
            this.mimeTypes = mimeTypes ?? new string [0];
        }

        public string Label { get; }
        public int MimeTypeCount => mimeTypes.Length;
        public string GetMimeType (int index) => mimeTypes [index];
        public bool HasMimeType (string mimeType) => System.Array.IndexOf (mimeTypes, mimeType) >= 0;
    }
}
