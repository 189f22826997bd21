// Stands in for the nested types of AndroidX.RecyclerView.Widget.RecyclerView
// (Xamarin.AndroidX.RecyclerView): Adapter, ViewHolder, AdapterDataObserver, LayoutManager,
// ItemDecoration, ItemAnimator and OnScrollListener. The adapter tells its observers of every
// change; the RecyclerView that shows it makes and binds holders again.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        [Register ("androidx/recyclerview/widget/RecyclerView$Adapter", DoNotGenerateAcw = true)]
        public abstract class Adapter : Java.Lang.Object
        {
            readonly List<AdapterDataObserver> observers = new List<AdapterDataObserver> ();
            bool hasStableIds;

            protected Adapter ()
            {
            }

            protected Adapter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
            {
            }

            public abstract int ItemCount { get; }

            public bool HasStableIds {
                get => hasStableIds;
                set {
                    if (observers.Count > 0)
                        throw new Java.Lang.IllegalStateException ("Cannot change whether this adapter has stable IDs while the adapter has registered observers.");
                    hasStableIds = value;
                }
            }

            public bool HasObservers => observers.Count > 0;

            public abstract ViewHolder OnCreateViewHolder (ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder (ViewHolder holder, int position);

            public virtual void OnBindViewHolder (ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder (holder, position);

            public virtual int GetItemViewType (int position) => 0;

            public virtual long GetItemId (int position) => NoId;

            public virtual void OnAttachedToRecyclerView (RecyclerView recyclerView) { }

            public virtual void OnDetachedFromRecyclerView (RecyclerView recyclerView) { }

            public virtual void OnViewRecycled (Java.Lang.Object holder) { }

            public virtual void OnViewAttachedToWindow (Java.Lang.Object holder) { }

            public virtual void OnViewDetachedFromWindow (Java.Lang.Object holder) { }

            public virtual bool OnFailedToRecycleView (Java.Lang.Object holder) => false;

            public virtual void RegisterAdapterDataObserver (AdapterDataObserver observer)
            {
                // A null observer throws ArgumentNullException here. AndroidX's observable throws
                // IllegalArgumentException instead, and unregistering null in this stub gives
                // IllegalStateException where AndroidX gives IllegalArgumentException.
                if (observer == null)
                    throw new ArgumentNullException (nameof (observer));
                if (observers.Contains (observer))
                    throw new Java.Lang.IllegalStateException ("Observer " + observer + " is already registered.");
                observers.Add (observer);
            }

            public virtual void UnregisterAdapterDataObserver (AdapterDataObserver observer)
            {
                if (!observers.Remove (observer))
                    throw new Java.Lang.IllegalStateException ("Observer " + observer + " was not registered.");
            }

            public void NotifyDataSetChanged ()
            {
                // Observers are told in the order they registered. AndroidX notifies them from the
                // last registered to the first.
                foreach (var o in observers.ToArray ())
                    o.OnChanged ();
            }

            public void NotifyItemChanged (int position) => NotifyItemRangeChanged (position, 1);

            public void NotifyItemChanged (int position, Java.Lang.Object payload) => NotifyItemRangeChanged (position, 1, payload);

            public void NotifyItemRangeChanged (int positionStart, int itemCount)
            {
                foreach (var o in observers.ToArray ())
                    o.OnItemRangeChanged (positionStart, itemCount);
            }

            public void NotifyItemRangeChanged (int positionStart, int itemCount, Java.Lang.Object payload)
            {
                foreach (var o in observers.ToArray ())
                    o.OnItemRangeChanged (positionStart, itemCount, payload);
            }

            public void NotifyItemInserted (int position) => NotifyItemRangeInserted (position, 1);

            public void NotifyItemRangeInserted (int positionStart, int itemCount)
            {
                foreach (var o in observers.ToArray ())
                    o.OnItemRangeInserted (positionStart, itemCount);
            }

            public void NotifyItemRemoved (int position) => NotifyItemRangeRemoved (position, 1);

            public void NotifyItemRangeRemoved (int positionStart, int itemCount)
            {
                foreach (var o in observers.ToArray ())
                    o.OnItemRangeRemoved (positionStart, itemCount);
            }

            public void NotifyItemMoved (int fromPosition, int toPosition)
            {
                foreach (var o in observers.ToArray ())
                    o.OnItemRangeMoved (fromPosition, toPosition, 1);
            }
        }

        [Register ("androidx/recyclerview/widget/RecyclerView$ViewHolder", DoNotGenerateAcw = true)]
        public abstract class ViewHolder : Java.Lang.Object
        {
            internal int position = NoPosition;
            internal int itemViewType = InvalidType;
            internal long itemId = NoId;
            internal RecyclerView owner;
            bool recyclable = true;

            protected ViewHolder (Android.Views.View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException ("itemView may not be null");
            }

            protected ViewHolder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
            {
            }

            public Android.Views.View ItemView { get; set; }

            /// <summary>
            /// All four positions read the one field set when the list is rebuilt. In AndroidX they
            /// can differ: AdapterPosition and AbsoluteAdapterPosition reflect pending updates,
            /// BindingAdapterPosition is relative to a nested adapter, and LayoutPosition is as of
            /// the last layout.
            /// </summary>
            public int AdapterPosition => position;

            public int BindingAdapterPosition => position;

            public int AbsoluteAdapterPosition => position;

            public int LayoutPosition => position;

            /// <summary>
            /// This is always NoPosition here. AndroidX reports the holder's previous position
            /// while an item's move is being laid out.
            /// </summary>
            public int OldPosition => NoPosition;

            public int ItemViewType => itemViewType;

            public long ItemId => itemId;

            public bool IsRecyclable => recyclable;

            /// <summary>
            /// The last call wins here. AndroidX counts nested calls, so two calls with false need
            /// two with true before the holder is recyclable again.
            /// </summary>
            public void SetIsRecyclable (bool recyclable) => this.recyclable = recyclable;

            public override string ToString () => $"ViewHolder{{{System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode (this):x} position={position} id={itemId}}}";
        }

        [Register ("androidx/recyclerview/widget/RecyclerView$AdapterDataObserver", DoNotGenerateAcw = true)]
        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged () { }

            public virtual void OnItemRangeChanged (int positionStart, int itemCount) { }

            public virtual void OnItemRangeChanged (int positionStart, int itemCount, Java.Lang.Object payload) => OnItemRangeChanged (positionStart, itemCount);

            public virtual void OnItemRangeInserted (int positionStart, int itemCount) { }

            public virtual void OnItemRangeRemoved (int positionStart, int itemCount) { }

            public virtual void OnItemRangeMoved (int fromPosition, int toPosition, int itemCount) { }
        }

        [Register ("androidx/recyclerview/widget/RecyclerView$LayoutManager", DoNotGenerateAcw = true)]
        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView recyclerView;

            protected LayoutManager ()
            {
            }

            protected LayoutManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
            {
            }

            public int ChildCount => recyclerView?.ChildCount ?? 0;

            public int ItemCount => recyclerView?.GetAdapter ()?.ItemCount ?? 0;

            public Android.Views.View GetChildAt (int index) => recyclerView?.GetChildAt (index);

            public virtual Android.Views.View FindViewByPosition (int position) => recyclerView?.FindViewHolderForAdapterPosition (position)?.ItemView;

            public virtual void ScrollToPosition (int position) { }

            public virtual bool CanScrollHorizontally () => false;

            public virtual bool CanScrollVertically () => false;
        }

        [Register ("androidx/recyclerview/widget/RecyclerView$ItemDecoration", DoNotGenerateAcw = true)]
        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void OnDraw (Canvas c, RecyclerView parent, State state) { }

            public virtual void OnDrawOver (Canvas c, RecyclerView parent, State state) { }

            public virtual void GetItemOffsets (Rect outRect, Android.Views.View view, RecyclerView parent, State state) => outRect.Set (0, 0, 0, 0);
        }

        [Register ("androidx/recyclerview/widget/RecyclerView$ItemAnimator", DoNotGenerateAcw = true)]
        public abstract class ItemAnimator : Java.Lang.Object
        {
            public long AddDuration { get; set; } = 120;

            public long RemoveDuration { get; set; } = 120;

            public long MoveDuration { get; set; } = 250;

            public long ChangeDuration { get; set; } = 250;
        }

        [Register ("androidx/recyclerview/widget/RecyclerView$OnScrollListener", DoNotGenerateAcw = true)]
        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrollStateChanged (RecyclerView recyclerView, int newState) { }

            public virtual void OnScrolled (RecyclerView recyclerView, int dx, int dy) { }
        }

        [Register ("androidx/recyclerview/widget/RecyclerView$State", DoNotGenerateAcw = true)]
        public class State : Java.Lang.Object
        {
            public int ItemCount { get; internal set; }
        }
    }
}
