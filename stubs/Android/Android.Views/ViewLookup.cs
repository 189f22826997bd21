// Part of the Android.Views stand-in (not a Mono.Android type): how FindViewById finds a view. A view
// already in the tree with that id is found first. In a layout built from its file that is all: an
// id the file lacks is not found (null, as on a device). A layout with no file yet gets a plain view
// of the asked type (with a constructor taking a Context, if it has one), given the id, and kept,
// so later look-ups of that id hand back the same view.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;

namespace Android.Views
{
    internal sealed class ViewLookup
    {
        readonly Context context;
        readonly View owner;
        readonly Dictionary<int, View> made = new Dictionary<int, View> ();
        View content;

        public ViewLookup (Context context)
        {
            this.context = context;
        }

        public ViewLookup (Context context, View owner)
        {
            this.context = context;
            this.owner = owner;
        }

        public View Content => content;

        public void SetContent (View view)
        {
            content = view;
            made.Clear ();
            view?.OnFinishInflateOnce ();
        }

        public void AddContent (View view)
        {
            if (content is ViewGroup group)
                group.AddView (view);
            else if (content == null)
                content = view;
        }

        public T Find<T> (int id) where T : View
        {
            if (id == View.NoId || id == 0)
                return null;
            View root = content ?? owner;
            if (root != null) {
                View found = FindInTree (root, id);
                if (found is T inTree)
                    return inTree;
                if (root.FromLayoutFile) {
                    Android.Util.Log.Warn ("ViewLookup", "No " + typeof (T).Name + " with id " + (Android.Content.Res.AppResources.NameOf ("id", id) ?? id.ToString ()) + " in layout " + (Android.Content.Res.AppResources.NameOf ("layout", LayoutOf (root)) ?? "?"));
                    return null;
                }
            }
            lock (made) {
                if (made.TryGetValue (id, out var kept) && kept is T keptView)
                    return keptView;
                var viewContext = context ?? owner?.Context ?? Android.App.Application.Context;
                T view = CreateThroughFactory<T> (root, viewContext) ?? Create<T> (viewContext);
                if (view == null)
                    return null;
                view.Id = id;
                made [id] = view;
                // The made view stands in the inflated layout it was looked up in, with the size
                // a layout pass would give it.
                if (root is ViewGroup layout && layout.InflatedFrom != 0 && view.Parent == null)
                    layout.AddView (view);
                view.FrameQuietly ();
                return view;
            }
        }

        /// <summary>The layout a view of an inflated layout belongs to (its nearest inflated ancestor).</summary>
        static int LayoutOf (View view)
        {
            for (; view != null; view = view.Parent as View)
                if (view.InflatedFrom != 0)
                    return view.InflatedFrom;
            return 0;
        }

        public View FindWithTag (Java.Lang.Object tag)
        {
            View root = content ?? owner;
            return root == null ? null : FindTagInTree (root, tag);
        }

        static View FindInTree (View view, int id)
        {
            if (view.Id == id)
                return view;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++) {
                    View found = FindInTree (group.GetChildAt (i), id);
                    if (found != null)
                        return found;
                }
            return null;
        }

        static View FindTagInTree (View view, Java.Lang.Object tag)
        {
            if (Equals (view.Tag, tag))
                return view;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++) {
                    View found = FindTagInTree (group.GetChildAt (i), tag);
                    if (found != null)
                        return found;
                }
            return null;
        }

        /// <summary>
        /// As a device's inflater does, a layout's view is first offered to the factory of the
        /// inflater that inflated the layout (named by its class), so whoever set the factory
        /// makes it as during inflation.
        /// </summary>
        static T CreateThroughFactory<T> (View root, Context context) where T : View
        {
            var inflater = root?.InflatedBy;
            if (inflater == null || typeof (T).IsAbstract)
                return null;
            View view = null;
            if (inflater.Factory2 != null)
                view = inflater.Factory2.OnCreateView (root, typeof (T).FullName, context, null);
            else if (inflater.Factory != null)
                view = inflater.Factory.OnCreateView (typeof (T).FullName, context, null);
            return view as T;
        }

        /// <summary>Makes a view of the type: with (Context), (Context, IAttributeSet) or no arguments.</summary>
        internal static T Create<T> (Context context) where T : View
        {
            Type type = typeof (T);
            if (type.IsAbstract) {
                // An abstract view type asked for gets the plainest concrete view of that kind.
                type = null;
                foreach (var concrete in new [] { typeof (View), typeof (Android.Widget.FrameLayout), typeof (Android.Widget.ListView), typeof (Android.Widget.CheckBox) })
                    if (typeof (T).IsAssignableFrom (concrete)) {
                        type = concrete;
                        break;
                    }
                if (type == null)
                    return null;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            try {
                var withContext = type.GetConstructor (flags, null, new [] { typeof (Context) }, null);
                if (withContext != null)
                    return withContext.Invoke (new object [] { context }) as T;
                var withAttrs = type.GetConstructor (flags, null, new [] { typeof (Context), typeof (Android.Util.IAttributeSet) }, null);
                if (withAttrs != null)
                    return withAttrs.Invoke (new object [] { context, null }) as T;
                var plain = type.GetConstructor (flags, null, Type.EmptyTypes, null);
                if (plain != null)
                    return plain.Invoke (null) as T;
            } catch (TargetInvocationException e) when (e.InnerException != null) {
                // On a device the view would have been made while its layout was inflated; made
                // later, outside that inflation, a view may fail to construct. FindViewById never
                // throws on Android, so the view counts as not in the layout.
                Android.Util.Log.Warn ("ViewLookup", "No " + type.Name + " could be made for the layout: " + e.InnerException.Message);
            }
            return null;
        }
    }
}
