// Stands in for Mono.Android's Android.Text.InputFilterLengthFilter (limits the length of edited text).
using Android.Runtime;

namespace Android.Text
{
    [Register ("android/text/InputFilter$LengthFilter", DoNotGenerateAcw = true)]
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter (int max)
        {
            Max = max;
        }

        public int Max { get; }

        /// <summary>Keeps as much of the inserted text as fits in Max characters.</summary>
        public virtual Java.Lang.ICharSequence FilterFormatted (Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            int keep = Max - (dest.Length () - (dend - dstart));
            if (keep <= 0)
                return new Java.Lang.String ("");
            if (keep >= end - start)
                return null;
            return source.SubSequenceFormatted (start, start + keep);
        }
    }
}
