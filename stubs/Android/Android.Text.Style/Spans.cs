// Stands in for Mono.Android's Android.Text.Style character spans: CharacterStyle,
// ForegroundColorSpan, BackgroundColorSpan, StyleSpan, UnderlineSpan, StrikethroughSpan,
// RelativeSizeSpan, AbsoluteSizeSpan, ClickableSpan, URLSpan (markers kept on spannable text).
using Android.Graphics;
using Android.Runtime;

namespace Android.Text.Style
{
    [Register ("android/text/style/CharacterStyle", DoNotGenerateAcw = true)]
    public abstract class CharacterStyle : Java.Lang.Object
    {
    }

    [Register ("android/text/style/ForegroundColorSpan", DoNotGenerateAcw = true)]
    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan (Color color) { ForegroundColor = color; }
        public ForegroundColorSpan (int color) { ForegroundColor = new Color (color); }
        public Color ForegroundColor { get; }
    }

    [Register ("android/text/style/BackgroundColorSpan", DoNotGenerateAcw = true)]
    public class BackgroundColorSpan : CharacterStyle
    {
        public BackgroundColorSpan (Color color) { BackgroundColor = color; }
        public BackgroundColorSpan (int color) { BackgroundColor = new Color (color); }
        public Color BackgroundColor { get; }
    }

    [Register ("android/text/style/StyleSpan", DoNotGenerateAcw = true)]
    public class StyleSpan : CharacterStyle
    {
        public StyleSpan (TypefaceStyle style) { Style = style; }
        public TypefaceStyle Style { get; }
    }

    [Register ("android/text/style/UnderlineSpan", DoNotGenerateAcw = true)]
    public class UnderlineSpan : CharacterStyle
    {
    }

    [Register ("android/text/style/StrikethroughSpan", DoNotGenerateAcw = true)]
    public class StrikethroughSpan : CharacterStyle
    {
    }

    [Register ("android/text/style/RelativeSizeSpan", DoNotGenerateAcw = true)]
    public class RelativeSizeSpan : CharacterStyle
    {
        public RelativeSizeSpan (float proportion) { SizeChange = proportion; }
        public float SizeChange { get; }
    }

    [Register ("android/text/style/AbsoluteSizeSpan", DoNotGenerateAcw = true)]
    public class AbsoluteSizeSpan : CharacterStyle
    {
        public AbsoluteSizeSpan (int size) { Size = size; }
        public AbsoluteSizeSpan (int size, bool dip) { Size = size; Dip = dip; }
        public int Size { get; }
        public bool Dip { get; }
    }

    [Register ("android/text/style/ClickableSpan", DoNotGenerateAcw = true)]
    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick (Android.Views.View widget);
        /// <summary>
        /// Leaves the paint unchanged, while Android's version applies the paint's link color and
        /// underline.
        /// </summary>
        public virtual void UpdateDrawState (TextPaint ds) { }
    }

    [Register ("android/text/style/URLSpan", DoNotGenerateAcw = true)]
    public class URLSpan : ClickableSpan
    {
        public URLSpan (string url) { URL = url; }
        public string URL { get; }
        /// <summary>
        /// Android also names the app in the intent and logs, instead of throwing, when no activity
        /// opens the link; this intent has only the action and URI, and nothing is caught.
        /// </summary>
        public override void OnClick (Android.Views.View widget) => widget?.Context?.StartActivity (new Android.Content.Intent (Android.Content.Intent.ActionView, Android.Net.Uri.Parse (URL)));
    }
}
