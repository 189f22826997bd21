// Stands in for Mono.Android's Java.Lang.String and Java.Lang.ICharSequence (Java text).
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Forwards each Java method to a held System.String.
    /// </summary>
    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        int Length ();
        char CharAt (int index);
        ICharSequence SubSequenceFormatted (int start, int end);
        string ToString ();
    }

    [Register ("java/lang/String", DoNotGenerateAcw = true)]
    public sealed class String : Object, ICharSequence
    {
        readonly string value;

        public String (string value)
        {
            this.value = value ?? string.Empty;
        }

        public int Length () => value.Length;
        public char CharAt (int index) => value [index];
        public ICharSequence SubSequenceFormatted (int start, int end) => new String (value.Substring (start, end - start));
        public bool IsEmpty => value.Length == 0;
        public string Substring (int beginIndex) => value.Substring (beginIndex);
        public string Substring (int beginIndex, int endIndex) => value.Substring (beginIndex, endIndex - beginIndex);
        public int IndexOf (string str) => value.IndexOf (str, System.StringComparison.Ordinal);
        public bool Contains (string s) => value.Contains (s);
        public bool StartsWith (string prefix) => value.StartsWith (prefix, System.StringComparison.Ordinal);
        public bool EndsWith (string suffix) => value.EndsWith (suffix, System.StringComparison.Ordinal);
        /// <summary>
        /// Uses the invariant culture here, where Java uses the default locale.
        /// </summary>
        public string ToLowerCase () => value.ToLowerInvariant ();
        public string ToUpperCase () => value.ToUpperInvariant ();
        public string Trim () => value.Trim ();

        public override string ToString () => value;
        /// <summary>
        /// Also equal to a System.String of the same text, unlike Mono.Android.
        /// </summary>
        public override bool Equals (object obj) => obj is String other ? other.value == value : obj is string text && text == value;
        public override int GetHashCode () => value.GetHashCode ();

        public IEnumerator<char> GetEnumerator () => value.GetEnumerator ();
        IEnumerator IEnumerable.GetEnumerator () => value.GetEnumerator ();

        public static implicit operator String (string value) => value == null ? null : new String (value);
    }
}
