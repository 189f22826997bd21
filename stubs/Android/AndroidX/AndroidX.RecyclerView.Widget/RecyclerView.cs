// Stands in for AndroidX.RecyclerView.Widget.RecyclerView (Xamarin.AndroidX.RecyclerView): a list view
// that asks an adapter for view holders. Here nothing is recycled or scrolled: whenever the adapter
// is set or reports a change, the view makes a holder for every item, at most a screen-full of 50
// (OnCreateViewHolder) and binds it (OnBindViewHolder), on the main thread, and its children are the
// items' views in order, laid out one under another.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    [Register ("androidx/recyclerview/widget/RecyclerView", DoNotGenerateAcw = true)]
    public partial class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const long NoId = -1;
        public const int InvalidType = -1;
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        Adapter adapter;
        LayoutManager layoutManager;
        ItemAnimator itemAnimator;
        readonly List<ItemDecoration> decorations = new List<ItemDecoration> ();
        readonly List<OnScrollListener> scrollListeners = new List<OnScrollListener> ();
        readonly List<ViewHolder> holders = new List<ViewHolder> ();
        readonly Observer observer;

        public RecyclerView (Context context) : this (context, null)
        {
        }

        public RecyclerView (Context context, IAttributeSet attrs) : this (context, attrs, 0)
        {
        }

        public RecyclerView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
            observer = new Observer (this);
        }

        protected RecyclerView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
            observer = new Observer (this);
        }

        public int ScrollState { get; private set; } = ScrollStateIdle;

        public bool HasFixedSize { get; private set; }

        public void SetHasFixedSize (bool hasFixedSize) => HasFixedSize = hasFixedSize;

        /// <summary>Whether the list scrolls together with a nested scrolling parent; kept as set.</summary>
        public bool NestedScrollingEnabled { get; set; } = true;

        public virtual void SetAdapter (Adapter adapter)
        {
            if (this.adapter != null) {
                this.adapter.UnregisterAdapterDataObserver (observer);
                this.adapter.OnDetachedFromRecyclerView (this);
            }
            this.adapter = adapter;
            if (adapter != null) {
                adapter.RegisterAdapterDataObserver (observer);
                adapter.OnAttachedToRecyclerView (this);
            }
            Rebuild ();
        }

        /// <summary>
        /// removeAndRecycleExistingViews is ignored: swapping is the same as SetAdapter, so every
        /// holder is made and bound again.
        /// </summary>
        public virtual void SwapAdapter (Adapter adapter, bool removeAndRecycleExistingViews) => SetAdapter (adapter);

        public Adapter GetAdapter () => adapter;

        /// <summary>
        /// A manager already attached to another RecyclerView is taken over silently, and that
        /// view's own field still points at it. AndroidX throws IllegalArgumentException in that
        /// case.
        /// </summary>
        public virtual void SetLayoutManager (LayoutManager layout)
        {
            if (layoutManager != null)
                layoutManager.recyclerView = null;
            layoutManager = layout;
            if (layout != null)
                layout.recyclerView = this;
        }

        public LayoutManager GetLayoutManager () => layoutManager;

        public void SetItemAnimator (ItemAnimator animator) => itemAnimator = animator;

        public ItemAnimator GetItemAnimator () => itemAnimator;

        public void AddItemDecoration (ItemDecoration decor) => decorations.Add (decor);

        public void AddItemDecoration (ItemDecoration decor, int index) => decorations.Insert (index < 0 ? decorations.Count : index, decor);

        public void RemoveItemDecoration (ItemDecoration decor) => decorations.Remove (decor);

        public int ItemDecorationCount => decorations.Count;

        /// <summary>
        /// Listeners are kept but never called, since this stub never scrolls or changes
        /// ScrollState except through StopScroll.
        /// </summary>
        public void AddOnScrollListener (OnScrollListener listener) => scrollListeners.Add (listener);

        public void RemoveOnScrollListener (OnScrollListener listener) => scrollListeners.Remove (listener);

        public void ClearOnScrollListeners () => scrollListeners.Clear ();

        public virtual void ScrollToPosition (int position) => layoutManager?.ScrollToPosition (position);

        public virtual void SmoothScrollToPosition (int position) => ScrollToPosition (position);

        public void StopScroll () => ScrollState = ScrollStateIdle;

        public ViewHolder FindViewHolderForAdapterPosition (int position) => position >= 0 && position < holders.Count ? holders [position] : null;

        public ViewHolder FindViewHolderForLayoutPosition (int position) => FindViewHolderForAdapterPosition (position);

        public ViewHolder GetChildViewHolder (Android.Views.View child) => holders.Find (h => h.ItemView == child);

        public int GetChildAdapterPosition (Android.Views.View child) => GetChildViewHolder (child)?.AdapterPosition ?? NoPosition;

        public int GetChildLayoutPosition (Android.Views.View child) => GetChildAdapterPosition (child);

        /// <summary>The items one under another, each as tall as it makes itself.</summary>
        protected override void OnMeasure (int widthSpec, int heightSpec)
        {
            MeasureAsLine (true, widthSpec, heightSpec, true);
            SetMeasuredDimension (GetDefaultSize (SuggestedMinimumWidth, widthSpec), GetDefaultSize (SuggestedMinimumHeight, heightSpec));
        }

        protected override void OnLayout (bool changed, int l, int t, int r, int b) => LayoutAsLine (true);

        /// <summary>Makes and binds a holder for every item of the adapter, on the main thread (see AdapterView.LayoutRows); a list no longer in a window by then (its screen closed) makes none, as on a device.</summary>
        void Rebuild ()
        {
            if (Android.OS.Looper.PostFromOtherThread (() => { if (RootView.IsDecorView) Rebuild (); }))
                return;
            foreach (var holder in holders) {
                adapter?.OnViewRecycled (holder);
                holder.position = NoPosition;
            }
            holders.Clear ();
            RemoveAllViews ();
            if (adapter == null)
                return;
            int count = Math.Min (adapter.ItemCount, Android.Widget.AdapterView.MaxRowsShown);
            for (int position = 0; position < count; position++) {
                int viewType = adapter.GetItemViewType (position);
                var holder = adapter.OnCreateViewHolder (this, viewType);
                if (holder == null)
                    throw new Java.Lang.IllegalStateException ("OnCreateViewHolder returned null");
                holder.itemViewType = viewType;
                holder.position = position;
                holder.itemId = adapter.HasStableIds ? adapter.GetItemId (position) : NoId;
                holder.owner = this;
                adapter.OnBindViewHolder (holder, position, new List<Java.Lang.Object> ());
                holders.Add (holder);
                if (holder.ItemView.Parent == null)
                    AddView (holder.ItemView);
                adapter.OnViewAttachedToWindow (holder);
            }
        }

        /// <summary>Binds the holder at the position again.</summary>
        void Rebind (int position)
        {
            if (adapter == null || position < 0 || position >= holders.Count)
                return;
            adapter.OnBindViewHolder (holders [position], position, new List<Java.Lang.Object> ());
        }

        sealed class Observer : AdapterDataObserver
        {
            readonly RecyclerView view;

            public Observer (RecyclerView view)
            {
                this.view = view;
            }

            public override void OnChanged () => view.Rebuild ();

            public override void OnItemRangeChanged (int positionStart, int itemCount)
            {
                // When the adapter's count no longer matches the holders, capped at MaxRowsShown
                // (for example 10 holders against an adapter now reporting 12 items), a change
                // notice rebuilds the whole list. This differs from AndroidX, which only rebinds
                // the changed range. Otherwise each position in the range is rebound, and
                // positions past the holders are skipped by Rebind.
                if (view.adapter != null && view.holders.Count != Math.Min (view.adapter.ItemCount, Android.Widget.AdapterView.MaxRowsShown)) {
                    view.Rebuild ();
                    return;
                }
                for (int i = positionStart; i < positionStart + itemCount; i++)
                    view.Rebind (i);
            }

            public override void OnItemRangeChanged (int positionStart, int itemCount, Java.Lang.Object payload) => OnItemRangeChanged (positionStart, itemCount);

            /// <summary>
            /// Inserts, removals and moves rebuild every holder here. AndroidX shifts or rebinds
            /// only the affected holders.
            /// </summary>
            public override void OnItemRangeInserted (int positionStart, int itemCount) => view.Rebuild ();

            public override void OnItemRangeRemoved (int positionStart, int itemCount) => view.Rebuild ();

            public override void OnItemRangeMoved (int fromPosition, int toPosition, int itemCount) => view.Rebuild ();
        }
    }
}
