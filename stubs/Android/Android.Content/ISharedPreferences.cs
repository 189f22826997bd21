// Stands in for Mono.Android's Android.Content.ISharedPreferences and ISharedPreferencesEditor
// (an app's key-value settings), kept in memory for the life of the process.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
    [Register ("android/content/SharedPreferences", "", "Android.Content.ISharedPreferencesInvoker")]
    public interface ISharedPreferences : IJavaObject
    {
        IDictionary<string, object> All { get; }
        bool Contains (string key);
        ISharedPreferencesEditor Edit ();
        bool GetBoolean (string key, bool defValue);
        float GetFloat (string key, float defValue);
        int GetInt (string key, int defValue);
        long GetLong (string key, long defValue);
        string GetString (string key, string defValue);
        ICollection<string> GetStringSet (string key, ICollection<string> defValues);
        void RegisterOnSharedPreferenceChangeListener (ISharedPreferencesOnSharedPreferenceChangeListener listener);
        void UnregisterOnSharedPreferenceChangeListener (ISharedPreferencesOnSharedPreferenceChangeListener listener);
    }

    [Register ("android/content/SharedPreferences$Editor", "", "Android.Content.ISharedPreferencesEditorInvoker")]
    public interface ISharedPreferencesEditor : IJavaObject
    {
        void Apply ();
        ISharedPreferencesEditor Clear ();
        bool Commit ();
        ISharedPreferencesEditor PutBoolean (string key, bool value);
        ISharedPreferencesEditor PutFloat (string key, float value);
        ISharedPreferencesEditor PutInt (string key, int value);
        ISharedPreferencesEditor PutLong (string key, long value);
        ISharedPreferencesEditor PutString (string key, string value);
        ISharedPreferencesEditor PutStringSet (string key, ICollection<string> values);
        ISharedPreferencesEditor Remove (string key);
    }

    [Register ("android/content/SharedPreferences$OnSharedPreferenceChangeListener", "", "Android.Content.ISharedPreferencesOnSharedPreferenceChangeListenerInvoker")]
    public interface ISharedPreferencesOnSharedPreferenceChangeListener : IJavaObject
    {
        void OnSharedPreferenceChanged (ISharedPreferences sharedPreferences, string key);
    }

    /// <summary>One named preference file, in memory.</summary>
    internal sealed class MemorySharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, MemorySharedPreferences> files = new Dictionary<string, MemorySharedPreferences> ();

        readonly object gate = new object ();
        readonly Dictionary<string, object> values = new Dictionary<string, object> ();
        /// <summary>
        /// Listeners are held strongly here, so one that is never unregistered is never collected,
        /// while Android holds them through weak references.
        /// </summary>
        readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener> ();

        public static MemorySharedPreferences Named (string name)
        {
            lock (files) {
                if (!files.TryGetValue (name ?? string.Empty, out var prefs))
                    files [name ?? string.Empty] = prefs = new MemorySharedPreferences ();
                return prefs;
            }
        }

        public IDictionary<string, object> All {
            get { lock (gate) return new Dictionary<string, object> (values); }
        }

        public bool Contains (string key) { lock (gate) return values.ContainsKey (key); }
        public ISharedPreferencesEditor Edit () => new Editor (this);
        public bool GetBoolean (string key, bool defValue) => Read (key, defValue);
        public float GetFloat (string key, float defValue) => Read (key, defValue);
        public int GetInt (string key, int defValue) => Read (key, defValue);
        public long GetLong (string key, long defValue) => Read (key, defValue);
        public string GetString (string key, string defValue) => Read (key, defValue);

        public ICollection<string> GetStringSet (string key, ICollection<string> defValues)
        {
            var set = Read<ICollection<string>> (key, null);
            return set == null ? defValues : new List<string> (set);
        }

        public void RegisterOnSharedPreferenceChangeListener (ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (gate) if (listener != null && !listeners.Contains (listener)) listeners.Add (listener);
        }

        public void UnregisterOnSharedPreferenceChangeListener (ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (gate) listeners.Remove (listener);
        }

        T Read<T> (string key, T defValue)
        {
            lock (gate) {
                if (key != null && values.TryGetValue (key, out var value)) {
                    if (value is T typed)
                        return typed;
                    // This throws InvalidCastException here, where Android throws Java's
                    // ClassCastException when a stored value has another type.
                    throw new InvalidCastException ("The preference " + key + " is not a " + typeof (T).Name + ".");
                }
                return defValue;
            }
        }

        void Apply (bool clear, Dictionary<string, object> changes)
        {
            var changed = new List<string> ();
            ISharedPreferencesOnSharedPreferenceChangeListener[] toNotify;
            lock (gate) {
                if (clear) {
                    // After Clear, each key that was stored is reported to listeners one by one
                    // here, while Android reports a clear to apps that target Android 11 or later
                    // with a single null key.
                    changed.AddRange (values.Keys);
                    values.Clear ();
                }
                foreach (var change in changes) {
                    if (change.Value == null)
                        values.Remove (change.Key);
                    else
                        values [change.Key] = change.Value;
                    // Every key that was put is reported, even when its value did not change,
                    // while Android leaves unchanged values out of the change notifications.
                    changed.Add (change.Key);
                }
                toNotify = listeners.ToArray ();
            }
            foreach (var listener in toNotify)
                foreach (var key in changed)
                    listener.OnSharedPreferenceChanged (this, key);
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly MemorySharedPreferences owner;
            readonly Dictionary<string, object> changes = new Dictionary<string, object> ();
            bool clear;

            public Editor (MemorySharedPreferences owner)
            {
                this.owner = owner;
            }

            public void Apply () => Commit ();

            public bool Commit ()
            {
                owner.Apply (clear, changes);
                changes.Clear ();
                clear = false;
                return true;
            }

            public ISharedPreferencesEditor Clear () { clear = true; return this; }
            public ISharedPreferencesEditor PutBoolean (string key, bool value) => Put (key, value);
            public ISharedPreferencesEditor PutFloat (string key, float value) => Put (key, value);
            public ISharedPreferencesEditor PutInt (string key, int value) => Put (key, value);
            public ISharedPreferencesEditor PutLong (string key, long value) => Put (key, value);
            public ISharedPreferencesEditor PutString (string key, string value) => Put (key, value);
            public ISharedPreferencesEditor PutStringSet (string key, ICollection<string> values) => Put (key, values == null ? null : new List<string> (values));
            public ISharedPreferencesEditor Remove (string key) => Put (key, null);

            ISharedPreferencesEditor Put (string key, object value)
            {
                changes [key] = value;
                return this;
            }
        }
    }
}
