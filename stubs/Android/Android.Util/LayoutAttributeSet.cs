// Part of the Android.Util stand-in (not a Mono.Android type): the attributes of one element of a
// layout file, as the inflater hands them to a view's constructor. Values are the file's own text;
// the app's namespaces (res-auto, or res/ with the package) count as one, and an attribute the
// element lacks is taken from its style="@style/…" in the value files.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;

namespace Android.Util
{
    internal sealed class LayoutAttributeSet : Java.Lang.Object, IAttributeSet
    {
        const string ResAuto = "http://schemas.android.com/apk/res-auto";
        const string ResPrefix = "http://schemas.android.com/apk/res/";

        public LayoutAttributeSet (XElement element)
        {
            Element = element;
        }

        public XElement Element { get; }

        public int AttributeCount => Element.Attributes ().Count (a => !a.IsNamespaceDeclaration);

        public string GetAttributeValue (string namespace_, string name)
        {
            foreach (var attribute in Element.Attributes ())
                if (!attribute.IsNamespaceDeclaration && attribute.Name.LocalName == name && SameNamespace (attribute.Name.NamespaceName, namespace_))
                    return attribute.Value;
            return null;
        }

        static bool SameNamespace (string a, string b)
        {
            a = string.IsNullOrEmpty (a) ? null : AppNamespace (a);
            b = string.IsNullOrEmpty (b) ? null : AppNamespace (b);
            return a == b;
        }

        static string AppNamespace (string ns) => ns.StartsWith (ResPrefix, StringComparison.Ordinal) && ns != AppResources.AndroidNs.NamespaceName ? ResAuto : ns;

        /// <summary>An android: attribute of the element or its style, with references to values followed.</summary>
        public string Android (string name) => Lookup (AppResources.AndroidNs.NamespaceName, name, true);

        /// <summary>An attribute of the element (any namespace) or of its style, as written.</summary>
        public string Any (string name) => Lookup (null, name, false);

        string Lookup (string ns, string name, bool resolve)
        {
            string value = null;
            foreach (var attribute in Element.Attributes ())
                if (!attribute.IsNamespaceDeclaration && attribute.Name.LocalName == name && (ns == null || attribute.Name.NamespaceName == ns)) {
                    value = attribute.Value;
                    break;
                }
            if (value == null && (string) Element.Attribute ("style") is string style)
                AppResources.StyleItems (AppResources.SplitReference (style).name ?? style).TryGetValue (name, out value);
            return resolve ? AppResources.Resolve (value) : value;
        }

        /// <summary>The id an attribute names ("@+id/x", "@layout/x"), or 0.</summary>
        public int Reference (string name) => AppResources.IdOfReference (Any (name));
    }
}
