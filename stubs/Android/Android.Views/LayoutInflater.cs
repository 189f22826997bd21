// Stands in for Mono.Android's Android.Views.LayoutInflater and MenuInflater (build views and menus
// from layout resources). A layout is built from the app's layout file (AppResources): each element
// is made a view by the inflater's factories, else by its class (Android's widgets by short name,
// other views by full C# or Java name) with the (Context, IAttributeSet) constructor, and added to
// its parent with the layout parameters the parent makes of its attributes; <include> and <merge>
// are followed. A layout with no file yet gives an empty plain container (a FrameLayout) that
// FindViewById fills on demand. Inflating a menu adds nothing.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    [Register ("android/view/LayoutInflater", DoNotGenerateAcw = true)]
    public class LayoutInflater : Java.Lang.Object
    {
        protected LayoutInflater (Context context)
        {
            Context = context;
        }

        protected LayoutInflater (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public Context Context { get; }
        public IFactory Factory { get; set; }
        public IFactory2 Factory2 { get; set; }

        public static LayoutInflater From (Context context) => new LayoutInflater (context);

        public virtual LayoutInflater CloneInContext (Context newContext) => new LayoutInflater (newContext) { Factory = Factory, Factory2 = Factory2 };

        public View Inflate (int resource, ViewGroup root) => Inflate (resource, root, root != null);

        public View Inflate (int resource, ViewGroup root, bool attachToRoot)
        {
            var layout = AppResources.Layout (resource);
            if (layout != null)
                return Inflate (layout, resource, root, attachToRoot);
            var view = new Android.Widget.FrameLayout (Context ?? Android.App.Application.Context);
            view.InflatedFrom = resource;
            view.InflatedBy = this;
            view.FrameQuietly ();
            view.OnFinishInflateOnce ();
            if (root != null && attachToRoot) {
                root.AddView (view);
                return root;
            }
            return view;
        }

        public View Inflate (System.Xml.XmlReader parser, ViewGroup root) => Inflate (XElement.Load (parser), 0, root, root != null);

        View Inflate (XElement layout, int resource, ViewGroup root, bool attachToRoot)
        {
            if (layout.Name.LocalName == "merge") {
                if (root == null || !attachToRoot)
                    throw new InflateException ("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren (layout, root);
                return root;
            }
            var attrs = new LayoutAttributeSet (layout);
            var view = CreateViewFromTag (root, layout, attrs);
            view.InflatedFrom = resource;
            view.InflatedBy = this;
            if (root != null)
                view.LayoutParameters = root.GenerateLayoutParams (attrs);
            Finish (view, layout);
            if (root != null && attachToRoot) {
                root.AddView (view);
                return root;
            }
            return view;
        }

        /// <summary>Builds the children of a view, then gives it its laid-out size and finishes its inflation.</summary>
        void Finish (View view, XElement element)
        {
            if (view is ViewGroup group)
                InflateChildren (element, group);
            view.FrameQuietly ();
            view.OnFinishInflateOnce ();
        }

        void InflateChildren (XElement parent, ViewGroup group)
        {
            foreach (var element in parent.Elements ()) {
                switch (element.Name.LocalName) {
                case "requestFocus":
                    continue;
                case "include":
                    Include (element, group);
                    continue;
                }
                var attrs = new LayoutAttributeSet (element);
                var view = CreateViewFromTag (group, element, attrs);
                var layoutParams = group.GenerateLayoutParams (attrs);
                Finish (view, element);
                group.AddView (view, layoutParams);
            }
        }

        /// <summary>
        /// &lt;include layout="@layout/x"/&gt;: the layout's views join the parent (a &lt;merge&gt;'s
        /// children, else its root, taking the include's id, size and visibility where it gives them).
        /// </summary>
        void Include (XElement include, ViewGroup group)
        {
            var attrs = new LayoutAttributeSet (include);
            int resource = AppResources.IdOfReference ((string) include.Attribute ("layout"));
            if (resource == 0)
                throw new InflateException ("You must specify a valid layout reference. The layout ID " + (string) include.Attribute ("layout") + " is not valid.");
            var layout = AppResources.Layout (resource);
            if (layout == null || layout.Name.LocalName == "merge") {
                Inflate (resource, group, true);
                return;
            }
            var view = Inflate (layout, resource, group, false);
            if (attrs.Reference ("id") is int id && id != 0)
                view.Id = id;
            if (attrs.Android ("layout_width") != null && attrs.Android ("layout_height") != null)
                view.LayoutParameters = group.GenerateLayoutParams (attrs);
            switch (attrs.Android ("visibility")) {
            case "visible": view.Visibility = ViewStates.Visible; break;
            case "invisible": view.Visibility = ViewStates.Invisible; break;
            case "gone": view.Visibility = ViewStates.Gone; break;
            }
            group.AddView (view);
        }

        /// <summary>The view of one element: made by the factories, else by its class.</summary>
        View CreateViewFromTag (View parent, XElement element, LayoutAttributeSet attrs)
        {
            string name = element.Name.LocalName;
            if (name == "view")
                name = (string) element.Attribute ("class");
            var context = Context ?? Android.App.Application.Context;
            View view = null;
            if (Factory2 != null)
                view = Factory2.OnCreateView (parent, name, context, attrs);
            else if (Factory != null)
                view = Factory.OnCreateView (name, context, attrs);
            view ??= name.IndexOf ('.') < 0 ? OnCreateView (name, attrs) : CreateView (name, null, attrs);
            if (view == null)
                throw new InflateException ("Binary XML file line #" + ((System.Xml.IXmlLineInfo) element).LineNumber + ": Error inflating class " + name);
            if (view.Id == View.NoId && attrs.Reference ("id") is int id && id != 0)
                view.Id = id;
            view.FromLayoutFile = true;
            return view;
        }

        /// <summary>A view of a short class name: an Android widget, web or plain view.</summary>
        protected virtual View OnCreateView (string name, IAttributeSet attrs)
        {
            foreach (var prefix in new [] { "android.widget.", "android.webkit.", "android.app.", "android.view." }) {
                var view = CreateView (name, prefix, attrs);
                if (view != null)
                    return view;
            }
            return null;
        }

        /// <summary>
        /// A view of the class prefix + name (its C# or Java name, in any case), made with its
        /// (Context, IAttributeSet) constructor, else (Context); null when no view class has that name.
        /// </summary>
        public View CreateView (string name, string prefix, IAttributeSet attrs)
        {
            var type = ViewType ((prefix ?? "") + name);
            if (type == null || type.IsAbstract)
                return null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var context = Context ?? Android.App.Application.Context;
            try {
                var withAttrs = type.GetConstructor (flags, null, new [] { typeof (Context), typeof (IAttributeSet) }, null);
                if (withAttrs != null)
                    return (View) withAttrs.Invoke (new object [] { context, attrs });
                var withContext = type.GetConstructor (flags, null, new [] { typeof (Context) }, null);
                return (View) withContext?.Invoke (new object [] { context });
            } catch (TargetInvocationException e) when (e.InnerException != null) {
                throw new InflateException ("Error inflating class " + name + ": " + e.InnerException.Message, e.InnerException);
            }
        }

        static readonly ConcurrentDictionary<string, Type> viewTypes = new ConcurrentDictionary<string, Type> (StringComparer.OrdinalIgnoreCase);

        /// <summary>The view class of a name: a C# full name or a Java name ([Register]), case ignored.</summary>
        internal static Type ViewType (string name)
        {
            if (string.IsNullOrEmpty (name))
                return null;
            if (viewTypes.TryGetValue (name, out var known))
                return known;
            foreach (var type in Android.App.AndroidHost.LoadedTypes ()) {
                if (!typeof (View).IsAssignableFrom (type))
                    continue;
                string javaName = type.GetCustomAttribute<RegisterAttribute> (false)?.Name?.Replace ('/', '.').Replace ('$', '.');
                if (string.Equals (type.FullName?.Replace ('+', '.'), name, StringComparison.OrdinalIgnoreCase) || string.Equals (javaName, name, StringComparison.OrdinalIgnoreCase))
                    return viewTypes [name] = type;
            }
            return null;
        }

        [Register ("android/view/LayoutInflater$Factory", "", "Android.Views.LayoutInflater/IFactoryInvoker")]
        public interface IFactory : IJavaObject
        {
            View OnCreateView (string name, Context context, IAttributeSet attrs);
        }

        [Register ("android/view/LayoutInflater$Factory2", "", "Android.Views.LayoutInflater/IFactory2Invoker")]
        public interface IFactory2 : IFactory
        {
            View OnCreateView (View parent, string name, Context context, IAttributeSet attrs);
        }
    }

    [Register ("android/view/InflateException", DoNotGenerateAcw = true)]
    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException (string message) : base (message) { }
        public InflateException (string message, Exception cause) : base (message) { }
    }

    [Register ("android/view/MenuInflater", DoNotGenerateAcw = true)]
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater (Context context)
        {
        }

        public void Inflate (int menuRes, IMenu menu) { }
    }
}
