// Stands in for AndroidX.ViewPager.Widget.ViewPager and PagerAdapter (Xamarin.AndroidX.ViewPager): a
// view showing one page of an adapter at a time. Here no swiping is drawn: the current page (and the
// pages within the off-screen limit on either side) are instantiated from the adapter, and changing
// the current item raises PageScrolled and PageSelected as a finished scroll would; each page fills the pager.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    [Register ("androidx/viewpager/widget/ViewPager", DoNotGenerateAcw = true)]
    public class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        PagerAdapter adapter;
        int currentItem;
        int offscreenPageLimit = 1;
        readonly Dictionary<int, Java.Lang.Object> items = new Dictionary<int, Java.Lang.Object> ();
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener> ();
        readonly PagerObserver observer;

        public ViewPager (Context context) : this (context, null)
        {
        }

        public ViewPager (Context context, IAttributeSet attrs) : base (context, attrs)
        {
            observer = new PagerObserver (this);
        }

        protected ViewPager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
            observer = new PagerObserver (this);
        }

        public event EventHandler<PageScrolledEventArgs> PageScrolled;

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        public int PageMargin { get; set; }

        public int OffscreenPageLimit {
            get => offscreenPageLimit;
            set {
                // Values below 1 are raised to 1 here as in ViewPager, which also logs a warning;
                // a limit of 0 still keeps one page on each side.
                offscreenPageLimit = Math.Max (1, value);
                Populate ();
            }
        }

        public PagerAdapter Adapter {
            get => adapter;
            set {
                if (adapter != null) {
                    adapter.UnregisterObserver (observer);
                    DestroyAll ();
                }
                adapter = value;
                currentItem = 0;
                if (adapter != null) {
                    adapter.RegisterObserver (observer);
                    Populate ();
                }
            }
        }

        public int CurrentItem {
            get => currentItem;
            set => SetCurrentItem (value, true);
        }

        /// <summary>
        /// The smoothScroll flag is ignored: the pager jumps at once, and PageScrollStateChanged
        /// and OnPageScrollStateChanged are never raised. ViewPager animates when the flag is true
        /// and reports the dragging, settling and idle states.
        /// </summary>
        public void SetCurrentItem (int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count <= 0)
                return;
            item = Math.Max (0, Math.Min (item, adapter.Count - 1));
            bool changed = item != currentItem;
            currentItem = item;
            Populate ();
            // PageScrolled fires even when the item is unchanged, for example when it is set to 2
            // while already on 2. ViewPager makes no callback in that case.
            Dispatch (l => l.OnPageScrolled (item, 0f, 0));
            PageScrolled?.Invoke (this, new PageScrolledEventArgs (item, 0f, 0));
            if (changed) {
                Dispatch (l => l.OnPageSelected (item));
                PageSelected?.Invoke (this, new PageSelectedEventArgs (item));
            }
        }

        public void AddOnPageChangeListener (IOnPageChangeListener listener) => listeners.Add (listener);

        public void RemoveOnPageChangeListener (IOnPageChangeListener listener) => listeners.Remove (listener);

        public void ClearOnPageChangeListeners () => listeners.Clear ();

        /// <summary>Each page fills the pager.</summary>
        protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = GetDefaultSize (SuggestedMinimumWidth, widthMeasureSpec), height = GetDefaultSize (SuggestedMinimumHeight, heightMeasureSpec);
            SetMeasuredDimension (width, height);
            // Each page is measured at the full inner size, and GetPageWidth is never consulted. A
            // page whose width factor is 0.5, which ViewPager lays out at half the pager's width,
            // still fills the pager here.
            foreach (var child in ShownChildren ())
                child.Measure (MeasureSpec.MakeMeasureSpec (Math.Max (0, width - PaddingLeft - PaddingRight), MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec (Math.Max (0, height - PaddingTop - PaddingBottom), MeasureSpecMode.Exactly));
        }

        /// <summary>
        /// PageMargin is stored but never used in measuring or layout, so no gap is left between
        /// pages as ViewPager would leave.
        /// </summary>
        protected override void OnLayout (bool changed, int l, int t, int r, int b) => LayoutAsFrame ();

        void Dispatch (Action<IOnPageChangeListener> action)
        {
            foreach (var l in listeners.ToArray ())
                action (l);
        }

        /// <summary>Instantiates the pages around the current one and destroys the others.</summary>
        void Populate ()
        {
            if (adapter == null)
                return;
            int count = adapter.Count;
            if (currentItem >= count)
                currentItem = Math.Max (0, count - 1);
            int first = Math.Max (0, currentItem - offscreenPageLimit);
            int last = Math.Min (count - 1, currentItem + offscreenPageLimit);
            adapter.StartUpdate (this);
            foreach (var position in new List<int> (items.Keys)) {
                if (position < first || position > last) {
                    adapter.DestroyItem (this, position, items [position]);
                    items.Remove (position);
                }
            }
            for (int position = first; position <= last; position++) {
                if (!items.ContainsKey (position))
                    items [position] = adapter.InstantiateItem (this, position);
            }
            if (items.TryGetValue (currentItem, out var primary))
                adapter.SetPrimaryItem (this, currentItem, primary);
            adapter.FinishUpdate (this);
        }

        void DestroyAll ()
        {
            adapter.StartUpdate (this);
            foreach (var pair in items)
                adapter.DestroyItem (this, pair.Key, pair.Value);
            items.Clear ();
            adapter.FinishUpdate (this);
        }

        void DataSetChanged ()
        {
            if (adapter == null)
                return;
            foreach (var pair in new List<KeyValuePair<int, Java.Lang.Object>> (items)) {
                // Only PositionNone is acted on. A page that reports a new position keeps its old
                // key here, whereas ViewPager moves it to the new position.
                int newPosition = adapter.GetItemPosition (pair.Value);
                if (newPosition == PagerAdapter.PositionNone) {
                    adapter.DestroyItem (this, pair.Key, pair.Value);
                    items.Remove (pair.Key);
                }
            }
            Populate ();
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged (int state);

            void OnPageScrolled (int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected (int position);
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs (int position, float positionOffset, int positionOffsetPixels)
            {
                Position = position;
                PositionOffset = positionOffset;
                PositionOffsetPixels = positionOffsetPixels;
            }

            public int Position { get; }

            public float PositionOffset { get; }

            public int PositionOffsetPixels { get; }
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs (int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs (int state)
            {
                State = state;
            }

            public int State { get; }
        }

        sealed class PagerObserver : Android.Database.DataSetObserver
        {
            readonly ViewPager pager;

            public PagerObserver (ViewPager pager)
            {
                this.pager = pager;
            }

            public override void OnChanged () => pager.DataSetChanged ();

            public override void OnInvalidated () => pager.DataSetChanged ();
        }
    }

    [Register ("androidx/viewpager/widget/PagerAdapter", DoNotGenerateAcw = true)]
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        readonly List<Android.Database.DataSetObserver> observers = new List<Android.Database.DataSetObserver> ();

        protected PagerAdapter ()
        {
        }

        protected PagerAdapter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        public abstract int Count { get; }

        public abstract bool IsViewFromObject (Android.Views.View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem (ViewGroup container, int position)
        {
            throw new Java.Lang.UnsupportedOperationException ("Required method instantiateItem was not overridden");
        }

        public virtual void DestroyItem (ViewGroup container, int position, Java.Lang.Object @object)
        {
            throw new Java.Lang.UnsupportedOperationException ("Required method destroyItem was not overridden");
        }

        public virtual void SetPrimaryItem (ViewGroup container, int position, Java.Lang.Object @object) { }

        public virtual void StartUpdate (ViewGroup container) { }

        public virtual void FinishUpdate (ViewGroup container) { }

        public virtual int GetItemPosition (Java.Lang.Object @object) => PositionUnchanged;

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted (int position) => null;

        public virtual float GetPageWidth (int position) => 1f;

        public virtual void NotifyDataSetChanged ()
        {
            foreach (var o in observers.ToArray ())
                o.OnChanged ();
        }

        public virtual void RegisterDataSetObserver (Android.Database.DataSetObserver observer) => observers.Add (observer);

        public virtual void UnregisterDataSetObserver (Android.Database.DataSetObserver observer) => observers.Remove (observer);

        internal void RegisterObserver (Android.Database.DataSetObserver observer) => observers.Add (observer);

        internal void UnregisterObserver (Android.Database.DataSetObserver observer) => observers.Remove (observer);
    }
}
