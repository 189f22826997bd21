// Stands in for AndroidX.RecyclerView.Widget.LinearLayoutManager, GridLayoutManager (with its
// SpanSizeLookup) and DividerItemDecoration (Xamarin.AndroidX.RecyclerView): the settings of a list's
// or grid's layout, kept as given; nothing is laid out or drawn here.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace AndroidX.RecyclerView.Widget
{
    [Register ("androidx/recyclerview/widget/LinearLayoutManager", DoNotGenerateAcw = true)]
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager (Context context) : this (context, Vertical, false)
        {
        }

        public LinearLayoutManager (Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        protected LinearLayoutManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        public int Orientation { get; set; }

        public bool ReverseLayout { get; set; }

        public bool StackFromEnd { get; set; }

        public override bool CanScrollHorizontally () => Orientation == Horizontal;

        public override bool CanScrollVertically () => Orientation == Vertical;

        /// <summary>
        /// The offset is ignored. The inherited ScrollToPosition has an empty body in this stub, so
        /// nothing moves, whereas AndroidX scrolls the item to that offset from the start edge.
        /// </summary>
        public virtual void ScrollToPositionWithOffset (int position, int offset) => ScrollToPosition (position);

        /// <summary>
        /// These give the first and last adapter positions whenever there are items, with 0 and
        /// ItemCount - 1 for 120 items, whether or not those rows would be on screen. AndroidX
        /// derives them from the children actually laid out in the visible area.
        /// </summary>
        public int FindFirstVisibleItemPosition () => ItemCount > 0 ? 0 : RecyclerView.NoPosition;

        public int FindFirstCompletelyVisibleItemPosition () => FindFirstVisibleItemPosition ();

        public int FindLastVisibleItemPosition () => ItemCount > 0 ? ItemCount - 1 : RecyclerView.NoPosition;

        public int FindLastCompletelyVisibleItemPosition () => FindLastVisibleItemPosition ();
    }

    [Register ("androidx/recyclerview/widget/GridLayoutManager", DoNotGenerateAcw = true)]
    public class GridLayoutManager : LinearLayoutManager
    {
        int spanCount;
        SpanSizeLookup spanSizeLookup = new DefaultSpanSizeLookup ();

        public GridLayoutManager (Context context, int spanCount) : base (context)
        {
            SpanCount = spanCount;
        }

        public GridLayoutManager (Context context, int spanCount, int orientation, bool reverseLayout) : base (context, orientation, reverseLayout)
        {
            SpanCount = spanCount;
        }

        protected GridLayoutManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        public int SpanCount {
            get => spanCount;
            set {
                if (value < 1)
                    throw new Java.Lang.IllegalArgumentException ("Span count should be at least 1. Provided " + value);
                spanCount = value;
            }
        }

        public void SetSpanSizeLookup (SpanSizeLookup spanSizeLookup) => this.spanSizeLookup = spanSizeLookup ?? new DefaultSpanSizeLookup ();

        public SpanSizeLookup GetSpanSizeLookup () => spanSizeLookup;

        [Register ("androidx/recyclerview/widget/GridLayoutManager$SpanSizeLookup", DoNotGenerateAcw = true)]
        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            protected SpanSizeLookup ()
            {
            }

            protected SpanSizeLookup (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
            {
            }

            public bool SpanIndexCacheEnabled { get; set; }

            public abstract int GetSpanSize (int position);

            public virtual int GetSpanIndex (int position, int spanCount)
            {
                int index = 0;
                for (int i = 0; i < position; i++) {
                    index += GetSpanSize (i);
                    if (index >= spanCount)
                        index = index > spanCount ? GetSpanSize (i) : 0;
                }
                return index + GetSpanSize (position) > spanCount ? 0 : index;
            }

            /// <summary>
            /// No span-index cache is kept here, so this does nothing and SpanIndexCacheEnabled has
            /// no effect.
            /// </summary>
            public void InvalidateSpanIndexCache () { }
        }

        [Register ("androidx/recyclerview/widget/GridLayoutManager$DefaultSpanSizeLookup", DoNotGenerateAcw = true)]
        public sealed class DefaultSpanSizeLookup : SpanSizeLookup
        {
            public override int GetSpanSize (int position) => 1;

            public override int GetSpanIndex (int position, int spanCount) => position % spanCount;
        }
    }

    [Register ("androidx/recyclerview/widget/DividerItemDecoration", DoNotGenerateAcw = true)]
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public DividerItemDecoration (Context context, int orientation)
        {
            // The constructor leaves Drawable null until SetDrawable is called. AndroidX reads the
            // theme's list divider drawable from the context instead.
            SetOrientation (orientation);
        }

        public int Orientation { get; private set; }

        public Drawable Drawable { get; private set; }

        public void SetOrientation (int orientation)
        {
            if (orientation != Horizontal && orientation != Vertical)
                throw new Java.Lang.IllegalArgumentException ("Invalid orientation. It should be either HORIZONTAL or VERTICAL");
            Orientation = orientation;
        }

        public void SetDrawable (Drawable drawable) => Drawable = drawable ?? throw new Java.Lang.IllegalArgumentException ("Drawable cannot be null.");
    }
}
