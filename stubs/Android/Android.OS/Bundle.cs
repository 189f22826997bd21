// Stands in for Mono.Android's Android.OS.Bundle and BaseBundle (a typed key-value map), held in memory.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    [Register ("android/os/BaseBundle", DoNotGenerateAcw = true)]
    public class BaseBundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object> ();

        public int Size () => values.Count;
        public bool IsEmpty => values.Count == 0;
        public bool ContainsKey (string key) => key != null && values.ContainsKey (key);
        /// <summary>
        /// Returns a copy of the keys, so removing from it leaves the bundle as it was; Android's
        /// keySet is a live view of the map.
        /// </summary>
        public ICollection<string> KeySet () => new List<string> (values.Keys);
        public void Remove (string key) { if (key != null) values.Remove (key); }
        public void Clear () => values.Clear ();
        /// <summary>
        /// Types that Wrap does not list, such as arrays, lists or char, come back as a
        /// Java.Lang.String of their .NET ToString (for example "System.String[]"). Android returns
        /// the stored object itself.
        /// </summary>
        public Java.Lang.Object Get (string key) => Wrap (Raw (key));

        internal object Raw (string key) => key != null && values.TryGetValue (key, out var value) ? value : null;
        internal T Read<T> (string key, T defaultValue) => Raw (key) is T value ? value : defaultValue;

        static Java.Lang.Object Wrap (object value)
        {
            switch (value) {
            case null: return null;
            case Java.Lang.Object o: return o;
            case string s: return new Java.Lang.String (s);
            case int i: return new Java.Lang.Integer (i);
            case long l: return new Java.Lang.Long (l);
            case bool b: return new Java.Lang.Boolean (b);
            case float f: return new Java.Lang.Float (f);
            case double d: return new Java.Lang.Double (d);
            default: return new Java.Lang.String (value.ToString ());
            }
        }

        /// <summary>
        /// A null key throws ArgumentNullException from the dictionary here, whereas an Android
        /// Bundle accepts a null key.
        /// </summary>
        public void PutString (string key, string value) => values [key] = value;
        public void PutInt (string key, int value) => values [key] = value;
        public void PutLong (string key, long value) => values [key] = value;
        public void PutBoolean (string key, bool value) => values [key] = value;
        public void PutDouble (string key, double value) => values [key] = value;
        public void PutStringArray (string key, string[] value) => values [key] = value;
        public void PutIntArray (string key, int[] value) => values [key] = value;
        public void PutLongArray (string key, long[] value) => values [key] = value;
        public void PutBooleanArray (string key, bool[] value) => values [key] = value;

        public string GetString (string key) => Read<string> (key, null);
        public string GetString (string key, string defaultValue) => Read (key, defaultValue);
        public int GetInt (string key) => Read (key, 0);
        public int GetInt (string key, int defaultValue) => Read (key, defaultValue);
        public long GetLong (string key) => Read (key, 0L);
        public long GetLong (string key, long defaultValue) => Read (key, defaultValue);
        public bool GetBoolean (string key) => Read (key, false);
        public bool GetBoolean (string key, bool defaultValue) => Read (key, defaultValue);
        public double GetDouble (string key) => Read (key, 0.0);
        public double GetDouble (string key, double defaultValue) => Read (key, defaultValue);
        public string[] GetStringArray (string key) => Read<string[]> (key, null);
        public int[] GetIntArray (string key) => Read<int[]> (key, null);
        public long[] GetLongArray (string key) => Read<long[]> (key, null);
        public bool[] GetBooleanArray (string key) => Read<bool[]> (key, null);
    }

    [Register ("android/os/Bundle", DoNotGenerateAcw = true)]
    public sealed class Bundle : BaseBundle, IParcelable
    {
        public Bundle ()
        {
        }

        public Bundle (Bundle b)
        {
            if (b != null)
                foreach (var pair in b.values)
                    values [pair.Key] = pair.Value;
        }

        public void PutAll (Bundle bundle)
        {
            if (bundle != null)
                foreach (var pair in bundle.values)
                    values [pair.Key] = pair.Value;
        }

        public void PutFloat (string key, float value) => values [key] = value;
        public void PutChar (string key, char value) => values [key] = value;
        public void PutShort (string key, short value) => values [key] = value;
        public void PutByte (string key, sbyte value) => values [key] = value;
        public void PutByteArray (string key, byte[] value) => values [key] = value;
        public void PutFloatArray (string key, float[] value) => values [key] = value;
        /// <summary>
        /// Only the text is kept, so styling spans are lost; Android stores the CharSequence object
        /// itself.
        /// </summary>
        public void PutCharSequence (string key, Java.Lang.ICharSequence value) => values [key] = value?.ToString ();
        public void PutParcelable (string key, IParcelable value) => values [key] = value;
        public void PutParcelableArray (string key, IParcelable[] value) => values [key] = value;
        public void PutSerializable (string key, Java.IO.ISerializable value) => values [key] = value;
        public void PutBundle (string key, Bundle value) => values [key] = value;
        /// <summary>
        /// Stores a copy of the list, so later changes to the caller's list are not seen; Android
        /// keeps the ArrayList reference.
        /// </summary>
        public void PutStringArrayList (string key, IList<string> value) => values [key] = value == null ? null : new List<string> (value);
        public void PutIntegerArrayList (string key, IList<Java.Lang.Integer> value) => values [key] = value == null ? null : new List<Java.Lang.Integer> (value);

        public float GetFloat (string key) => Read (key, 0f);
        public float GetFloat (string key, float defaultValue) => Read (key, defaultValue);
        public char GetChar (string key) => Read (key, '\0');
        public short GetShort (string key) => Read (key, (short) 0);
        public sbyte GetByte (string key) => Read (key, (sbyte) 0);
        public byte[] GetByteArray (string key) => Read<byte[]> (key, null);
        public float[] GetFloatArray (string key) => Read<float[]> (key, null);
        public Java.Lang.ICharSequence GetCharSequence (string key) => Raw (key) is string s ? new Java.Lang.String (s) : null;
        public Java.Lang.Object GetParcelable (string key) => Raw (key) as Java.Lang.Object;
        public IParcelable[] GetParcelableArray (string key) => Read<IParcelable[]> (key, null);
        public Java.IO.ISerializable GetSerializable (string key) => Raw (key) as Java.IO.ISerializable;
        public Bundle GetBundle (string key) => Raw (key) as Bundle;
        public IList<string> GetStringArrayList (string key) => Read<IList<string>> (key, null);
        public IList<Java.Lang.Integer> GetIntegerArrayList (string key) => Read<IList<Java.Lang.Integer>> (key, null);
    }

    /// <summary>Stands in for Android.OS.IParcelable (an object that can be put in a bundle).</summary>
    [Register ("android/os/Parcelable", "", "Android.OS.IParcelableInvoker")]
    public interface IParcelable : IJavaObject
    {
    }
}
