/*
 * An adapter view for an MvvmCross expandable list that never scrolls: it measures itself tall
 * enough for every group and for every child of each expanded group, so it can sit inside a
 * scrolling parent. OnMeasure builds temporary views to add up the heights. OnLayout rebuilds the
 * children on each pass, reusing earlier group and child views from two queues and wrapping the
 * children of each expanded group in a new vertical LinearLayout. A group whose raw item is not
 * IExpandable is always treated as expanded. Touches go to a GestureDetector, and a confirmed
 * single tap on a group flips its Expanded flag and triggers a new measure and layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Extensions;
using GestureDetector = Android.Views.GestureDetector;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    public class NonScrollableExpandableListView : AdapterView, IDataSetObserver, GestureDetector.IOnGestureListener, GestureDetector.IOnDoubleTapListener
    {
        /// <summary>
        /// A single observer instance, built around this view, follows the adapter each time it is
        /// replaced.
        /// </summary>
        private SimpleDataSetObserver _mObserver;
        private readonly GestureDetector _gestureDetector;

        /// <summary>
        /// Read from the view's styled attributes in pixels; OnLayout leaves this gap below every
        /// group.
        /// </summary>
        public float GroupSeparatorHeight { get; private set; }

        public NonScrollableExpandableListView(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxExpandableListAdapter(context))
        {
        }

        /// <summary>
        /// Views from the previous layout pass wait in these queues to be passed back to the
        /// adapter as convert views; the lists and the dictionary hold what the current pass
        /// placed, with child views keyed by group index.
        /// </summary>
        private readonly Queue<View> _cachedChildViews = new Queue<View>();
        private readonly Dictionary<int, List<View>> _currentChildViews = new Dictionary<int, List<View>>();
        private readonly Queue<View> _cachedGroupViews = new Queue<View>();
        private readonly List<View> _currentGroupViews = new List<View>();
        private readonly List<LinearLayout> _currentChildContainers= new List<LinearLayout>();

        private NonScrollableExpandableListView(Context context, IAttributeSet attrs, MvxExpandableListAdapter adapter)
            : base(context, attrs)
        {
            if (adapter == null) return;

            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            adapter.ItemTemplateId = itemTemplateId;
            // The separator height and the group template are read from the view's own styleable
            // set, and the typed array is recycled once both values are taken.
            var typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.NonScrollableExpandableListView, 0, 0);
            GroupSeparatorHeight = typedArray.GetDimension(Resource.Styleable.NonScrollableExpandableListView_groupSeparatorHeight, 0f);
            adapter.GroupItemTemplateId = typedArray.GetResourceId(Resource.Styleable.NonScrollableExpandableListView_groupItemTemplateId, 0);
            typedArray.Recycle();
            Adapter = adapter;

            // The view itself receives both the plain and the double-tap gesture callbacks.
            _gestureDetector = new GestureDetector(context, this);
            _gestureDetector.SetOnDoubleTapListener(this);
        }

        public override void SetSelection(int position)
        {
            //no need to implement
        }

        /// <summary>
        /// The adapter is stored in this auto-property; SetSelection and SelectedView have no
        /// selection to track.
        /// </summary>
        protected override Java.Lang.Object RawAdapter
        {
            get; set;
        }

        public MvxExpandableListAdapter Adapter
        {
            get
            {
                return (MvxExpandableListAdapter) RawAdapter;
            }
            set
            {
                var existing = Adapter;
                if (existing == value)
                    return;

                if (value != null && existing != null)
                {
                    // Swapping in a new adapter keeps the items and the child template of the old
                    // one.
                    value.ItemsSource = existing.ItemsSource;
                    value.ItemTemplateId = existing.ItemTemplateId;
                }

                // The observer is unregistered from the old adapter before the new one is stored,
                // and it is created only on first use.
                if (existing != null)
                    existing.UnregisterDataSetObserver(_mObserver);
                RawAdapter = value;
                if (Adapter != null)
                {
                    if (_mObserver == null)
                        _mObserver = new SimpleDataSetObserver(this);
                    Adapter.RegisterDataSetObserver(_mObserver);
                }
                this.Invalidate();
            }
        }

        [MvxSetToNullAfterBinding]
        public IDictionary ItemsSource
        {
            get
            {
                return Adapter.ItemsSource;
            }
            set
            {
                Adapter.ItemsSource = value;
            }
        }

        public int ItemTemplateId
        {
            get
            {
                return Adapter.ItemTemplateId;
            }
            set
            {
                Adapter.ItemTemplateId = value;
            }
        }

        public int GroupItemTemplateId
        {
            get
            {
                return Adapter.GroupItemTemplateId;
            }
            set
            {
                Adapter.GroupItemTemplateId = value;
            }
        }

        public override View SelectedView
        {
            get { return null; }
        }

        public void OnChanged()
        {
            // A data change needs a redraw and a new measure and layout pass, because the total
            // height depends on the items.
            Invalidate();
            RequestLayout();
        }

        public void OnInvalidated()
        {
            RequestLayout();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // Each item is measured at exactly the inner width and with a zero height spec, which
            // Android reads as unspecified, so the item reports its natural height.
            var viewMeasureSpec = MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight, MeasureSpecMode.Exactly);
            if (Adapter != null && Adapter.GroupCount > 0)
            {
                var groupCount = Adapter.GroupCount;
                var height = PaddingTop;
                for (var i = 0; i < groupCount; i++)
                {
                    var rawGroup = Adapter.GetRawGroup(i);
                    var expandable = !(rawGroup is IExpandable) || (rawGroup as IExpandable).Expanded;
                    // A fresh view is made for each group and child without a convert view,
                    // measured and then disposed; these views serve only to add up heights.
                    var groupView = Adapter.GetGroupView(i, expandable, null, this);
                    groupView.Measure(viewMeasureSpec, 0);
                    height += groupView.MeasuredHeight;
                    groupView.Dispose();

                    if (expandable)
                    {
                        var childrenCount = Adapter.GetChildrenCount(i);
                        for (var j = 0; j < childrenCount; j++)
                        {
                            // The last-child flag is true only for the final child of the group,
                            // where j == childrenCount - 1.
                            var child = Adapter.GetChildView(i, j, j == childrenCount - 1, null, this);
                            child.Measure(viewMeasureSpec, 0);
                            height += child.MeasuredHeight;
                            child.Dispose();
                        }
                    }
                }
                // add full separator length because it is technically on the bottom of the view
                if (groupCount > 1)
                {
                    // With 3 groups and a 10 px separator this adds 30 px, one separator per group
                    // as OnLayout places them; with no adapter or zero groups, the base
                    // measurement stays.
                    height += ((int)GroupSeparatorHeight * groupCount);
                }
                height += PaddingBottom;

                SetMeasuredDimension(MeasuredWidth, height);
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (Adapter == null)
                return;

            // Every view placed in the previous pass is queued for reuse before all children are
            // removed.
            _currentGroupViews.ForEach(((view) => _cachedGroupViews.Enqueue(view)));
            foreach (var currentChildViews in _currentChildViews.Values)
            {
                currentChildViews.ForEach(((view) => _cachedChildViews.Enqueue(view)));
            }
            RemoveAllViewsInLayout();
            // The old child containers are emptied as well, so their child views no longer have a
            // parent and can be added to new containers.
            _currentChildContainers.ForEach((layout=>layout.RemoveAllViewsInLayout()));

            _currentGroupViews.Clear();
            _currentChildViews.Clear();
            _currentChildContainers.Clear();

            var groupCount = Adapter.GroupCount;
            var height = PaddingTop;
            var width = Width - PaddingLeft - PaddingRight;
            var viewMeasureSpec = MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly);
            for (var i = 0; i < groupCount; i++)
            {
                // A cached group view is taken in queue order, whatever group it showed before,
                // and passed to the adapter as the convert view for this group.
                var reusedView = _cachedGroupViews.Count > 0 ? _cachedGroupViews.Dequeue() : null;
                var rawGroup = Adapter.GetRawGroup(i);
                var expandable = !(rawGroup is IExpandable) || (rawGroup as IExpandable).Expanded;
                var groupView = Adapter.GetGroupView(i, expandable, reusedView, this);
                // Adding in layout with preventRequestLayout set to true keeps this pass from
                // scheduling another layout.
                AddViewInLayout(groupView, -1, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent), true);
                groupView.Measure(viewMeasureSpec, 0);
                // Groups are stacked from the top by the running height, which starts at the top
                // padding.
                groupView.Layout(0, height, width, height + groupView.MeasuredHeight);
                _currentGroupViews.Add(groupView);
                height += groupView.MeasuredHeight;

                if (expandable)
                {
                    // A new container is made for each expanded group on every layout pass;
                    // containers are not reused.
                    var linearLayout = new LinearLayout(Context) { Orientation = Orientation.Vertical, LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) };
                    AddViewInLayout(linearLayout, -1, linearLayout.LayoutParameters, true);
                    var childHeight = 0;
                    var childrenCount = Adapter.GetChildrenCount(i);
                    for (var j = 0; j < childrenCount; j++)
                    {
                        var reusedChildView = _cachedChildViews.Count > 0 ? _cachedChildViews.Dequeue() : null;
                        var child = Adapter.GetChildView(i, j, j == childrenCount - 1, reusedChildView, this);
                        linearLayout.AddView(child, -1, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                        child.Measure(viewMeasureSpec, 0);
                        // Children are placed relative to their container, so childHeight starts
                        // at zero for each group.
                        child.Layout(0, childHeight, width, childHeight + child.MeasuredHeight);
                        if (!_currentChildViews.ContainsKey(i))
                        {
                            _currentChildViews.Add(i, new List<View>());
                        }
                        _currentChildViews[i].Add(child);
                        childHeight += child.MeasuredHeight;
                    }
                    linearLayout.Layout(0, height, width, height + childHeight);
                    _currentChildContainers.Add(linearLayout);
                    height += childHeight;
                }
                // The separator gap follows every group, including the last.
                height += (int)GroupSeparatorHeight;
            }
        }

        #region GestureDetector.IOnGestureListener

        /// <summary>
        /// All touches go through the gesture detector, and its result decides whether the touch is
        /// consumed.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            return _gestureDetector.OnTouchEvent(e);
        }

        public bool OnDown(MotionEvent e)
        {
            // Returning true for the down event keeps the rest of the gesture coming to this view,
            // which the detector needs in order to confirm a single tap.
            return true;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return false;
        }

        public void OnLongPress(MotionEvent e)
        {
        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return false;
        }

        public void OnShowPress(MotionEvent e)
        {
        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }

        public bool OnDoubleTap(MotionEvent e)
        {
            return false;
        }

        public bool OnDoubleTapEvent(MotionEvent e)
        {
            return false;
        }

        public bool OnSingleTapConfirmed(MotionEvent e)
        {
            // The tap is matched against group views in screen coordinates; taps on children or
            // separators find no group and are not consumed.
            var groupView = _currentGroupViews.FirstOrDefault(currentGroupView => IsPointInsideView(e.RawX, e.RawY, currentGroupView));

            if (groupView == null) return false;
            // Group views were added in group order, so a view's position in the list is its group
            // index.
            var groupIndex = _currentGroupViews.GetPosition(groupView);
            var rawGroup = Adapter.GetRawGroup(groupIndex);
            var expandable = rawGroup as IExpandable;
            if (expandable != null)
            {
                // Only IExpandable groups toggle; a tap on any other group is still consumed, with
                // no change.
                expandable.Expanded = !expandable.Expanded;
                OnChanged();
            }
            return true;
        }

        private bool IsPointInsideView(float x, float y, View view)
        {
            // Bounds are exclusive: for a view at screen y 200 with height 120, y 200 and y 320
            // count as outside, while y 250 is inside.
            var location = new int[2];
            view.GetLocationOnScreen(location);
            var viewX = location[0];
            var viewY = location[1];

            //point is inside view bounds
            return ((x > viewX && x < (viewX + view.Width)) &&
                   (y > viewY && y < (viewY + view.Height)));
        }

        #endregion
    }
}
