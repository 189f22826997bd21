// Stands in for Mono.Android's Android.Content.Res.Resources (the app's compiled resources). No
// resource table is here: a string resource reads as its name (found in the app's generated
// Resource class), a colour as transparent, a dimension as 0, a drawable as a plain drawable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    [Register ("android/content/res/Resources", DoNotGenerateAcw = true)]
    public class Resources : Java.Lang.Object
    {
        static Resources system;
        static Dictionary<int, string> names;

        internal Resources ()
        {
            Assets = new AssetManager ();
            DisplayMetrics = new DisplayMetrics ();
            Configuration = new Configuration ();
        }

        public static Resources System => system ??= new Resources ();

        public AssetManager Assets { get; }
        public virtual DisplayMetrics DisplayMetrics { get; }
        public virtual Configuration Configuration { get; }

        public Theme NewTheme () => new Theme (this);

        /// <summary>The name of a resource id, from the nested classes of the app's generated Resource class.</summary>
        public virtual string GetResourceEntryName (int resid)
        {
            lock (typeof (Resources)) {
                if (names == null) {
                    names = new Dictionary<int, string> ();
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
                        Type[] types;
                        try {
                            types = assembly.GetTypes ();
                        } catch (ReflectionTypeLoadException e) {
                            types = Array.FindAll (e.Types, t => t != null);
                        }
                        foreach (var type in types) {
                            if (type.DeclaringType == null || type.DeclaringType.Name != "Resource")
                                continue;
                            foreach (var field in type.GetFields (BindingFlags.Public | BindingFlags.Static))
                                if (field.FieldType == typeof (int) && !names.ContainsKey ((int) field.GetValue (null)))
                                    names [(int) field.GetValue (null)] = field.Name;
                        }
                    }
                }
                if (names.TryGetValue (resid, out var name))
                    return name;
            }
            throw new NotFoundException ("Resource ID #0x" + resid.ToString ("x"));
        }

        public virtual string GetResourceName (int resid) => GetResourceEntryName (resid);

        public virtual int GetIdentifier (string name, string defType, string defPackage)
        {
            GetResourceEntryNameSafe (0);
            lock (typeof (Resources))
                foreach (var pair in names)
                    if (pair.Value == name)
                        return pair.Key;
            return 0;
        }

        string GetResourceEntryNameSafe (int resid)
        {
            try {
                return GetResourceEntryName (resid);
            } catch (NotFoundException) {
                return null;
            }
        }

        public virtual string GetString (int id) => GetResourceEntryName (id);
        public virtual string GetString (int id, params Java.Lang.Object[] formatArgs) => GetString (id);
        public virtual Java.Lang.ICharSequence GetText (int id) => new Java.Lang.String (GetString (id));
        public virtual string[] GetStringArray (int id) => new string [0];
        public virtual string GetQuantityString (int id, int quantity) => GetString (id);
        public virtual string GetQuantityString (int id, int quantity, params Java.Lang.Object[] formatArgs) => GetString (id);
        public virtual int GetInteger (int id) => 0;
        public virtual int[] GetIntArray (int id) => new int [0];
        public virtual bool GetBoolean (int id) => false;
        public virtual float GetDimension (int id) => 0;
        public virtual int GetDimensionPixelSize (int id) => 0;
        public virtual int GetDimensionPixelOffset (int id) => 0;
        public virtual Color GetColor (int id) => Color.Transparent;
        public virtual Color GetColor (int id, Theme theme) => Color.Transparent;
        public virtual ColorStateList GetColorStateList (int id) => ColorStateList.ValueOf (Color.Transparent);
        public virtual Drawable GetDrawable (int id) => new ColorDrawable (Color.Transparent);
        public virtual Drawable GetDrawable (int id, Theme theme) => GetDrawable (id);
        public virtual Stream OpenRawResource (int id) => throw new NotFoundException ("Resource ID #0x" + id.ToString ("x"));
        public virtual TypedArray ObtainTypedArray (int id) => new TypedArray (0);
        public virtual TypedArray ObtainAttributes (IAttributeSet set, int[] attrs) => new TypedArray (attrs?.Length ?? 0);

        [Register ("android/content/res/Resources$Theme", DoNotGenerateAcw = true)]
        public sealed class Theme : Java.Lang.Object
        {
            internal Theme (Resources resources) { Resources = resources; }
            public Resources Resources { get; }
            public void ApplyStyle (int resId, bool force) { }
            public TypedArray ObtainStyledAttributes (int[] attrs) => new TypedArray (attrs?.Length ?? 0);
            public TypedArray ObtainStyledAttributes (IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray (attrs?.Length ?? 0);
            public bool ResolveAttribute (int resid, TypedValue outValue, bool resolveRefs) => false;
        }

        [Register ("android/content/res/Resources$NotFoundException", DoNotGenerateAcw = true)]
        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException () { }
            public NotFoundException (string name) : base (name) { }
        }
    }
}
