// Stands in for Mono.Android's Android.Widget.AdapterView, AdapterView<T>, AbsListView, ListView,
// ChoiceMode and Filter (views showing an adapter's items). Plain: when its adapter is set or reports
// a change, the list asks it for the views of its rows (every row, at most a screen-full of 50; a
// spinner its selected row) and keeps them as its children, between a list's headers and footers;
// a row view is recycled for the same position when its view type is the same; a list measures and
// lays its rows out one under another. A list's rows all show, so a scroll (ScrollToEnd, a
// finger's) moves none: its listeners hear it start and stop.
// PerformItemClick and PerformItemLongClick raise the item events. The rows are made at once on the
// main thread (the host's message), else with its next message, as a device makes them in its
// layout pass; an adapter failing then is logged, not thrown.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// The enums copy Android's constant values. Every change to the adapter, the headers or the
    /// footers, and every adapter swap, goes through the base class's LayoutRows. AbsListView keeps
    /// the check state and the scroll listeners, and ListView keeps the header and footer lists.
    /// </summary>
    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
        MultipleModal = 3,
    }

    [Register ("android/widget/AdapterView", DoNotGenerateAcw = true)]
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        public const long InvalidRowId = long.MinValue;

        protected AdapterView (Context context) : base (context) { }
        protected AdapterView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected AdapterView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { }
        protected AdapterView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        protected abstract Java.Lang.Object RawAdapter { get; set; }
        public abstract View SelectedView { get; }
        public abstract void SetSelection (int position);
        internal IAdapter CurrentAdapter => RawAdapter as IAdapter;

        public int Count => CurrentAdapter?.Count ?? 0;
        public View EmptyView { get; set; }
        public virtual int SelectedItemPosition { get; protected set; } = InvalidPosition;
        public virtual long SelectedItemId => SelectedItemPosition < 0 || CurrentAdapter == null ? InvalidRowId : CurrentAdapter.GetItemId (SelectedItemPosition);
        public virtual Java.Lang.Object SelectedItem => SelectedItemPosition < 0 || CurrentAdapter == null ? null : CurrentAdapter.GetItem (SelectedItemPosition);
        /// <summary>
        /// Here the first position is always 0 and the last is always Count - 1. In Android both
        /// move with the scroll and cover only the rows on screen.
        /// </summary>
        public int FirstVisiblePosition => 0;
        public int LastVisiblePosition => Count - 1;
        public IOnItemClickListener OnItemClickListener { get; set; }
        public IOnItemLongClickListener OnItemLongClickListener { get; set; }
        public IOnItemSelectedListener OnItemSelectedListener { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        public Java.Lang.Object GetItemAtPosition (int position) => CurrentAdapter == null || position < 0 || position >= CurrentAdapter.Count ? null : CurrentAdapter.GetItem (position);
        public long GetItemIdAtPosition (int position) => CurrentAdapter == null || position < 0 || position >= CurrentAdapter.Count ? InvalidRowId : CurrentAdapter.GetItemId (position);
        public virtual int GetPositionForView (View view)
        {
            for (; view != null; view = view.Parent as View) {
                int position = rows.IndexOf (view);
                if (position >= 0)
                    return position;
            }
            return InvalidPosition;
        }

        /// <summary>The most rows a list lays out: a screen-full of the host's screen.</summary>
        internal const int MaxRowsShown = 50;
        readonly List<View> rows = new List<View> ();
        readonly List<int> rowTypes = new List<int> ();
        DataSetObserver rowsObserver;
        bool layingOut, layOutAgain;

        /// <summary>Lays the rows out again whenever the adapter it watches reports a change.</summary>
        internal DataSetObserver RowsObserver => rowsObserver ??= new RowsChanged (this);

        /// <summary>The row view shown at the position (null when that row is not laid out).</summary>
        internal View RowAt (int position)
        {
            lock (rows)
                return position >= 0 && position < rows.Count ? rows [position] : null;
        }

        /// <summary>
        /// Asks the adapter for the views of the rows shown and makes them the children (a list's
        /// headers above, its footers below), on the main thread: a change another thread reports
        /// lays them out with the main thread's next message. A change reported while the rows are
        /// made lays them out once more.
        /// </summary>
        internal void LayoutRows ()
        {
            if (Android.OS.Looper.PostFromOtherThread (LayoutRows))
                return;
            lock (rows) {
                if (layingOut) {
                    layOutAgain = true;
                    return;
                }
                layingOut = true;
                try {
                    for (int pass = 0; pass < 3; pass++) {
                        layOutAgain = false;
                        var maker = new RowMaker (new List<View> (rows), new List<int> (rowTypes));
                        RemoveAllViews ();
                        try {
                            MakeRows (maker);
                        } catch (Exception e) {
                            Log.Warn ("AdapterView", GetType ().Name + ": the adapter failed to give row " + maker.Views.Count + ": " + e.GetType ().Name + ": " + e.Message);
                        }
                        rows.Clear ();
                        rows.AddRange (maker.Views);
                        rowTypes.Clear ();
                        rowTypes.AddRange (maker.Types);
                        foreach (var view in ViewsAbove)
                            Show (view);
                        foreach (var view in rows)
                            Show (view);
                        foreach (var view in ViewsBelow)
                            Show (view);
                        if (!layOutAgain)
                            break;
                    }
                } finally {
                    layingOut = false;
                }
            }
        }

        void Show (View view)
        {
            if (view == null)
                return;
            (view.Parent as ViewGroup)?.RemoveView (view);
            AddView (view);
        }

        /// <summary>The rows shown: every row of the adapter, at most MaxRowsShown.</summary>
        internal virtual void MakeRows (RowMaker maker)
        {
            var adapter = CurrentAdapter;
            int count = adapter == null ? 0 : Math.Min (adapter.Count, MaxRowsShown);
            for (int position = 0; position < count; position++) {
                int type = adapter.GetItemViewType (position);
                maker.Add (adapter.GetView (position, maker.Recycled (type), this), type);
            }
        }

        internal virtual IEnumerable<View> ViewsAbove => Array.Empty<View> ();
        internal virtual IEnumerable<View> ViewsBelow => Array.Empty<View> ();

        /// <summary>Collects the row views in order, offering the old row of the same position and view type for reuse.</summary>
        internal sealed class RowMaker
        {
            readonly List<View> old;
            readonly List<int> oldTypes;

            public RowMaker (List<View> old, List<int> oldTypes)
            {
                this.old = old;
                this.oldTypes = oldTypes;
            }

            public List<View> Views { get; } = new List<View> ();
            public List<int> Types { get; } = new List<int> ();
            public bool Full => Views.Count >= MaxRowsShown;

            public View Recycled (int type)
            {
                int position = Views.Count;
                return position < old.Count && oldTypes [position] == type ? old [position] : null;
            }

            public void Add (View view, int type)
            {
                Views.Add (view);
                Types.Add (type);
            }
        }

        sealed class RowsChanged : DataSetObserver
        {
            readonly AdapterView list;

            public RowsChanged (AdapterView list)
            {
                this.list = list;
            }

            public override void OnChanged () => list.LayoutRows ();
            public override void OnInvalidated () => list.LayoutRows ();
        }

        /// <summary>
        /// What a tap on a row does: the item click listener and handlers run with the row's view,
        /// position and id.
        /// </summary>
        public virtual bool PerformItemClick (View view, int position, long id)
        {
            bool handled = false;
            if (OnItemClickListener != null) {
                OnItemClickListener.OnItemClick (this, view, position, id);
                handled = true;
            }
            if (ItemClick != null) {
                ItemClick (this, new ItemClickEventArgs (this, view, position, id));
                handled = true;
            }
            return handled;
        }

        /// <summary>
        /// The host's part (not Android's): what a long press on a row does: the item long click
        /// listener and handlers run with the row's view, position and id.
        /// </summary>
        public bool PerformItemLongClick (View view, int position, long id)
        {
            bool handled = OnItemLongClickListener?.OnItemLongClick (this, view, position, id) ?? false;
            if (ItemLongClick != null) {
                var args = new ItemLongClickEventArgs (true, this, view, position, id);
                ItemLongClick (this, args);
                handled |= args.Handled;
            }
            return handled;
        }

        internal void SelectItem (int position)
        {
            SelectedItemPosition = position;
            if (position < 0) {
                OnItemSelectedListener?.OnNothingSelected (this);
                NothingSelected?.Invoke (this, new NothingSelectedEventArgs (this));
                return;
            }
            long id = GetItemIdAtPosition (position);
            OnItemSelectedListener?.OnItemSelected (this, null, position, id);
            ItemSelected?.Invoke (this, new ItemSelectedEventArgs (this, null, position, id));
        }

        [Register ("android/widget/AdapterView$OnItemClickListener", "", "Android.Widget.AdapterView/IOnItemClickListenerInvoker")]
        public interface IOnItemClickListener : IJavaObject
        {
            void OnItemClick (AdapterView parent, View view, int position, long id);
        }

        [Register ("android/widget/AdapterView$OnItemLongClickListener", "", "Android.Widget.AdapterView/IOnItemLongClickListenerInvoker")]
        public interface IOnItemLongClickListener : IJavaObject
        {
            bool OnItemLongClick (AdapterView parent, View view, int position, long id);
        }

        [Register ("android/widget/AdapterView$OnItemSelectedListener", "", "Android.Widget.AdapterView/IOnItemSelectedListenerInvoker")]
        public interface IOnItemSelectedListener : IJavaObject
        {
            void OnItemSelected (AdapterView parent, View view, int position, long id);
            void OnNothingSelected (AdapterView parent);
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs (AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs (bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs (AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs (AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; }
        }
    }

    [Register ("android/widget/AdapterView", DoNotGenerateAcw = true)]
    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView (Context context) : base (context) { }
        protected AdapterView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected AdapterView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { }
        protected AdapterView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        protected override Java.Lang.Object RawAdapter {
            get => Adapter as Java.Lang.Object;
            set => Adapter = value as T;
        }

        public abstract T Adapter { get; set; }
    }

    [Register ("android/widget/AbsListView", DoNotGenerateAcw = true)]
    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        IListAdapter adapter;
        readonly HashSet<int> checkedPositions = new HashSet<int> ();

        protected AbsListView (Context context) : base (context) { }
        protected AbsListView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected AbsListView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { }
        protected AbsListView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public override IListAdapter Adapter {
            get => adapter;
            set {
                adapter?.UnregisterDataSetObserver (RowsObserver);
                adapter = value;
                adapter?.RegisterDataSetObserver (RowsObserver);
                LayoutRows ();
            }
        }

        public override View SelectedView => null;
        public override void SetSelection (int position) => SelectItem (position);

        /// <summary>The rows one under another, each as tall as it makes itself.</summary>
        protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
        {
            MeasureAsLine (true, widthMeasureSpec, heightMeasureSpec, true);
            SetMeasuredDimension (GetDefaultSize (SuggestedMinimumWidth, widthMeasureSpec), GetDefaultSize (SuggestedMinimumHeight, heightMeasureSpec));
        }

        protected override void OnLayout (bool changed, int l, int t, int r, int b) => LayoutAsLine (true);
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        public ChoiceMode ChoiceMode { get; set; }
        public bool FastScrollEnabled { get; set; }
        public bool ScrollingCacheEnabled { get; set; } = true;
        /// <summary>
        /// This is a bool in this stub, while Android's cache color hint is an int color.
        /// </summary>
        public bool CacheColorHint { get; set; }
        public bool SmoothScrollbarEnabled { get; set; } = true;
        public bool StackFromBottom { get; set; }
        public bool TextFilterEnabled { get; set; }
        public int CheckedItemCount => checkedPositions.Count;
        /// <summary>
        /// Android gives InvalidPosition here unless the choice mode is Single and exactly one row
        /// is checked. This stub gives a checked position in any mode, and when several rows are
        /// checked it gives whichever one the hash set yields first, in no set order.
        /// </summary>
        public int CheckedItemPosition {
            get {
                foreach (int p in checkedPositions)
                    return p;
                return InvalidPosition;
            }
        }
        public TranscriptMode TranscriptMode { get; set; }
        public Android.Graphics.Drawables.Drawable Selector { get; set; }
        public bool IsItemChecked (int position) => checkedPositions.Contains (position);

        /// <summary>
        /// Android ignores this call when the choice mode is None. This stub records the check in
        /// every mode, and in Single mode a true value first clears all other checks.
        /// </summary>
        public void SetItemChecked (int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.Single && value)
                checkedPositions.Clear ();
            if (value)
                checkedPositions.Add (position);
            else
                checkedPositions.Remove (position);
        }

        public void ClearChoices () => checkedPositions.Clear ();
        /// <summary>
        /// This and the next method have empty bodies in this stub, while Android's scroll the list
        /// toward the position.
        /// </summary>
        public void SmoothScrollToPosition (int position) { }
        public void SmoothScrollToPositionFromTop (int position, int offset) { }
        /// <summary>
        /// The resource id is ignored here, while Android loads that drawable as the list's
        /// selector.
        /// </summary>
        public void SetSelector (int resID) { }
        /// <summary>
        /// This does nothing in this stub, while Android marks every row view to be rebuilt and
        /// lays the list out again.
        /// </summary>
        public void InvalidateViews () { }
        public event EventHandler<ScrollEventArgs> Scroll;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        IOnScrollListener scrollListener;
        public void SetOnScrollListener (IOnScrollListener l) => scrollListener = l;

        /// <summary>Scrolls to the list's end as a finger does: the scroll starts (touch), moves and stops (idle).</summary>
        public void ScrollToEnd ()
        {
            ScrollStateTo (ScrollState.TouchScroll);
            Scroll?.Invoke (this, new ScrollEventArgs (this, FirstVisiblePosition, ChildCount, Count));
            scrollListener?.OnScroll (this, FirstVisiblePosition, ChildCount, Count);
            ScrollStateTo (ScrollState.Idle);
        }

        void ScrollStateTo (ScrollState state)
        {
            ScrollStateChanged?.Invoke (this, new ScrollStateChangedEventArgs (this, state));
            scrollListener?.OnScrollStateChanged (this, state);
        }

        [Register ("android/widget/AbsListView$OnScrollListener", "", "Android.Widget.AbsListView/IOnScrollListenerInvoker")]
        public interface IOnScrollListener : IJavaObject
        {
            void OnScroll (AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged (AbsListView view, [GeneratedEnum] ScrollState scrollState);
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs (AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view; FirstVisibleItem = firstVisibleItem; VisibleItemCount = visibleItemCount; TotalItemCount = totalItemCount;
            }
            public AbsListView View { get; }
            public int FirstVisibleItem { get; }
            public int VisibleItemCount { get; }
            public int TotalItemCount { get; }
        }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs (AbsListView view, ScrollState scrollState) { View = view; ScrollState = scrollState; }
            public AbsListView View { get; }
            public ScrollState ScrollState { get; }
        }
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2,
    }

    public enum TranscriptMode
    {
        Disabled = 0,
        Normal = 1,
        AlwaysScroll = 2,
    }

    [Register ("android/widget/ListView", DoNotGenerateAcw = true)]
    public class ListView : AbsListView
    {
        readonly List<View> headers = new List<View> ();
        readonly List<View> footers = new List<View> ();

        public ListView (Context context) : base (context) { }
        public ListView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public ListView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { }
        protected ListView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public Android.Graphics.Drawables.Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
        public bool ItemsCanFocus { get; set; }
        public int HeaderViewsCount => headers.Count;
        public int FooterViewsCount => footers.Count;

        public void AddHeaderView (View v) { headers.Add (v); LayoutRows (); }
        /// <summary>
        /// The data and isSelectable arguments are ignored here, and so is the footer overload's
        /// pair. Android keeps them as the item the header stands for and whether the header can be
        /// clicked or selected.
        /// </summary>
        public void AddHeaderView (View v, Java.Lang.Object data, bool isSelectable) => AddHeaderView (v);
        public bool RemoveHeaderView (View v) => Removed (headers.Remove (v));
        public void AddFooterView (View v) { footers.Add (v); LayoutRows (); }
        public void AddFooterView (View v, Java.Lang.Object data, bool isSelectable) => AddFooterView (v);
        public bool RemoveFooterView (View v) => Removed (footers.Remove (v));
        internal override IEnumerable<View> ViewsAbove => headers;
        internal override IEnumerable<View> ViewsBelow => footers;

        bool Removed (bool removed)
        {
            if (removed)
                LayoutRows ();
            return removed;
        }
        /// <summary>
        /// The y offset is ignored here, while Android places the row y pixels below the list's top
        /// edge.
        /// </summary>
        public void SetSelectionFromTop (int position, int y) => SetSelection (position);
        /// <summary>
        /// This has an empty body in this stub, while Android scrolls the list by that many items.
        /// </summary>
        public void SmoothScrollByOffset (int offset) { }
    }

    [Register ("android/widget/Filter", DoNotGenerateAcw = true)]
    public abstract class Filter : Java.Lang.Object
    {
        protected Filter ()
        {
        }

        protected Filter (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        protected abstract FilterResults PerformFiltering (Java.Lang.ICharSequence constraint);
        protected abstract void PublishResults (Java.Lang.ICharSequence constraint, FilterResults results);
        public virtual Java.Lang.ICharSequence ConvertResultToStringFormatted (Java.Lang.Object resultValue) => new Java.Lang.String (resultValue?.ToString () ?? string.Empty);

        /// <summary>Filters at once, on the caller's thread.</summary>
        public void InvokeFilter (Java.Lang.ICharSequence constraint)
        {
            // Android's Filter.filter runs PerformFiltering on a worker thread and later runs
            // PublishResults on the thread that asked. This stub runs both before returning, so
            // PublishResults sees the results of this constraint only.
            var results = PerformFiltering (constraint);
            PublishResults (constraint, results);
        }

        public void InvokeFilter (string constraint) => InvokeFilter (constraint == null ? null : new Java.Lang.String (constraint));

        [Register ("android/widget/Filter$FilterResults", DoNotGenerateAcw = true)]
        public class FilterResults : Java.Lang.Object
        {
            public int Count { get; set; }
            public Java.Lang.Object Values { get; set; }
        }
    }
}
