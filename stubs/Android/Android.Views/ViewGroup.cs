// Stands in for Mono.Android's Android.Views.ViewGroup, its LayoutParams and MarginLayoutParams, and
// IViewParent (a view holding child views). Plain: it keeps its children in order.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    [Register ("android/view/ViewParent", "", "Android.Views.IViewParentInvoker")]
    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
        void RequestLayout ();
        void RequestDisallowInterceptTouchEvent (bool disallowIntercept);
    }

    [Register ("android/view/ViewManager", "", "Android.Views.IViewManagerInvoker")]
    public interface IViewManager : IJavaObject
    {
        void AddView (View view, ViewGroup.LayoutParams @params);
        void RemoveView (View view);
        void UpdateViewLayout (View view, ViewGroup.LayoutParams @params);
    }

    [Register ("android/view/ViewGroup", DoNotGenerateAcw = true)]
    public abstract partial class ViewGroup : View, IViewParent, IViewManager
    {
        readonly List<View> children = new List<View> ();

        protected ViewGroup (Context context)
            : base (context)
        {
        }

        protected ViewGroup (Context context, IAttributeSet attrs)
            : base (context, attrs)
        {
        }

        protected ViewGroup (Context context, IAttributeSet attrs, int defStyleAttr)
            : base (context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base (context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ViewGroup (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        IViewParent IViewParent.Parent => Parent;

        public int ChildCount => children.Count;
        public View GetChildAt (int index) => index >= 0 && index < children.Count ? children [index] : null;
        public int IndexOfChild (View child) => children.IndexOf (child);
        public DescendantFocusability DescendantFocusability { get; set; }
        public bool ClipChildren { get; set; } = true;
        public void SetClipChildren (bool clipChildren) => ClipChildren = clipChildren;
        public void SetClipToPadding (bool clipToPadding) => ClipToPadding = clipToPadding;
        public bool ClipToPadding { get; set; } = true;
        public bool MotionEventSplittingEnabled { get; set; }
        public View FocusedChild => children.Find (c => c.IsFocused);
        public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;
        public event EventHandler<ChildViewRemovedEventArgs> ChildViewRemoved;
        IOnHierarchyChangeListener hierarchyListener;

        public void SetOnHierarchyChangeListener (IOnHierarchyChangeListener listener) => hierarchyListener = listener;

        public virtual void AddView (View child) => AddView (child, -1, child?.LayoutParameters);
        public virtual void AddView (View child, int index) => AddView (child, index, child?.LayoutParameters);
        public virtual void AddView (View child, LayoutParams @params) => AddView (child, -1, @params);

        public virtual void AddView (View child, int width, int height) => AddView (child, -1, new LayoutParams (width, height));

        public virtual void AddView (View child, int index, LayoutParams @params)
        {
            if (child == null)
                throw new Java.Lang.IllegalArgumentException ("Cannot add a null child view to a ViewGroup");
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException ("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (@params != null)
                child.LayoutParameters = @params;
            if (index < 0 || index > children.Count)
                children.Add (child);
            else
                children.Insert (index, child);
            child.AttachedTo (this);
            OnViewAdded (child);
            hierarchyListener?.OnChildViewAdded (this, child);
            ChildViewAdded?.Invoke (this, new ChildViewAddedEventArgs (this, child));
        }

        void IViewManager.AddView (View view, LayoutParams @params) => AddView (view, @params);

        public virtual void RemoveView (View view)
        {
            if (view == null || !children.Remove (view))
                return;
            view.DetachedFrom ();
            OnViewRemoved (view);
            hierarchyListener?.OnChildViewRemoved (this, view);
            ChildViewRemoved?.Invoke (this, new ChildViewRemovedEventArgs (this, view));
        }

        public virtual void RemoveViewAt (int index) => RemoveView (GetChildAt (index));
        public void RemoveViewInLayout (View view) => RemoveView (view);
        protected bool AddViewInLayout (View child, int index, LayoutParams @params) { AddView (child, index, @params); return true; }
        protected bool AddViewInLayout (View child, int index, LayoutParams @params, bool preventRequestLayout) => AddViewInLayout (child, index, @params);
        protected virtual LayoutParams GenerateLayoutParams (LayoutParams p) => p;
        protected virtual bool CheckLayoutParams (LayoutParams p) => p != null;
        protected void MeasureChild (View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec) => child.Measure (parentWidthMeasureSpec, parentHeightMeasureSpec);
        protected void MeasureChildren (int widthMeasureSpec, int heightMeasureSpec)
        {
            foreach (var child in children)
                child.Measure (widthMeasureSpec, heightMeasureSpec);
        }

        public virtual void RemoveAllViews ()
        {
            foreach (var child in children.ToArray ())
                RemoveView (child);
        }

        public void RemoveAllViewsInLayout () => RemoveAllViews ();
        public void RemoveViews (int start, int count)
        {
            for (int i = 0; i < count; i++)
                RemoveViewAt (start);
        }

        public virtual void UpdateViewLayout (View view, LayoutParams @params)
        {
            if (view != null)
                view.LayoutParameters = @params;
        }

        public virtual void OnViewAdded (View child) { }
        public virtual void OnViewRemoved (View child) { }
        public virtual void RequestDisallowInterceptTouchEvent (bool disallowIntercept) { }
        public override bool OnInterceptTouchEvent (MotionEvent ev) => false;
        protected override void OnLayout (bool changed, int l, int t, int r, int b) { }
        public virtual LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new MarginLayoutParams (Context, attrs);
        protected virtual LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);

        public override bool DispatchTouchEvent (MotionEvent e) => base.DispatchTouchEvent (e);

        [Register ("android/view/ViewGroup$OnHierarchyChangeListener", "", "Android.Views.ViewGroup/IOnHierarchyChangeListenerInvoker")]
        public interface IOnHierarchyChangeListener : IJavaObject
        {
            void OnChildViewAdded (View parent, View child);
            void OnChildViewRemoved (View parent, View child);
        }

        public class ChildViewAddedEventArgs : EventArgs
        {
            public ChildViewAddedEventArgs (View parent, View child) { Parent = parent; Child = child; }
            public View Parent { get; }
            public View Child { get; }
        }

        public class ChildViewRemovedEventArgs : EventArgs
        {
            public ChildViewRemovedEventArgs (View parent, View child) { Parent = parent; Child = child; }
            public View Parent { get; }
            public View Child { get; }
        }

        [Register ("android/view/ViewGroup$LayoutParams", DoNotGenerateAcw = true)]
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams (int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams (Context c, IAttributeSet attrs)
                : this (Size (c, attrs, "layout_width"), Size (c, attrs, "layout_height"))
            {
            }

            /// <summary>A layout file's size attribute: match_parent, wrap_content or a dimension in pixels.</summary>
            static int Size (Context c, IAttributeSet attrs, string name)
            {
                string value = (attrs as LayoutAttributeSet)?.Android (name);
                if (value == "match_parent" || value == "fill_parent")
                    return MatchParent;
                float? pixels = Android.Content.Res.AppResources.Dimension (value, (c ?? Android.App.Application.Context).Resources.DisplayMetrics);
                return pixels.HasValue ? (int) pixels.Value : WrapContent;
            }

            public LayoutParams (LayoutParams source)
                : this (source?.Width ?? WrapContent, source?.Height ?? WrapContent)
            {
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        [Register ("android/view/ViewGroup$MarginLayoutParams", DoNotGenerateAcw = true)]
        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams (int width, int height)
                : base (width, height)
            {
            }

            public MarginLayoutParams (Context c, IAttributeSet attrs)
                : base (c, attrs)
            {
                if (!(attrs is LayoutAttributeSet layout))
                    return;
                var metrics = (c ?? Android.App.Application.Context).Resources.DisplayMetrics;
                int Margin (string side, string relative) => (int) (Android.Content.Res.AppResources.Dimension (layout.Android ("layout_margin" + side) ?? (relative == null ? null : layout.Android ("layout_margin" + relative)) ?? layout.Android ("layout_margin"), metrics) ?? 0);
                SetMargins (Margin ("Left", "Start"), Margin ("Top", null), Margin ("Right", "End"), Margin ("Bottom", null));
            }

            public MarginLayoutParams (LayoutParams source)
                : base (source)
            {
                if (source is MarginLayoutParams margins)
                    SetMargins (margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public int MarginStart { get => LeftMargin; set => LeftMargin = value; }
            public int MarginEnd { get => RightMargin; set => RightMargin = value; }

            public void SetMargins (int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
