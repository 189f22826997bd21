/*
 * A sideways-scrolling adapter view that keeps only on-screen rows as children and reuses the
 * rest. Gesture callbacks, ScrollTo and the adapter observer only change _nextX or set
 * _dataChanged and request a layout. OnLayout then clamps the target, drops children that would
 * leave the view, adds adapter rows at either edge and places every child shifted by dx.
 * _leftViewIndex, _rightViewIndex and _displayOffset must stay in step with the children, and
 * _maxX stays int.MaxValue until the last row has been measured. While the shared Scroller runs,
 * it drives one layout per frame.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;

    /// <summary>
    /// A list that lays its adapter's rows out side by side and scrolls sideways. Only the rows on
    /// screen are children; rows that scroll out are kept for reuse as convert views. A tap on a
    /// row raises ItemClick with the row's adapter position.
    /// </summary>
    public class HorizontalListView : AdapterView<IListAdapter>, IDataSetObserver, GestureDetector.IOnGestureListener
    {
        private IListAdapter _adapter;
        private SimpleDataSetObserver _observer;
        private GestureDetector _gestureDetector;
        private Scroller _scroller;
        /// <summary>
        /// Children removed during layout wait here, oldest first, and are handed to the adapter's
        /// GetView as convert views; DequeueRemovedView returns null when the queue is empty.
        /// </summary>
        private readonly Queue<View> _removedViewQueue = new Queue<View>();

        /// <summary>
        /// Adapter position of the row just left of the first child, and just right of the last.
        /// </summary>
        private int _leftViewIndex = -1;
        /// <summary>
        /// The next adapter position to add on the right; 0 together with a left index of -1 means
        /// no row has been added yet.
        /// </summary>
        private int _rightViewIndex;

        /// <summary>
        /// Scroll position in pixels now and after the next layout; _maxX is the furthest it may
        /// go once the last row has been laid out.
        /// </summary>
        private int _currentX;
        private int _nextX;
        /// <summary>
        /// int.MaxValue means the end is not known yet, so the clamp in OnLayout cannot stop
        /// scrolling to the right.
        /// </summary>
        private int _maxX = int.MaxValue;

        /// <summary>
        /// How far the first child starts left of this view's left edge.
        /// </summary>
        private int _displayOffset;
        /// <summary>
        /// Set by OnChanged and cleared by the next OnLayout, which consumes it once.
        /// </summary>
        private bool _dataChanged;

        /// <summary>
        /// Constructor used when the runtime wraps an existing Java object.
        /// </summary>
        public HorizontalListView(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            Initialize();
        }

        public HorizontalListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        private void Initialize()
        {
            _observer = new SimpleDataSetObserver(this);
            _gestureDetector = new GestureDetector(Context, this);
            _scroller = new Scroller(Context);
            ResetState();
        }

        public override IListAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                if (_adapter != null)
                {
                    // The observer is moved off the old adapter first, so the old adapter no
                    // longer triggers layouts here.
                    _adapter.UnregisterDataSetObserver(_observer);
                }
                _adapter = value;
                if (_adapter != null)
                {
                    _adapter.RegisterDataSetObserver(_observer);
                }
                // A new adapter starts at scroll position 0 with no children.
                Reset();
            }
        }

        /// <summary>
        /// There is no selection in this list.
        /// </summary>
        public override View SelectedView => null;

        public override void SetSelection(int position)
        {
        }

        /// <summary>
        /// Scrolls so that the given pixel offset is at the left edge.
        /// </summary>
        public void ScrollTo(int x)
        {
            // The distance is measured from the latest target, so calls made in quick succession
            // start from the last requested position. For example, with _nextX 200, ScrollTo(50)
            // scrolls by -150. OnLayout reads the running offset.
            _scroller.StartScroll(_nextX, 0, x - _nextX, 0);
            RequestLayout();
        }

        void IDataSetObserver.OnChanged()
        {
            // Unlike OnInvalidated, this keeps the scroll position.
            _dataChanged = true;
            Invalidate();
            RequestLayout();
        }

        void IDataSetObserver.OnInvalidated()
        {
            Reset();
        }

        private void ResetState()
        {
            _leftViewIndex = -1;
            _rightViewIndex = 0;
            _displayOffset = 0;
            _currentX = 0;
            _nextX = 0;
            _maxX = int.MaxValue;
        }

        private void Reset()
        {
            ResetState();
            // These children are not queued for reuse, so the adapter builds new views afterwards.
            RemoveAllViewsInLayout();
            RequestLayout();
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);

            if (_adapter == null)
            {
                return;
            }

            // A changed data set is laid out again from the same scroll position.
            if (_dataChanged)
            {
                var oldCurrentX = _currentX;
                ResetState();
                RemoveAllViewsInLayout();
                // Rows are rebuilt from position 0 at the old offset. For example, with _currentX
                // 300, _currentX becomes 0 and _nextX 300, so dx is -300. FillListRight then adds
                // rows until they cover 300 + Width pixels, and PositionItems starts the first row
                // at -300.
                _nextX = oldCurrentX;
                _dataChanged = false;
            }

            // True while a scroll or fling is running; it also advances CurrX for this frame.
            if (_scroller.ComputeScrollOffset())
            {
                _nextX = _scroller.CurrX;
            }

            // Clamps the target to [0, _maxX] and stops any fling at an end. For example, with
            // _maxX 500, a target of 620 becomes 500.
            if (_nextX <= 0)
            {
                _nextX = 0;
                _scroller.ForceFinished(true);
            }
            if (_nextX >= _maxX)
            {
                _nextX = _maxX;
                _scroller.ForceFinished(true);
            }

            // A negative dx moves rows left. For example, current 100 and next 130 give dx -30.
            var dx = _currentX - _nextX;

            // Removal runs first so the freed views can be reused by FillList. Both steps adjust
            // _displayOffset before PositionItems reads it.
            RemoveNonVisibleItems(dx);
            FillList(dx);
            PositionItems(dx);

            _currentX = _nextX;

            // A fling still running lays the list out again on the next frame.
            if (!_scroller.IsFinished)
            {
                Post(RequestLayout);
            }
        }

        private void AddAndMeasureChild(View child, int viewPos)
        {
            // An adapter view without layout params gets one that wraps its width and fills the
            // list's height.
            var layoutParams = child.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
            AddViewInLayout(child, viewPos, layoutParams, true);
            // AtMost limits each row to at most the list's own width and height.
            child.Measure(MeasureSpec.MakeMeasureSpec(Width, MeasureSpecMode.AtMost),
                MeasureSpec.MakeMeasureSpec(Height, MeasureSpecMode.AtMost));
        }

        private void FillList(int dx)
        {
            var edge = 0;
            // GetChildAt gives null when there are no children, so an empty list fills from edge
            // 0.
            var child = GetChildAt(ChildCount - 1);
            if (child != null)
            {
                edge = child.Right;
            }
            FillListRight(edge, dx);

            edge = 0;
            child = GetChildAt(0);
            if (child != null)
            {
                edge = child.Left;
            }
            FillListLeft(edge, dx);
        }

        private void FillListRight(int rightEdge, int dx)
        {
            // Adding dx tests where the edge will be after this layout's shift, not where it is
            // now.
            while (rightEdge + dx < Width && _rightViewIndex < _adapter.Count)
            {
                var child = _adapter.GetView(_rightViewIndex, DequeueRemovedView(), this);
                AddAndMeasureChild(child, -1);
                rightEdge += child.MeasuredWidth;

                // Once the last row is in place the scroll range is known.
                if (_rightViewIndex == _adapter.Count - 1)
                {
                    // For example, with _currentX 0, rightEdge 1500 and Width 1000, _maxX is 500.
                    // Math.Max keeps it at 0 when all rows are narrower than the view.
                    _maxX = Math.Max(_currentX + rightEdge - Width, 0);
                }

                _rightViewIndex++;
            }
        }

        private void FillListLeft(int leftEdge, int dx)
        {
            // -1 means position 0 is already a child, so nothing is left to add on the left.
            while (leftEdge + dx > 0 && _leftViewIndex >= 0)
            {
                var child = _adapter.GetView(_leftViewIndex, DequeueRemovedView(), this);
                AddAndMeasureChild(child, 0);
                leftEdge -= child.MeasuredWidth;
                _leftViewIndex--;
                // Moving the offset left by each prepended width keeps the existing children where
                // they were.
                _displayOffset -= child.MeasuredWidth;
            }
        }

        private void RemoveNonVisibleItems(int dx)
        {
            var child = GetChildAt(0);
            while (child != null && child.Right + dx <= 0)
            {
                // Dropping a left child moves the start of the row strip right by its width, so
                // the remaining children keep their places.
                _displayOffset += child.MeasuredWidth;
                _removedViewQueue.Enqueue(child);
                RemoveViewInLayout(child);
                _leftViewIndex++;
                child = GetChildAt(0);
            }

            child = GetChildAt(ChildCount - 1);
            // Right-side removal leaves _displayOffset unchanged, because positions are counted
            // from the left.
            while (child != null && child.Left + dx >= Width)
            {
                _removedViewQueue.Enqueue(child);
                RemoveViewInLayout(child);
                _rightViewIndex--;
                child = GetChildAt(ChildCount - 1);
            }
        }

        private void PositionItems(int dx)
        {
            if (ChildCount <= 0)
            {
                return;
            }

            // For example, an offset of -40 with dx -30 puts the first child at -70.
            _displayOffset += dx;
            var left = _displayOffset;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                var childWidth = child.MeasuredWidth;
                child.Layout(left, 0, left + childWidth, child.MeasuredHeight);
                // Each child's right padding is added as extra space after its measured width.
                left += childWidth + child.PaddingRight;
            }
        }

        private View DequeueRemovedView()
        {
            return _removedViewQueue.Count > 0 ? _removedViewQueue.Dequeue() : null;
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var handled = base.DispatchTouchEvent(e);
            // The detector sees every event, even one a child already handled.
            handled |= _gestureDetector.OnTouchEvent(e);
            return handled;
        }

        public bool OnDown(MotionEvent e)
        {
            // A touch stops a running fling.
            _scroller.ForceFinished(true);
            // Returning true makes GestureDetector go on reporting scrolls, flings and taps for
            // this touch.
            return true;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            lock (this)
            {
                // The velocity is negated because a finger moving left means scrolling toward
                // higher x; the fling is bounded to 0.._maxX.
                _scroller.Fling(_nextX, 0, (int)-velocityX, 0, 0, _maxX, 0, 0);
            }
            RequestLayout();
            return true;
        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            lock (this)
            {
                // distanceX is positive when the finger moves left, which advances the scroll.
                _nextX += (int)distanceX;
            }
            RequestLayout();
            return true;
        }

        public void OnLongPress(MotionEvent e)
        {
        }

        public void OnShowPress(MotionEvent e)
        {
        }

        /// <summary>
        /// Finds the row under the finger and reports it through ItemClick.
        /// </summary>
        public bool OnSingleTapUp(MotionEvent e)
        {
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                // The touch coordinates and the child bounds are both relative to this view.
                if (e.GetX() >= child.Left && e.GetX() < child.Right && e.GetY() >= child.Top && e.GetY() < child.Bottom)
                {
                    // Child i shows the adapter position after the left index. For example, with
                    // _leftViewIndex 4, child 2 is position 7.
                    var position = _leftViewIndex + 1 + i;
                    PerformItemClick(child, position, _adapter.GetItemId(position));
                    break;
                }
            }
            return true;
        }
    }
}
