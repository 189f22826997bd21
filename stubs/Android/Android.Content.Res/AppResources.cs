// Part of the Android.Content.Res stand-in (not a Mono.Android type): the app's resources as the app
// ships them. The app's Resources/ files and its Properties/AndroidManifest.xml are embedded in its
// assembly under those paths ("Resources/layout/Main.xml", "Resources/values/strings.xml",
// "Properties/AndroidManifest.xml"); the ids are the fields of the app's generated Resource class,
// whose nested classes name the resource types (Layout is layout, String is string, ...), and a
// file's name is its field's name. The value files give strings, colours, dimensions and styles;
// "@type/name" references are followed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    internal static class AppResources
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        static readonly object gate = new object ();
        static Type resourceClass;
        static Dictionary<string, Dictionary<string, int>> ids;
        static Dictionary<string, Dictionary<int, string>> names;
        static Dictionary<string, string> files;
        static Dictionary<string, Dictionary<string, XElement>> values;
        static readonly Dictionary<string, XElement> documents = new Dictionary<string, XElement> ();

        /// <summary>The app's generated Resource class: the one whose nested classes include Layout (Android's own, Android.Resource, aside).</summary>
        public static Type ResourceClass {
            get {
                lock (gate) {
                    if (resourceClass != null)
                        return resourceClass;
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
                        if (assembly.IsDynamic || assembly == typeof (AppResources).Assembly)
                            continue;
                        Type[] types;
                        try {
                            types = assembly.GetTypes ();
                        } catch (ReflectionTypeLoadException e) {
                            types = Array.FindAll (e.Types, t => t != null);
                        }
                        foreach (var type in types)
                            if (type.Name == "Resource" && type.DeclaringType == null && type.GetNestedType ("Layout") != null)
                                return resourceClass = type;
                    }
                    return null;
                }
            }
        }

        /// <summary>The resource type a nested class of Resource stands for (Layout is layout, Attribute attr).</summary>
        static string Kind (string className)
        {
            switch (className) {
            case "Attribute": return "attr";
            case "Animation": return "anim";
            case "Animator": return "animator";
            case "Boolean": return "bool";
            case "Dimension": return "dimen";
            default: return className.ToLowerInvariant ();
            }
        }

        static void EnsureIds ()
        {
            if (ids != null)
                return;
            var byName = new Dictionary<string, Dictionary<string, int>> ();
            var byId = new Dictionary<string, Dictionary<int, string>> ();
            var resource = ResourceClass;
            if (resource == null)
                return;
            foreach (var nested in resource.GetNestedTypes ()) {
                string kind = Kind (nested.Name);
                if (!byName.TryGetValue (kind, out var kindNames)) {
                    byName [kind] = kindNames = new Dictionary<string, int> ();
                    byId [kind] = new Dictionary<int, string> ();
                }
                foreach (var field in nested.GetFields (BindingFlags.Public | BindingFlags.Static)) {
                    if (field.FieldType != typeof (int))
                        continue;
                    int value = (int) field.GetValue (null);
                    kindNames [field.Name] = value;
                    byId [kind].TryAdd (value, field.Name);
                }
            }
            names = byId;
            ids = byName;
        }

        /// <summary>The name of an id of the given resource type ("layout", "id", "string"), or null.</summary>
        public static string NameOf (string kind, int id)
        {
            lock (gate) {
                EnsureIds ();
                return names != null && names.TryGetValue (kind, out var kindNames) && kindNames.TryGetValue (id, out var name) ? name : null;
            }
        }

        /// <summary>The id of a named resource of the given type, or 0.</summary>
        public static int IdOf (string kind, string name)
        {
            lock (gate) {
                EnsureIds ();
                return ids != null && ids.TryGetValue (kind, out var kindIds) && kindIds.TryGetValue (name, out var id) ? id : 0;
            }
        }

        /// <summary>The type and name of an id of any resource type, or null.</summary>
        public static (string kind, string name)? Find (int id)
        {
            lock (gate) {
                EnsureIds ();
                if (names != null)
                    foreach (var pair in names)
                        if (pair.Value.TryGetValue (id, out var name))
                            return (pair.Key, name);
                return null;
            }
        }

        /// <summary>The app's resource files by path ("Resources/layout/Main.xml").</summary>
        static Dictionary<string, string> Files {
            get {
                if (files != null)
                    return files;
                var found = new Dictionary<string, string> (StringComparer.Ordinal);
                var assembly = ResourceClass?.Assembly;
                if (assembly != null)
                    foreach (var name in assembly.GetManifestResourceNames ())
                        found [name.Replace ('\\', '/')] = name;
                if (assembly != null)
                    files = found;
                return found;
            }
        }

        /// <summary>The path of the file of a named resource in a folder ("layout", "drawable"), whatever its extension; null when there is none.</summary>
        public static string FileOf (string folder, string name)
        {
            if (name == null)
                return null;
            lock (gate) {
                string prefix = "Resources/" + folder + "/" + name + ".";
                foreach (var path in Files.Keys)
                    if (path.StartsWith (prefix, StringComparison.Ordinal) && path.IndexOf ('.', prefix.Length) < 0)
                        return path;
                return null;
            }
        }

        public static Stream Open (string path)
        {
            lock (gate)
                return path != null && Files.TryGetValue (path, out var name) ? ResourceClass.Assembly.GetManifestResourceStream (name) : null;
        }

        /// <summary>An XML file of the app (a layout, a drawable, the manifest), parsed once.</summary>
        public static XElement Xml (string path)
        {
            lock (gate) {
                if (path == null)
                    return null;
                if (documents.TryGetValue (path, out var root))
                    return root;
                using (var stream = Open (path)) {
                    if (stream == null)
                        return null;
                    root = XDocument.Load (stream).Root;
                }
                documents [path] = root;
                return root;
            }
        }

        /// <summary>The layout file of a layout id; null when it has none (yet).</summary>
        public static XElement Layout (int id) => Xml (FileOf ("layout", NameOf ("layout", id)));

        /// <summary>The app's manifest, or null.</summary>
        public static XElement Manifest => Xml ("Properties/AndroidManifest.xml");

        /// <summary>The value files' entries (values/*.xml) by type ("string", "color", "dimen", "style") and name.</summary>
        static Dictionary<string, Dictionary<string, XElement>> Values {
            get {
                if (values != null)
                    return values;
                var found = new Dictionary<string, Dictionary<string, XElement>> ();
                foreach (var path in Files.Keys.Where (p => p.StartsWith ("Resources/values/", StringComparison.Ordinal) && p.EndsWith (".xml", StringComparison.Ordinal)).OrderBy (p => p, StringComparer.Ordinal)) {
                    var root = Xml (path);
                    if (root == null)
                        continue;
                    foreach (var entry in root.Elements ()) {
                        string type = entry.Name.LocalName == "item" ? (string) entry.Attribute ("type") : entry.Name.LocalName;
                        string name = (string) entry.Attribute ("name");
                        if (type == null || name == null)
                            continue;
                        if (type == "declare-styleable")
                            type = "styleable";
                        if (!found.TryGetValue (type, out var ofType))
                            found [type] = ofType = new Dictionary<string, XElement> ();
                        ofType [name] = entry;
                    }
                }
                if (ResourceClass != null)
                    values = found;
                return found;
            }
        }

        /// <summary>A value file's entry of a type and name, or null.</summary>
        public static XElement Value (string type, string name)
        {
            lock (gate)
                return name != null && Values.TryGetValue (type, out var ofType) && ofType.TryGetValue (name, out var entry) ? entry : null;
        }

        /// <summary>
        /// Follows "@type/name" references through the value files to a plain value; a reference
        /// the value files do not hold stays as it is. Android's own values (@android:…) are kept.
        /// </summary>
        public static string Resolve (string value)
        {
            for (int depth = 0; depth < 10 && value != null && value.StartsWith ("@", StringComparison.Ordinal) && !value.StartsWith ("@android:", StringComparison.Ordinal); depth++) {
                var (type, name) = SplitReference (value);
                var entry = type == null ? null : Value (type, name);
                if (entry == null)
                    return value;
                value = Text (entry);
            }
            return value;
        }

        /// <summary>The type and name of "@type/name", "@+id/name" or "?attr/name"; nulls otherwise.</summary>
        public static (string type, string name) SplitReference (string value)
        {
            if (string.IsNullOrEmpty (value) || (value [0] != '@' && value [0] != '?'))
                return (null, null);
            string rest = value.Substring (1).TrimStart ('+');
            int colon = rest.IndexOf (':');
            int slash = rest.IndexOf ('/');
            if (slash < 0)
                return (null, null);
            string type = rest.Substring (colon >= 0 && colon < slash ? colon + 1 : 0, slash - (colon >= 0 && colon < slash ? colon + 1 : 0));
            return (type, rest.Substring (slash + 1));
        }

        /// <summary>The id a reference names ("@layout/x", "@+id/x", "@drawable/x"), or 0; a number is taken as an id.</summary>
        public static int IdOfReference (string value)
        {
            if (string.IsNullOrEmpty (value))
                return 0;
            if (int.TryParse (value.TrimStart ('@'), NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
                return number;
            var (type, name) = SplitReference (value);
            if (type == null || value.StartsWith ("@android:", StringComparison.Ordinal))
                return 0;
            return IdOf (type, name);
        }

        /// <summary>A value element's text as Android reads it: surrounding quotes dropped, \n, \t, \' and \" unescaped.</summary>
        public static string Text (XElement entry)
        {
            string text = entry.Value;
            if (text.Length >= 2 && text [0] == '"' && text [text.Length - 1] == '"')
                text = text.Substring (1, text.Length - 2);
            return text.Replace ("\\n", "\n").Replace ("\\t", "\t").Replace ("\\'", "'").Replace ("\\\"", "\"");
        }

        /// <summary>A colour value ("#RGB", "#ARGB", "#RRGGBB", "#AARRGGBB", a reference to one), or null.</summary>
        public static Android.Graphics.Color? Color (string value)
        {
            value = Resolve (value);
            if (value == null || !value.StartsWith ("#", StringComparison.Ordinal))
                return value == "@android:color/white" ? Android.Graphics.Color.White
                    : value == "@android:color/black" ? Android.Graphics.Color.Black
                    : value == "@android:color/transparent" ? Android.Graphics.Color.Transparent
                    : (Android.Graphics.Color?) null;
            if (value.Length == 4 || value.Length == 5)
                value = "#" + string.Concat (value.Substring (1).Select (c => new string (c, 2)));
            try {
                return Android.Graphics.Color.ParseColor (value);
            } catch (Exception e) when (e is ArgumentException || e is FormatException) {
                return null;
            }
        }

        /// <summary>A dimension value in pixels ("12dp", "14sp", "3px", a reference to one), or null.</summary>
        public static float? Dimension (string value, Android.Util.DisplayMetrics metrics)
        {
            value = Resolve (value);
            if (string.IsNullOrEmpty (value))
                return null;
            string[] units = { "dip", "dp", "sp", "px", "pt", "in", "mm" };
            foreach (var unit in units) {
                if (!value.EndsWith (unit, StringComparison.Ordinal))
                    continue;
                if (!float.TryParse (value.Substring (0, value.Length - unit.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                    return null;
                switch (unit) {
                case "px": return number;
                case "sp": return number * metrics.ScaledDensity;
                case "pt": return number * metrics.Xdpi / 72f;
                case "in": return number * metrics.Xdpi;
                case "mm": return number * metrics.Xdpi / 25.4f;
                default: return number * metrics.Density;
                }
            }
            return float.TryParse (value, NumberStyles.Float, CultureInfo.InvariantCulture, out var plain) ? plain : (float?) null;
        }

        /// <summary>
        /// The values of a styleable's attributes (the app's Resource.Styleable array the code
        /// passes) for a layout element: the element's attribute of that name, else its style's,
        /// else the default style's. The attributes are the styleable's in attrs.xml, in order, else
        /// those its Resource.Styleable index fields name (X_name, X_android_name).
        /// </summary>
        public static TypedArray Styled (Android.Util.IAttributeSet set, int[] attrs, int defStyleRes)
        {
            var names = StyleableAttributes (attrs);
            var element = set as Android.Util.LayoutAttributeSet;
            var defaults = defStyleRes == 0 ? null : StyleItems (NameOf ("style", defStyleRes));
            var values = new string [names.Length];
            for (int i = 0; i < names.Length; i++) {
                if (names [i] == null)
                    continue;
                values [i] = element?.Any (names [i]);
                if (values [i] == null && defaults != null)
                    defaults.TryGetValue (names [i], out values [i]);
            }
            return new TypedArray (values);
        }

        static string[] StyleableAttributes (int[] attrs)
        {
            var names = new string [attrs?.Length ?? 0];
            var styleable = ResourceClass?.GetNestedType ("Styleable");
            if (styleable == null || attrs == null)
                return names;
            var arrays = styleable.GetFields (BindingFlags.Public | BindingFlags.Static).Where (f => f.FieldType == typeof (int[])).ToList ();
            var own = arrays.FirstOrDefault (f => ReferenceEquals (f.GetValue (null), attrs))
                ?? arrays.FirstOrDefault (f => f.GetValue (null) is int[] values && values.SequenceEqual (attrs));
            if (own == null)
                return names;
            var declared = Value ("styleable", own.Name)?.Elements ("attr").Select (a => (string) a.Attribute ("name")).ToArray ();
            if (declared != null) {
                Array.Copy (declared, names, Math.Min (declared.Length, names.Length));
                return names;
            }
            foreach (var field in styleable.GetFields (BindingFlags.Public | BindingFlags.Static)) {
                if (field.FieldType != typeof (int) || !field.Name.StartsWith (own.Name + "_", StringComparison.Ordinal))
                    continue;
                // A longer styleable's index field (X_Y_name of styleable X_Y) is not X's.
                if (arrays.Any (a => a.Name.Length > own.Name.Length && field.Name.StartsWith (a.Name + "_", StringComparison.Ordinal)))
                    continue;
                int index = (int) field.GetValue (null);
                string name = field.Name.Substring (own.Name.Length + 1);
                if (index >= 0 && index < names.Length)
                    names [index] = name.StartsWith ("android_", StringComparison.Ordinal) ? name.Substring (8) : name;
            }
            return names;
        }

        /// <summary>The items of a style of the value files, its parents' first ("parent" or the dotted name's start).</summary>
        public static Dictionary<string, string> StyleItems (string styleName)
        {
            var items = new Dictionary<string, string> ();
            var chain = new List<XElement> ();
            for (var style = Value ("style", styleName); style != null && chain.Count < 20; ) {
                chain.Add (style);
                string parent = (string) style.Attribute ("parent");
                string name = (string) style.Attribute ("name");
                if (parent != null)
                    parent = SplitReference (parent).name ?? parent;
                else if (name.LastIndexOf ('.') > 0)
                    parent = name.Substring (0, name.LastIndexOf ('.'));
                style = parent == null ? null : Value ("style", parent);
            }
            for (int i = chain.Count - 1; i >= 0; i--)
                foreach (var item in chain [i].Elements ("item"))
                    if ((string) item.Attribute ("name") is string name)
                        items [name.StartsWith ("android:", StringComparison.Ordinal) ? name.Substring (8) : name] = item.Value.Trim ();
            return items;
        }
    }
}
