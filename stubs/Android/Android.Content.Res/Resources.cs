// Stands in for Mono.Android's Android.Content.Res.Resources (the app's compiled resources). Values
// come from the app's value files (AppResources): strings, string arrays, colours, dimensions,
// integers and booleans; a drawable from its file (an image as a bitmap with its size, a <shape> as
// a GradientDrawable with its colours), a raw resource as its file. A value the files do not hold
// reads as before there were files: a string as its name, a colour as transparent, a number as 0, a
// drawable as a plain one.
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

        /// <summary>
        /// Gives the bare entry name, where Android gives the full "package:type/entry" form.
        /// </summary>
        public virtual string GetResourceName (int resid) => GetResourceEntryName (resid);

        public virtual int GetIdentifier (string name, string defType, string defPackage)
        {
            var (type, entry) = name != null && name.Contains ('/') ? AppResources.SplitReference ("@" + name) : (defType, name);
            int id = type == null ? 0 : AppResources.IdOf (type, entry);
            if (id != 0)
                return id;
            // If the typed lookup fails, any Resource field with that name is taken, whatever its
            // type or package, where Android gives 0.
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

        /// <summary>An entry of the value files for an id of the given type, or null.</summary>
        static System.Xml.Linq.XElement ValueOf (string type, int id) => AppResources.Value (type, AppResources.NameOf (type, id));

        public virtual string GetString (int id) => ValueOf ("string", id) is System.Xml.Linq.XElement entry ? AppResources.Text (entry) : GetResourceEntryName (id);
        public virtual string GetString (int id, params Java.Lang.Object[] formatArgs) => Format (GetString (id), formatArgs);

        /// <summary>Java's format of a string resource: %s, %d and their numbered forms (%1$s) take the arguments.</summary>
        static string Format (string format, Java.Lang.Object[] args)
        {
            if (args == null || args.Length == 0)
                return format;
            // Only %s and %d, with or without an n$ index, are replaced; other specifiers such as
            // %.2f or %% stay as written, whereas Java's String.format formats them.
            int next = 0;
            return global::System.Text.RegularExpressions.Regex.Replace (format, @"%(?:(\d+)\$)?([sd])", m => {
                int index = m.Groups [1].Success ? int.Parse (m.Groups [1].Value) - 1 : next++;
                return index >= 0 && index < args.Length ? args [index]?.ToString () ?? "null" : m.Value;
            });
        }
        public virtual Java.Lang.ICharSequence GetText (int id) => new Java.Lang.String (GetString (id));
        public virtual string[] GetStringArray (int id)
        {
            var entry = ValueOf ("string-array", id) ?? ValueOf ("array", id);
            if (entry == null)
                return new string [0];
            var items = new List<string> ();
            foreach (var item in entry.Elements ("item"))
                items.Add (AppResources.Resolve (AppResources.Text (item)));
            return items.ToArray ();
        }
        /// <summary>
        /// The quantity is ignored and the id is read as a plain string, unlike Android, which
        /// picks the plurals item for the quantity.
        /// </summary>
        public virtual string GetQuantityString (int id, int quantity) => GetString (id);
        public virtual string GetQuantityString (int id, int quantity, params Java.Lang.Object[] formatArgs) => GetString (id, formatArgs);
        public virtual int GetInteger (int id) => int.TryParse (AppResources.Resolve (ValueOf ("integer", id)?.Value.Trim ()), out var value) ? value : 0;
        /// <summary>
        /// Always empty, unlike Android, which returns the integer-array's values.
        /// </summary>
        public virtual int[] GetIntArray (int id) => new int [0];
        public virtual bool GetBoolean (int id) => AppResources.Resolve (ValueOf ("bool", id)?.Value.Trim ()) == "true";
        public virtual float GetDimension (int id) => AppResources.Dimension (ValueOf ("dimen", id)?.Value.Trim (), DisplayMetrics) ?? 0;
        /// <summary>
        /// Rounds halves to even and leaves small sizes at zero (2.5 gives 2, 0.3 gives 0), where
        /// Android rounds halves up and makes a non-zero size at least 1 px.
        /// </summary>
        public virtual int GetDimensionPixelSize (int id) => (int) Math.Round (GetDimension (id));
        public virtual int GetDimensionPixelOffset (int id) => (int) GetDimension (id);
        public virtual Color GetColor (int id) => AppResources.Color (ValueOf ("color", id)?.Value.Trim ()) ?? Color.Transparent;
        public virtual Color GetColor (int id, Theme theme) => GetColor (id);
        public virtual ColorStateList GetColorStateList (int id) => ColorStateList.ValueOf (GetColor (id));

        public virtual Drawable GetDrawable (int id)
        {
            string name = AppResources.NameOf ("drawable", id);
            string path = AppResources.FileOf ("drawable", name);
            if (path == null && (name = AppResources.NameOf ("mipmap", id)) != null)
                path = AppResources.FileOf ("mipmap", name);
            if (path != null && path.EndsWith (".xml", StringComparison.Ordinal))
                return ShapeOf (AppResources.Xml (path)) ?? new ColorDrawable (Color.Transparent);
            if (path != null)
                using (var stream = AppResources.Open (path))
                    if (BitmapFactory.DecodeStream (stream) is Bitmap bitmap)
                        return new BitmapDrawable (bitmap);
            if (ValueOf ("color", id) != null)
                return new ColorDrawable (GetColor (id));
            return new ColorDrawable (Color.Transparent);
        }

        /// <summary>A drawable file's &lt;shape&gt;: a GradientDrawable with its solid colour, stroke and corners.</summary>
        Drawable ShapeOf (System.Xml.Linq.XElement shape)
        {
            if (shape?.Name.LocalName != "shape")
                return null;
            var android = AppResources.AndroidNs;
            var drawable = new GradientDrawable ();
            if ((string) shape.Attribute (android + "shape") == "oval")
                drawable.SetShape (ShapeType.Oval);
            if (AppResources.Color ((string) shape.Element ("solid")?.Attribute (android + "color")) is Color solid)
                drawable.SetColor (solid.ToArgb ());
            var stroke = shape.Element ("stroke");
            if (stroke != null)
                drawable.SetStroke ((int) (AppResources.Dimension ((string) stroke.Attribute (android + "width"), DisplayMetrics) ?? 0), (AppResources.Color ((string) stroke.Attribute (android + "color")) ?? Color.Transparent).ToArgb ());
            if (AppResources.Dimension ((string) shape.Element ("corners")?.Attribute (android + "radius"), DisplayMetrics) is float radius)
                drawable.SetCornerRadius (radius);
            return drawable;
        }

        public virtual Drawable GetDrawable (int id, Theme theme) => GetDrawable (id);
        public virtual Stream OpenRawResource (int id) => AppResources.Open (AppResources.FileOf ("raw", AppResources.NameOf ("raw", id))) ?? throw new NotFoundException ("Resource ID #0x" + id.ToString ("x"));
        /// <summary>
        /// Always empty, unlike Android, which gives the values of the array resource.
        /// </summary>
        public virtual TypedArray ObtainTypedArray (int id) => new TypedArray (0);
        public virtual TypedArray ObtainAttributes (IAttributeSet set, int[] attrs) => AppResources.Styled (set, attrs, 0);

        [Register ("android/content/res/Resources$Theme", DoNotGenerateAcw = true)]
        public sealed class Theme : Java.Lang.Object
        {
            internal Theme (Resources resources) { Resources = resources; }
            public Resources Resources { get; }
            public void ApplyStyle (int resId, bool force) { }
            public TypedArray ObtainStyledAttributes (int[] attrs) => AppResources.Styled (null, attrs, 0);
            public TypedArray ObtainStyledAttributes (IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => AppResources.Styled (set, attrs, defStyleRes);
            /// <summary>
            /// Always false and leaves outValue unset, unlike Android, which resolves the attribute
            /// from the theme.
            /// </summary>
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
