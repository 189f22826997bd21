// Stands in for Mono.Android's Android.Views.ViewGroup, its LayoutParams and MarginLayoutParams, and
// IViewParent (a view holding child views). Plain: it keeps its children in order; the layouts
// measure and lay them out as a frame or a line (MeasureAsFrame, MeasureAsLine).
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
        /// <summary>
        /// Android returns the child that has focus or holds the focused view; this stub finds only
        /// a child that is focused itself.
        /// </summary>
        public View FocusedChild => children.Find (c => c.IsFocused);
        public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;
        public event EventHandler<ChildViewRemovedEventArgs> ChildViewRemoved;
        IOnHierarchyChangeListener hierarchyListener;

        public void SetOnHierarchyChangeListener (IOnHierarchyChangeListener listener) => hierarchyListener = listener;

        public virtual void AddView (View child) => AddView (child, -1, child?.LayoutParameters);
        public virtual void AddView (View child, int index) => AddView (child, index, child?.LayoutParameters);
        public virtual void AddView (View child, LayoutParams @params) => AddView (child, -1, @params);

        /// <summary>
        /// Android builds these from the group's GenerateDefaultLayoutParams and then sets the two
        /// sizes. This stub always makes plain LayoutParams, so a subclass's margin type is lost.
        /// </summary>
        public virtual void AddView (View child, int width, int height) => AddView (child, -1, new LayoutParams (width, height));

        /// <summary>
        /// Unlike Android, this stub never runs the parameters through CheckLayoutParams and
        /// GenerateLayoutParams. Adding or removing a child also never requests layout or
        /// invalidates here.
        /// </summary>
        public virtual void AddView (View child, int index, LayoutParams @params)
        {
            if (child == null)
                throw new Java.Lang.IllegalArgumentException ("Cannot add a null child view to a ViewGroup");
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException ("The specified child already has a parent. You must call removeView() on the child's parent first.");
            // A child without layout parameters gets the group's defaults, as on a device.
            child.LayoutParameters = @params ?? child.LayoutParameters ?? GenerateDefaultLayoutParams ();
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
        protected void MeasureChild (View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec)
        {
            var lp = child.LayoutParameters;
            child.Measure (GetChildMeasureSpec (parentWidthMeasureSpec, PaddingLeft + PaddingRight, lp?.Width ?? LayoutParams.WrapContent),
                GetChildMeasureSpec (parentHeightMeasureSpec, PaddingTop + PaddingBottom, lp?.Height ?? LayoutParams.WrapContent));
        }

        protected void MeasureChildren (int widthMeasureSpec, int heightMeasureSpec)
        {
            foreach (var child in ShownChildren ())
                MeasureChild (child, widthMeasureSpec, heightMeasureSpec);
        }

        protected virtual void MeasureChildWithMargins (View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
        {
            var lp = child.LayoutParameters;
            var m = lp as MarginLayoutParams;
            child.Measure (GetChildMeasureSpec (parentWidthMeasureSpec, PaddingLeft + PaddingRight + (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0) + widthUsed, lp?.Width ?? LayoutParams.WrapContent),
                GetChildMeasureSpec (parentHeightMeasureSpec, PaddingTop + PaddingBottom + (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0) + heightUsed, lp?.Height ?? LayoutParams.WrapContent));
        }

        /// <summary>A child's measure spec from its parent's, the room already taken and the child's own size, as a device works it out.</summary>
        public static int GetChildMeasureSpec (int spec, int padding, int childDimension)
        {
            var mode = MeasureSpec.GetMode (spec);
            int size = Math.Max (0, MeasureSpec.GetSize (spec) - padding);
            if (childDimension >= 0)
                return MeasureSpec.MakeMeasureSpec (childDimension, MeasureSpecMode.Exactly);
            if (mode == MeasureSpecMode.Unspecified)
                return MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified);
            return MeasureSpec.MakeMeasureSpec (size, childDimension == LayoutParams.MatchParent ? mode : MeasureSpecMode.AtMost);
        }

        internal List<View> ShownChildren () => children.FindAll (c => c.Visibility != ViewStates.Gone);

        /// <summary>As a FrameLayout measures: each shown child within the padding and its margins; the group is as large as its largest.</summary>
        internal void MeasureAsFrame (int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = 0, height = 0;
            foreach (var child in ShownChildren ()) {
                MeasureChildWithMargins (child, widthMeasureSpec, 0, heightMeasureSpec, 0);
                var m = child.LayoutParameters as MarginLayoutParams;
                width = Math.Max (width, child.MeasuredWidth + (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0));
                height = Math.Max (height, child.MeasuredHeight + (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0));
            }
            SetMeasuredDimension (ResolveSize (Math.Max (width + PaddingLeft + PaddingRight, SuggestedMinimumWidth), widthMeasureSpec),
                ResolveSize (Math.Max (height + PaddingTop + PaddingBottom, SuggestedMinimumHeight), heightMeasureSpec));
        }

        /// <summary>As a FrameLayout lays out: each shown child at the top left inside the padding and its margins, at its measured size.</summary>
        internal void LayoutAsFrame ()
        {
            foreach (var child in ShownChildren ()) {
                var m = child.LayoutParameters as MarginLayoutParams;
                int left = PaddingLeft + (m?.LeftMargin ?? 0), top = PaddingTop + (m?.TopMargin ?? 0);
                child.Layout (left, top, left + child.MeasuredWidth, top + child.MeasuredHeight);
            }
        }

        /// <summary>A child's weight in a line (a LinearLayout's layout weight).</summary>
        internal virtual float WeightOf (View child) => 0;

        /// <summary>
        /// As a LinearLayout measures: the shown children one after another along the line, each in
        /// the room the ones before it left (a list's rows with no limit along it), then the
        /// children with a weight, sharing the room the others left by their weights.
        /// </summary>
        internal void MeasureAsLine (bool vertical, int widthMeasureSpec, int heightMeasureSpec, bool unlimited)
        {
            int alongSpec = unlimited ? MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified) : vertical ? heightMeasureSpec : widthMeasureSpec;
            int acrossSpec = vertical ? widthMeasureSpec : heightMeasureSpec;
            int alongPadding = vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
            int acrossPadding = vertical ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom;
            int used = 0, across = 0;
            float weights = 0;
            var shown = ShownChildren ();
            foreach (var pass in new [] { false, true }) {
                int room = Math.Max (0, MeasureSpec.GetSize (alongSpec) - alongPadding - used);
                foreach (var child in shown) {
                    float weight = WeightOf (child);
                    if ((weight > 0) != pass) {
                        weights += pass ? 0 : weight;
                        continue;
                    }
                    var lp = child.LayoutParameters;
                    var m = lp as MarginLayoutParams;
                    int alongMargins = vertical ? (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0) : (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0);
                    int acrossMargins = vertical ? (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0) : (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0);
                    int along = pass && MeasureSpec.GetMode (alongSpec) != MeasureSpecMode.Unspecified
                        ? MeasureSpec.MakeMeasureSpec (Math.Max (0, (int) (room * weight / weights) - alongMargins), MeasureSpecMode.Exactly)
                        : GetChildMeasureSpec (alongSpec, alongPadding + used + alongMargins, (vertical ? lp?.Height : lp?.Width) ?? LayoutParams.WrapContent);
                    int acrossChild = GetChildMeasureSpec (acrossSpec, acrossPadding + acrossMargins, (vertical ? lp?.Width : lp?.Height) ?? LayoutParams.WrapContent);
                    if (vertical)
                        child.Measure (acrossChild, along);
                    else
                        child.Measure (along, acrossChild);
                    used += (vertical ? child.MeasuredHeight : child.MeasuredWidth) + alongMargins;
                    across = Math.Max (across, (vertical ? child.MeasuredWidth : child.MeasuredHeight) + acrossMargins);
                }
            }
            int width = (vertical ? across + acrossPadding : used + alongPadding);
            int height = (vertical ? used + alongPadding : across + acrossPadding);
            SetMeasuredDimension (ResolveSize (Math.Max (width, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize (Math.Max (height, SuggestedMinimumHeight), heightMeasureSpec));
        }

        /// <summary>As a LinearLayout lays out: the shown children one after another along the line, at their measured sizes.</summary>
        internal void LayoutAsLine (bool vertical)
        {
            int offset = vertical ? PaddingTop : PaddingLeft;
            foreach (var child in ShownChildren ()) {
                var m = child.LayoutParameters as MarginLayoutParams;
                int left = vertical ? PaddingLeft + (m?.LeftMargin ?? 0) : offset + (m?.LeftMargin ?? 0);
                int top = vertical ? offset + (m?.TopMargin ?? 0) : PaddingTop + (m?.TopMargin ?? 0);
                child.Layout (left, top, left + child.MeasuredWidth, top + child.MeasuredHeight);
                offset = vertical ? top + child.MeasuredHeight + (m?.BottomMargin ?? 0) : left + child.MeasuredWidth + (m?.RightMargin ?? 0);
            }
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

        public void RemoveViewsInLayout (int start, int count) => RemoveViews (start, count);

        /// <summary>
        /// Android throws IllegalArgumentException for a view that is not a child or for parameters
        /// failing CheckLayoutParams, and requests layout; this stub only assigns the parameters.
        /// </summary>
        public virtual void UpdateViewLayout (View view, LayoutParams @params)
        {
            if (view != null)
                view.LayoutParameters = @params;
        }

        public virtual void OnViewAdded (View child) { }
        public virtual void OnViewRemoved (View child) { }
        /// <summary>
        /// Android records the flag and passes it up to the parent; this stub ignores it.
        /// </summary>
        public virtual void RequestDisallowInterceptTouchEvent (bool disallowIntercept) { }
        public override bool OnInterceptTouchEvent (MotionEvent ev) => false;
        /// <summary>
        /// This method is abstract on Android. Here its body is empty, so a subclass that doesn't
        /// override it leaves its children unplaced.
        /// </summary>
        protected override void OnLayout (bool changed, int l, int t, int r, int b) { }
        /// <summary>
        /// Android's ViewGroup returns plain LayoutParams here; this stub returns
        /// MarginLayoutParams.
        /// </summary>
        public virtual LayoutParams GenerateLayoutParams (IAttributeSet attrs) => new MarginLayoutParams (Context, attrs);
        protected virtual LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>
        /// Android's ViewGroup routes touches to its children; this stub only uses View's handling,
        /// so children never see the event.
        /// </summary>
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
                // A missing size attribute gives WrapContent here, whereas Android throws when
                // layout_width or layout_height is left out. A dimension is truncated to whole
                // pixels, where Android rounds.
                string value = (attrs as LayoutAttributeSet)?.Android (name);
                if (value == "match_parent" || value == "fill_parent")
                    return MatchParent;
                float? pixels = Android.Content.Res.AppResources.Dimension (value, (c ?? Android.App.Application.Context).Resources.DisplayMetrics);
                return pixels.HasValue ? (int) pixels.Value : WrapContent;
            }

            /// <summary>
            /// A null source gives WrapContent sizes here; Android would throw.
            /// </summary>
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
                // Each side here prefers its own attribute, then Start or End, then layout_margin.
                // On Android, a set layout_margin overrides every side.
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
            /// <summary>
            /// Android keeps start and end margins apart and resolves them by layout direction;
            /// this stub makes them the left and right margins.
            /// </summary>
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
