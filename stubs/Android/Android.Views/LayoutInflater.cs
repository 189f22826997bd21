// Stands in for Mono.Android's Android.Views.LayoutInflater and MenuInflater (build views and menus
// from layout resources). No layout files are here: inflating a layout gives an empty plain
// container (a FrameLayout) that FindViewById fills on demand; inflating a menu adds nothing.
using System;
using Android.Content;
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

        public View Inflate (System.Xml.XmlReader parser, ViewGroup root) => Inflate (0, root);

        public View CreateView (string name, string prefix, IAttributeSet attrs) => null;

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

    [Register ("android/view/MenuInflater", DoNotGenerateAcw = true)]
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater (Context context)
        {
        }

        public void Inflate (int menuRes, IMenu menu) { }
    }
}
