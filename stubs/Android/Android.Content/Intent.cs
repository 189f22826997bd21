// Stands in for Mono.Android's Android.Content.Intent and ActivityFlags (a request to start an
// activity or service, with its extras), held in memory.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x00000001,
        GrantWriteUriPermission = 0x00000002,
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        MultipleTask = 0x08000000,
        ClearTop = 0x04000000,
        ForwardResult = 0x02000000,
        ExcludeFromRecents = 0x00800000,
        BroughtToFront = 0x00400000,
        ReorderToFront = 0x00020000,
        NoAnimation = 0x00010000,
        ClearTask = 0x00008000,
    }

    [Register ("android/content/Intent", DoNotGenerateAcw = true)]
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionApplicationRestrictionsChanged = "android.intent.action.APPLICATION_RESTRICTIONS_CHANGED";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraCc = "android.intent.extra.CC";
        public const string ExtraBcc = "android.intent.extra.BCC";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
        public const string ExtraLocalOnly = "android.intent.extra.LOCAL_ONLY";

        readonly Bundle extras = new Bundle ();
        readonly List<string> categories = new List<string> ();

        public Intent ()
        {
        }

        public Intent (string action)
        {
            Action = action;
        }

        public Intent (string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent (Context packageContext, Type type)
        {
            Component = new ComponentName (packageContext, type);
        }

        public Intent (string action, Android.Net.Uri uri, Context packageContext, Type type)
            : this (packageContext, type)
        {
            Action = action;
            Data = uri;
        }

        public Intent (Intent o)
        {
            if (o == null)
                return;
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Flags = o.Flags;
            Component = o.Component;
            Package = o.Package;
            ClipData = o.ClipData;
            extras.PutAll (o.extras);
            categories.AddRange (o.categories);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString ();
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public ComponentName Component { get; set; }
        public string Package { get; set; }
        public ClipData ClipData { get; set; }
        public ICollection<string> Categories => categories.Count == 0 ? null : new List<string> (categories);
        public Bundle Extras => extras.IsEmpty ? null : new Bundle (extras);

        /// <summary>The activity or service type the intent names, if it names one.</summary>
        internal Type ComponentType => Component?.ComponentType;

        public Intent SetAction (string action) { Action = action; return this; }
        public Intent SetData (Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetType (string type) { Type = type; Data = null; return this; }
        public Intent SetDataAndType (Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags (ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags (ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetPackage (string packageName) { Package = packageName; return this; }
        public Intent SetComponent (ComponentName component) { Component = component; return this; }
        public Intent SetClass (Context packageContext, Type cls) { Component = new ComponentName (packageContext, cls); return this; }
        public Intent SetClassName (string packageName, string className) { Component = new ComponentName (packageName, className); return this; }
        public Intent AddCategory (string category) { if (!categories.Contains (category)) categories.Add (category); return this; }
        public void RemoveCategory (string category) => categories.Remove (category);
        public bool HasCategory (string category) => categories.Contains (category);

        public bool HasExtra (string name) => extras.ContainsKey (name);
        public void RemoveExtra (string name) => extras.Remove (name);
        public Intent PutExtras (Bundle bundle) { extras.PutAll (bundle); return this; }
        public Intent PutExtras (Intent src) { if (src != null) extras.PutAll (src.extras); return this; }
        public Intent ReplaceExtras (Bundle bundle) { extras.Clear (); extras.PutAll (bundle); return this; }

        public Intent PutExtra (string name, string value) { extras.PutString (name, value); return this; }
        public Intent PutExtra (string name, bool value) { extras.PutBoolean (name, value); return this; }
        public Intent PutExtra (string name, int value) { extras.PutInt (name, value); return this; }
        public Intent PutExtra (string name, long value) { extras.PutLong (name, value); return this; }
        public Intent PutExtra (string name, float value) { extras.PutFloat (name, value); return this; }
        public Intent PutExtra (string name, double value) { extras.PutDouble (name, value); return this; }
        public Intent PutExtra (string name, string[] value) { extras.PutStringArray (name, value); return this; }
        public Intent PutExtra (string name, int[] value) { extras.PutIntArray (name, value); return this; }
        public Intent PutExtra (string name, byte[] value) { extras.PutByteArray (name, value); return this; }
        public Intent PutExtra (string name, Bundle value) { extras.PutBundle (name, value); return this; }
        public Intent PutExtra (string name, IParcelable value) { extras.PutParcelable (name, value); return this; }
        public Intent PutExtra (string name, IParcelable[] value) { extras.PutParcelableArray (name, value); return this; }
        public Intent PutExtra (string name, Java.IO.ISerializable value) { extras.PutSerializable (name, value); return this; }
        public Intent PutExtra (string name, Java.Lang.ICharSequence value) { extras.PutCharSequence (name, value); return this; }
        public Intent PutStringArrayListExtra (string name, IList<string> value) { extras.PutStringArrayList (name, value); return this; }
        public Intent PutParcelableArrayListExtra (string name, IList<IParcelable> value) { extras.values [name] = value == null ? null : new List<IParcelable> (value); return this; }

        public string GetStringExtra (string name) => extras.GetString (name);
        public bool GetBooleanExtra (string name, bool defaultValue) => extras.GetBoolean (name, defaultValue);
        public int GetIntExtra (string name, int defaultValue) => extras.GetInt (name, defaultValue);
        public long GetLongExtra (string name, long defaultValue) => extras.GetLong (name, defaultValue);
        public float GetFloatExtra (string name, float defaultValue) => extras.GetFloat (name, defaultValue);
        public double GetDoubleExtra (string name, double defaultValue) => extras.GetDouble (name, defaultValue);
        public string[] GetStringArrayExtra (string name) => extras.GetStringArray (name);
        public int[] GetIntArrayExtra (string name) => extras.GetIntArray (name);
        public byte[] GetByteArrayExtra (string name) => extras.GetByteArray (name);
        public Bundle GetBundleExtra (string name) => extras.GetBundle (name);
        public Java.Lang.Object GetParcelableExtra (string name) => extras.GetParcelable (name);
        public IParcelable[] GetParcelableArrayExtra (string name) => extras.GetParcelableArray (name);
        public IList<IParcelable> GetParcelableArrayListExtra (string name) => extras.Read<IList<IParcelable>> (name, null);
        public Java.IO.ISerializable GetSerializableExtra (string name) => extras.GetSerializable (name);
        public Java.Lang.ICharSequence GetCharSequenceExtra (string name) => extras.GetCharSequence (name);
        public IList<string> GetStringArrayListExtra (string name) => extras.GetStringArrayList (name);

        public static Intent CreateChooser (Intent target, string title)
        {
            var chooser = new Intent (ActionChooser);
            // The chooser gets only the target and the title here, while Android also copies the
            // target's ClipData and its URI grant flags onto the chooser.
            chooser.PutExtra (ExtraIntent, target);
            chooser.PutExtra (ExtraTitle, title);
            return chooser;
        }

        public static Intent CreateChooser (Intent target, Java.Lang.ICharSequence title) => CreateChooser (target, title?.ToString ());

        public override string ToString () => "Intent { act=" + Action + " dat=" + Data + " cmp=" + Component?.FlattenToString () + " }";
    }
}
