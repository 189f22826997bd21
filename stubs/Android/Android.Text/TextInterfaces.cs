// Stands in for Mono.Android's Android.Text text types: ITextWatcher, IEditable, ISpanned,
// IInputFilter, InputTypes, TextChangedEventArgs, AfterTextChangedEventArgs, and a plain editable
// text (a StringBuilder) behind text views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Android.Runtime;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextVariationUri = 16,
        TextVariationEmailAddress = 32,
        TextVariationEmailSubject = 48,
        TextVariationShortMessage = 64,
        TextVariationLongMessage = 80,
        TextVariationPersonName = 96,
        TextVariationPostalAddress = 112,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        TextVariationWebEditText = 160,
        TextVariationFilter = 176,
        TextVariationPhonetic = 192,
        TextVariationWebEmailAddress = 208,
        TextVariationWebPassword = 224,
        NumberVariationPassword = 16,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        TextFlagCapCharacters = 4096,
        TextFlagCapWords = 8192,
        TextFlagCapSentences = 16384,
        TextFlagAutoCorrect = 32768,
        TextFlagAutoComplete = 65536,
        TextFlagMultiLine = 131072,
        TextFlagImeMultiLine = 262144,
        TextFlagNoSuggestions = 524288,
        MaskClass = 15,
        MaskVariation = 4080,
        MaskFlags = 16773120,
    }

    [Register ("android/text/TextWatcher", "", "Android.Text.ITextWatcherInvoker")]
    public interface ITextWatcher : Android.Text.INoCopySpan
    {
        void AfterTextChanged (IEditable s);
        void BeforeTextChanged (Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged (Java.Lang.ICharSequence s, int start, int before, int count);
    }

    [Register ("android/text/NoCopySpan", "", "Android.Text.INoCopySpanInvoker")]
    public interface INoCopySpan : IJavaObject
    {
    }

    [Register ("android/text/Spanned", "", "Android.Text.ISpannedInvoker")]
    public interface ISpanned : Java.Lang.ICharSequence
    {
        Java.Lang.Object[] GetSpans (int start, int end, Java.Lang.Class type);
        int GetSpanStart (Java.Lang.Object tag);
        int GetSpanEnd (Java.Lang.Object tag);
    }

    [Register ("android/text/Spannable", "", "Android.Text.ISpannableInvoker")]
    public interface ISpannable : ISpanned
    {
        void SetSpan (Java.Lang.Object what, int start, int end, [GeneratedEnum] SpanTypes flags);
        void RemoveSpan (Java.Lang.Object what);
    }

    [Register ("android/text/Editable", "", "Android.Text.IEditableInvoker")]
    public interface IEditable : ISpannable
    {
        IEditable Append (Java.Lang.ICharSequence text);
        IEditable Append (string text);
        IEditable Insert (int where, Java.Lang.ICharSequence text);
        IEditable Replace (int st, int en, Java.Lang.ICharSequence text);
        IEditable Delete (int st, int en);
        void Clear ();
        IInputFilter[] GetFilters ();
        void SetFilters (IInputFilter[] filters);
    }

    [Register ("android/text/InputFilter", "", "Android.Text.IInputFilterInvoker")]
    public interface IInputFilter : IJavaObject
    {
        Java.Lang.ICharSequence FilterFormatted (Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    [Flags]
    public enum SpanTypes
    {
        Composing = 256,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        Mark = 17,
        Paragraph = 51,
        Point = 34,
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs (IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs (IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }

    /// <summary>Stands in for Android.Text.SpannableStringBuilder: editable text with spans kept by position.</summary>
    [Register ("android/text/SpannableStringBuilder", DoNotGenerateAcw = true)]
    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        readonly StringBuilder text = new StringBuilder ();
        readonly List<Span> spans = new List<Span> ();
        IInputFilter[] filters = new IInputFilter [0];

        struct Span
        {
            public Java.Lang.Object What;
            public int Start, End;
        }

        public SpannableStringBuilder () { }
        public SpannableStringBuilder (string text) { this.text.Append (text); }
        public SpannableStringBuilder (Java.Lang.ICharSequence text) { this.text.Append (text?.ToString ()); }

        internal event Action Changed;

        public int Length () => text.Length;
        public char CharAt (int index) => text [index];
        /// <summary>
        /// Copies the characters only, so spans are lost, while Android's copy keeps them.
        /// </summary>
        public Java.Lang.ICharSequence SubSequenceFormatted (int start, int end) => new Java.Lang.String (text.ToString (start, end - start));
        public override string ToString () => text.ToString ();
        public IEnumerator<char> GetEnumerator () => text.ToString ().GetEnumerator ();
        IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();

        public IEditable Append (Java.Lang.ICharSequence value) => Append (value?.ToString ());
        public IEditable Append (string value) { text.Append (value); Changed?.Invoke (); return this; }
        /// <summary>
        /// Inserts and other edits leave span offsets unchanged and apply no input filters, while
        /// Android's builder shifts spans with the text and filters inserted text; a span on 2..5
        /// stays on 2..5 after three characters go in at 0.
        /// </summary>
        public IEditable Insert (int where, Java.Lang.ICharSequence value) { text.Insert (where, value?.ToString ()); Changed?.Invoke (); return this; }
        public IEditable Insert (int where, string value) { text.Insert (where, value); Changed?.Invoke (); return this; }
        public IEditable Replace (int st, int en, Java.Lang.ICharSequence value) => Replace (st, en, value?.ToString ());
        public IEditable Replace (int st, int en, string value) { text.Remove (st, en - st).Insert (st, value); Changed?.Invoke (); return this; }
        public IEditable Delete (int st, int en) { text.Remove (st, en - st); Changed?.Invoke (); return this; }
        public void Clear () { text.Clear (); spans.Clear (); Changed?.Invoke (); }
        public IInputFilter[] GetFilters () => filters;
        public void SetFilters (IInputFilter[] filters) => this.filters = filters ?? new IInputFilter [0];

        internal void SetQuietly (string value)
        {
            text.Clear ();
            text.Append (value);
            spans.Clear ();
        }

        /// <summary>
        /// Ignores flags and adds another entry when the object is already attached, while Android
        /// moves that span to the new range.
        /// </summary>
        public void SetSpan (Java.Lang.Object what, int start, int end, SpanTypes flags) => spans.Add (new Span { What = what, Start = start, End = end });
        public void RemoveSpan (Java.Lang.Object what) => spans.RemoveAll (s => s.What == what);
        public int GetSpanStart (Java.Lang.Object tag) => spans.Find (s => s.What == tag).What == null ? -1 : spans.Find (s => s.What == tag).Start;
        public int GetSpanEnd (Java.Lang.Object tag) => spans.Find (s => s.What == tag).What == null ? -1 : spans.Find (s => s.What == tag).End;

        /// <summary>
        /// Ignores type and takes every span overlapping the range: one on 2..5 is found for 4..8
        /// but not for 5..8, as 5 &gt; 5 fails, while Android returns only spans of the given
        /// class.
        /// </summary>
        public Java.Lang.Object[] GetSpans (int start, int end, Java.Lang.Class type)
        {
            var found = new List<Java.Lang.Object> ();
            foreach (var span in spans)
                if (span.Start < end && span.End > start)
                    found.Add (span.What);
            return found.ToArray ();
        }
    }

    /// <summary>Stands in for Android.Text.SpannableString (text with spans).</summary>
    [Register ("android/text/SpannableString", DoNotGenerateAcw = true)]
    public class SpannableString : SpannableStringBuilder
    {
        /// <summary>
        /// Inherits every editing method, whereas the text of Android's SpannableString cannot be
        /// edited.
        /// </summary>
        public SpannableString (string source) : base (source) { }
        public SpannableString (Java.Lang.ICharSequence source) : base (source) { }
    }
}
