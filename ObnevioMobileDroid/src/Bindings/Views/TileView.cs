/*
 * Shows a page split into tiles from an adapter as a grid of NumColumns columns that can be
 * panned, pinch-zoomed and double-tap-zoomed. Tiles are laid out in unscaled page pixels, and only
 * rows and columns near the viewport hold child views. Three fixed children share the full page
 * rectangle: a thumbnail image beneath the tiles, and an annotation overlay and a drawing surface
 * above them. Touches go to the drawing surface when ShowPlayground is set, then to the overlay,
 * then to the gesture detector and the pan/zoom code; that code moves _mListLeft/_mListTop or
 * ScaleFactor and requests a layout. OnLayout then measures the page, adds the fixed children,
 * adds or drops tiles and positions everything. Drawing points and tap positions are converted
 * between display pixels and rotated image units using DisplayRatio and PageRotation.
 */
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Content.Res;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Android.Database;
using Android.Runtime;
using Android.OS;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Input;
using MvvmCross.Plugin.Visibility;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using PointF = System.Drawing.PointF;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    using Context = Android.Content.Context;
    /// <summary>
    /// Acts as its own data-set observer and gesture listener. Positions and sizes held in fields
    /// are in unscaled page pixels; visibility tests multiply them by ScaleFactor before comparing
    /// with Width and Height.
    /// </summary>
    public class TileView : AdapterView, IDataSetObserver, GestureDetector.IOnGestureListener, GestureDetector.IOnDoubleTapListener
    {
        /// <summary>
        /// Setting the scale also copies it to the annotation overlay and the drawing surface, when
        /// they exist, so both stay in step with the tiles.
        /// </summary>
        protected float ScaleFactor
        {
            get
            {
                return _scaleFactor;
            }
            set
            {
                _scaleFactor = value;
                if (_annotationOverlayView != null) {
                    _annotationOverlayView.ScaleFactor = ScaleFactor;
                }
                if(_playgroundView != null) {
                    _playgroundView.ScaleFactor = ScaleFactor;
                }
            }
        }

        /// <summary>
        /// A factor of 1.0 means page pixels map one to one to screen pixels.
        /// </summary>
        private float _scaleFactor = 1.0f;
        /// <summary>
        /// When false, OnTouchEvent consumes touches without panning or zooming and OnDoubleTap
        /// does nothing; the constructor sets it from the view's XML attributes.
        /// </summary>
        public bool BehaviorEnabled { get; set; }
        /// <summary>
        /// Resolves the settings manager from the IoC container on every read; nothing is cached
        /// here.
        /// </summary>
        public bool CanShowAnnotationLayer
        {
            get
            {
                IUserSettingsManager userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
                return userSettingsManager.AddonSupportEditAnnotations;
            }
        }
        /// <summary>
        /// The last scale reported to bindings through CurrentScale; FireCurrentScaleChanged and
        /// the CurrentScale setter update it.
        /// </summary>
        private float _mStaticScale = 1.0f;
        private IListAdapter _mAdapter;
        private int _mNumColumns;

        // Everything in Pixels
        private float _mTouchStartDistance;
        /// <summary>
        /// These hold the last seen positions of the tracked pointers and are overwritten on each
        /// Move, so offsets computed from them are deltas since the previous event, not since the
        /// gesture began.
        /// </summary>
        private int _mTouchStartY1;
        private int _mTouchStartX1;
        private int _mTouchStartY2;
        private int _mTouchStartX2;
        /// <summary>
        /// Screen position of the page's top-left corner in page pixels; it is negative once the
        /// page is scrolled past the view's top or left edge.
        /// </summary>
        private int _mListTop;
        private int _mListLeft;
        /// <summary>
        /// A value of -1 means no pointer is tracked in that slot.
        /// </summary>
        private int _mFirstPointerId = -1;
        private int _mSecondPointerId = -1;
        /// <summary>
        /// The visible tiles form the inclusive range of rows top..bottom and columns left..right.
        /// Left or top 0 with right or bottom -1 is the empty range that Reset restores.
        /// </summary>
        private int _mLeftColumnIndex;
        private int _mRightColumnIndex = -1;
        private int _mTopRowIndex;
        private int _mBottomRowIndex = -1;
        /// <summary>
        /// Distance from the page origin to the first visible tile, so that tile sits at _mListLeft
        /// + _mListLeftOffset, _mListTop + _mListTopOffset.
        /// </summary>
        private int _mListTopOffset;
        private int _mListLeftOffset;
        /// <summary>
        /// Page size in pixels. Zero means the page is not measured yet, which makes
        /// EnsureDimensionsAreValid measure it again.
        /// </summary>
        private int _mRealWidth;
        private int _mRealHeight;
        /// <summary>
        /// The largest measured tile size. OnLayout uses it as the step when it skips rows and
        /// columns that lie wholly outside the view.
        /// </summary>
        private int _mMaxTileWidth;
        private int _mMaxTileHeight;

        private SimpleDataSetObserver _mObserver;
        /// <summary>
        /// Views offered to the adapter as convertView; GetCachedView takes them from the front.
        /// </summary>
        private readonly List<View> _mRecycleCache = new List<View>();
        private readonly BindableImageView _thumbnailImageView;
        private readonly AnnotationOverlayView _annotationOverlayView;
        private readonly PaintBoardView _playgroundView;

        private GestureDetector _gestureDetector;
        /// <summary>
        /// Indexed [row, column] and sized NumRows by NumColumns when Reset runs. Only cells inside
        /// the visible range hold views.
        /// </summary>
        private View[,] _mVisibleViews;

        private ICommand _editBeginPosCommand;
        private ICommand _editEndPosCommand;

        /// <summary>
        /// Reset runs first so the grid exists; without an adapter NumRows is 0 and the grid is 0
        /// by 0. SetWillNotDraw(false) is needed because a ViewGroup skips OnDraw by default, and
        /// OnDraw applies the scale. Of the styled attributes, only BehaviorEnabled is read; when
        /// it is absent the property stays false.
        /// </summary>
        public TileView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Reset();
            SetWillNotDraw(false);

            _thumbnailImageView = new BindableImageView(context, null);
            // The initializer copies the current CanAnnotate and command values, which are still
            // the field defaults during construction. Values set later reach the overlay through
            // each property's setter.
            _annotationOverlayView = new AnnotationOverlayView(context, null) { CanAnnotate = CanAnnotate, EditEndPosCommand = EditEndPosCommand, EditBeginPosCommand = EditBeginPosCommand };
            _playgroundView = new PaintBoardView(context);
            _playgroundView.PointsUpdated += OnPlaygroundViewPointsUpdated;
            _playgroundView.IsDrawingUpdated += OnPlaygroundIsDrawingUpdated;
            _playgroundView.OnSingleTap += OnPlaygroundViewSingleTap;

            // The TypedArray is recycled after the loop, as Android requires for obtained styled
            // attributes.
            TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.TileView);
            int count = a.IndexCount;
            for (int i = 0; i < count; ++i)
            {
                int attr = a.GetIndex(i);
                if (attr == Resource.Styleable.TileView_BehaviorEnabled)
                {
                    BehaviorEnabled = a.GetBoolean(attr, true);
                }
            }
            a.Recycle();

            // The detector receives raw events from OnTouchEvent. Registering the double-tap
            // listener is what makes OnDoubleTap and OnSingleTapConfirmed fire.
            _gestureDetector = new GestureDetector(context, this);
            _gestureDetector.SetOnDoubleTapListener(this);

        }

        /// <summary>
        /// Converts a tap on the drawing surface from display pixels to image units, rotates it by
        /// PageRotation into page orientation and truncates it to integers. It then clears the
        /// overlay's point selection and passes the point to SetAnnotationPos.
        /// </summary>
        private void OnPlaygroundViewSingleTap(object sender, PointF e)
        {
            PointF imagePoint = ConvertDisplayPointToImagePoint(e);
            PointF rotatedEventPoint = RotatePoint(imagePoint, RealWidth, RealHeight, PageRotation);
            PointInfo points = new PointInfo((int) rotatedEventPoint.X, (int) rotatedEventPoint.Y);
            _annotationOverlayView.ClearPointSelection();
            SetAnnotationPos.Execute(points);
        }

        /// <summary>
        /// Selection is not supported; SelectedView likewise returns null.
        /// </summary>
        public override void SetSelection(int position)
        {
            // nop
        }

        /// <summary>
        /// Guards against a grid left over from an older row or column count, for example after
        /// NumColumns changes without a Reset. With 10 items and 3 columns the grid must be 4 by 3.
        /// </summary>
        private bool IsVisibleViewsValid
        {
            get
            {
                return _mVisibleViews != null &&
                    _mVisibleViews.GetLength(0) == NumRows &&
                    _mVisibleViews.GetLength(1) == NumColumns;
            }
        }

        /// <summary>
        /// Moves every visible tile out of the layout, empties the visible range and clears the
        /// offsets. _mListLeft and _mListTop are kept, so the scroll position survives. The removal
        /// loops walk the old range over the old array; when the range is empty (right or bottom
        /// -1) they do nothing.
        /// </summary>
        private void Reset()
        {
            if (_mVisibleViews != null)
            {
                for (int i = _mTopRowIndex; i <= _mBottomRowIndex; ++i)
                {
                    for (int j = _mLeftColumnIndex; j <= _mRightColumnIndex; ++j)
                    {
                        View view = _mVisibleViews[i, j];
                        _mVisibleViews[i, j] = null;
                        RemoveViewInLayout(view);
                        AddViewToCache(view);
                    }
                }
            }

            _mLeftColumnIndex = 0;
            _mRightColumnIndex = -1;
            _mTopRowIndex = 0;
            _mBottomRowIndex = -1;

            _mListLeftOffset = 0;
            _mListTopOffset = 0;

            // NumRows reads the current adapter count and NumColumns, so calling Reset after
            // either changes resizes the grid.
            _mVisibleViews = new View[NumRows, NumColumns];
        }

        /// <summary>
        /// Keeps the page point under screen position (x, y) fixed while the scale changes. From
        /// scale 1 to 2 with x = 100, _mListLeft moves by 100/2 - 100/1 = -50, so (_mListLeft - 50
        /// + p) * 2 still equals 100 for the page point p that was at 100. The shift is truncated
        /// to whole pixels.
        /// </summary>
        protected void SetScaleWithStaticPoint(float newScale, float x, float y)
        {
            _mListTop += (int)(y / newScale - y / ScaleFactor);
            _mListLeft += (int)(x / newScale - x / ScaleFactor);
            ScaleFactor = newScale;
        }

        /// <summary>
        /// Measures the page only while either size is zero and an adapter with rows and columns
        /// exists. Width is the sum of the first row's tile widths, height is the sum of the first
        /// column's tile heights, and the largest tile size is tracked along the way. Tiles of 256,
        /// 256 and 100 pixels across give a width of 612. These tiles are measured outside the
        /// layout and never added as children.
        /// </summary>
        private void EnsureDimensionsAreValid()
        {
            if (_mAdapter != null && _mNumColumns > 0 && this.NumRows > 0)
            {
                // Both sizes are cleared before summing, so a pair with only one size set is
                // measured again in full.
                if (_mRealWidth == 0 || _mRealHeight == 0)
                {
                    _mRealWidth = 0;
                    _mRealHeight = 0;
                    _mMaxTileWidth = 0;
                    _mMaxTileHeight = 0;

                    for (int i = 0; i < _mNumColumns; ++i)
                    {
                        View child = _mAdapter.GetView(i, GetCachedView(), this);
                        // A measure spec of 0 is UNSPECIFIED, so each tile reports its natural
                        // size.
                        child.Measure(0, 0);
                        _mRealWidth += child.MeasuredWidth;
                        // The first row's height is counted once, from column 0; the loop below
                        // adds rows 1 and up.
                        if (i == 0)
                        {
                            _mRealHeight += child.MeasuredHeight;
                        }
                        if (child.MeasuredWidth > _mMaxTileWidth)
                        {
                            _mMaxTileWidth = child.MeasuredWidth;
                        }
                        if (child.MeasuredHeight > _mMaxTileHeight)
                        {
                            _mMaxTileHeight = child.MeasuredHeight;
                        }
                        AddViewToCache(child);
                    }
                    // Adapter position i * _mNumColumns is the first tile of row i.
                    for (int i = 1; i < this.NumRows; ++i)
                    {
                        View child = _mAdapter.GetView(
                            i * _mNumColumns, GetCachedView(), this);
                        child.Measure(0, 0);
                        _mRealHeight += child.MeasuredHeight;
                        if (child.MeasuredWidth > _mMaxTileWidth)
                        {
                            _mMaxTileWidth = child.MeasuredWidth;
                        }
                        if (child.MeasuredHeight > _mMaxTileHeight)
                        {
                            _mMaxTileHeight = child.MeasuredHeight;
                        }
                        AddViewToCache(child);
                    }
                }
            }
        }


        /// <summary>
        /// When the adapter has items, recomputes the fitting scale for the new size. The thumbnail
        /// is resized to the view, and its request is reassigned from the thumbnail.
        /// </summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            if (_mAdapter != null && _mAdapter.Count > 0)
            {
                RefreshMinScale(w, h);
            }

            if (Thumbnail != null)
            {
                Thumbnail.Width = w;
                Thumbnail.Height = h;
                ThumbnailRequest = Thumbnail.ImageRequest;
            }

        }

        /// <summary>
        /// Every stage runs in its own try block and is rethrown with the layout parameters and the
        /// stage name, so a crash report shows where layout failed. The stages run in order:
        /// measure the page, add the fixed children, place or update tiles, restack the overlays,
        /// then position everything.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            StringBuilder exceptionBuilder = new StringBuilder();
            string currentParameters = $"Parameters = changed: {changed.ToString()}, left: {left.ToString()}, top: {top.ToString()}, right: {right.ToString()}, bottom: {bottom.ToString()}";
            exceptionBuilder.AppendLine(currentParameters);
            try
            { 
                base.OnLayout(changed, left, top, right, bottom);
                // With no adapter, nothing is added or positioned.
                if (_mAdapter == null)
                {
                    return;
                }
            }
            catch (Exception e)
            {
                exceptionBuilder.AppendLine("     Exception in TileView.OnLayout: base.OnLayout()");
                throw new Exception(exceptionBuilder.ToString(), e);
            }

            try
            {
                this.EnsureDimensionsAreValid();

                // If the tiles still report no size, a redraw is requested and the layout finishes
                // without placing anything.
                if (_mRealHeight == 0 || _mRealWidth == 0)
                {
                    this.Invalidate();
                    return;
                }
            }
            catch (Exception e)
            {
                exceptionBuilder.AppendLine("     Exception in TileView.OnLayout: EnsureDimensionsAreValid()");
                throw new Exception(exceptionBuilder.ToString(), e);
            }

            try
            {
                // The thumbnail is inserted at index 0 so it draws beneath the tiles; the overlay
                // and the drawing surface are appended. Each is added only while it has no parent.
                if (_thumbnailImageView.Parent == null)
                {
                    _thumbnailImageView.SetScaleType(ImageView.ScaleType.FitXy);
                    AddViewInLayout(_thumbnailImageView, 0, new ViewGroup.LayoutParams(_mRealWidth, _mRealHeight), true);
                }

                if (_annotationOverlayView != null && _annotationOverlayView.Parent == null)
                {
                    AddViewInLayout(_annotationOverlayView, -1, new ViewGroup.LayoutParams(_mRealWidth, _mRealHeight), true);
                }
                if (_playgroundView != null && _playgroundView.Parent == null)
                {
                    AddViewInLayout(_playgroundView, -1, new ViewGroup.LayoutParams(_mRealWidth, _mRealHeight), true);
                }
            }
            catch (Exception e)
            {
                exceptionBuilder.AppendLine("     Exception in TileView.OnLayout: AddViewInLayout()");
                throw new Exception(exceptionBuilder.ToString(), e);
            }

            try
            {
                // Exactly three children means only the fixed views are present and no tiles, as
                // after Reset. The grid is then rebuilt from scratch, and rows and columns wholly
                // outside the view are skipped in steps of the largest tile. With _mListLeft =
                // -600 and 256-pixel tiles, two columns are skipped (offset 512, -600 + 512 + 256
                // = 168 ≥ 0). That leaves left 2 and right 1, an empty range that FillListRight
                // starts from column 2.
                if (this.ChildCount == 3)
                {
                    Reset();
                    this.RefreshMinScale(this.Width, this.Height);

                    if (_mListLeft < 0)
                    {
                        while (_mListLeft + _mListLeftOffset + _mMaxTileWidth < 0 &&
                            _mLeftColumnIndex < NumColumns - 1)
                        {
                            _mListLeftOffset += _mMaxTileWidth;
                            ++_mLeftColumnIndex;
                            ++_mRightColumnIndex;
                        }
                    }
                    if (_mListTop < 0)
                    {
                        while (_mListTop + _mListTopOffset + _mMaxTileHeight < 0 &&
                            _mTopRowIndex < NumRows - 1)
                        {
                            _mListTopOffset += _mMaxTileHeight;
                            ++_mTopRowIndex;
                            ++_mBottomRowIndex;
                        }
                    }
                    // Rows are filled first while the column range is still empty, so no tiles are
                    // added yet; the zero-height fallback in FillListDown advances the edge.
                    // FillListRight then adds each column across every row found.
                    this.FillListDown(_mListTop + _mListTopOffset, 0);
                    this.FillListRight(_mListLeft + _mListLeftOffset, 0);
                }
                else if (this.IsVisibleViewsValid)
                {
                    View firstView = _mVisibleViews[_mTopRowIndex, _mLeftColumnIndex];
                    int xOffset = _mListTop + _mListTopOffset - firstView.Top;
                    int yOffset = _mListLeft + _mListLeftOffset - firstView.Left;
                    this.RemoveNonVisibleViews(xOffset, yOffset);
                    this.FillList(xOffset, yOffset);
                }
            }
            catch (Exception e)
            {
                exceptionBuilder.AppendLine("     Exception in TileView.OnLayout: if ChildCount == 3");
                throw new Exception(exceptionBuilder.ToString(), e);
            }

            try
            {
                // Tiles added in this pass would otherwise cover the overlays. The drawing surface
                // is raised last, so it stays on top.
                _annotationOverlayView?.BringToFront();
                _playgroundView?.BringToFront();
            }
            catch (Exception e)
            {
                exceptionBuilder.AppendLine("     Exception in TileView.OnLayout: BringToFront()");
                throw new Exception(exceptionBuilder.ToString(), e);
            }

            try
            {
                // Tiles are positioned only when the grid matches the current row and column
                // counts; the overlays are always laid out.
                if (this.IsVisibleViewsValid)
                {
                    this.PositionItems();
                }

                this.LayoutAnnotations();
                this.Invalidate();
            }
            catch (Exception e)
            {
                exceptionBuilder.AppendLine("     Exception in TileView.OnLayout: PositionsItems(), LayoutAnnotations(), Invalidate()");
                throw new Exception(exceptionBuilder.ToString(), e);
            }
        }

        /// <summary>
        /// The scale is applied after the base drawing, so only what is drawn on this canvas
        /// afterwards is scaled.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            canvas.Scale(ScaleFactor, ScaleFactor);
        }

        /// <summary>
        /// Adapter views without layout parameters get wrap-content ones. Each is appended and
        /// measured with unspecified specs, so it keeps its natural size.
        /// </summary>
        private void AddAndMeasureChild(View child)
        {
            ViewGroup.LayoutParams viewLayoutParams = child.LayoutParameters;
            if (viewLayoutParams == null)
            {
                viewLayoutParams = new ViewGroup.LayoutParams(
                    ViewGroup.LayoutParams.WrapContent,
                    ViewGroup.LayoutParams.WrapContent);
            }
            AddViewInLayout(child, -1, viewLayoutParams, true);
            child.Measure(0, 0);
        }

        /// <summary>
        /// Places the visible tiles left to right and top to bottom from the first tile's page
        /// position. Each row's height comes from its last non-null tile. A row starting at left
        /// -100 with two 256-pixel tiles places them at -100..156 and 156..412.
        /// </summary>
        private void PositionItems()
        {
            int top = _mListTop + _mListTopOffset;
            for (int i = _mTopRowIndex; i <= _mBottomRowIndex; ++i)
            {
                int height = 0;
                int left = _mListLeft + _mListLeftOffset;
                for (int j = _mLeftColumnIndex; j <= _mRightColumnIndex; ++j)
                {
                    View child = _mVisibleViews[i, j];
                    if (child != null)
                    {
                        int width = child.MeasuredWidth;
                        height = child.MeasuredHeight;
                        child.Layout(left, top, left + width, top + height);
                        left += width;
                    }
                    if (_mRightColumnIndex == NumColumns - 1)
                    {
                        // Width and height are measured again from the laid-out tiles, the width
                        // only when the last column is shown and the height only when the last row
                        // is, so a partial view does not shrink the page size.
                        _mRealWidth = left - _mListLeft;
                    }
                }
                top += height;
                if (_mBottomRowIndex == NumRows - 1)
                {
                    _mRealHeight = top - _mListTop;
                }
            }

            // The thumbnail covers the whole page rectangle behind the tiles.
            _thumbnailImageView.Layout(_mListLeft, _mListTop, _mListLeft + _mRealWidth, _mListTop + _mRealHeight);
        }

        /// <summary>
        /// Every touch is intercepted, so children never receive touches directly; OnTouchEvent
        /// routes them.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return true;
        }

        /// <summary>
        /// The drawing surface takes every event while shown. The overlay gets the next chance and
        /// keeps the event only if it reports it handled.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (ShowPlayground)
            {
                _playgroundView.OnTouchEvent(e);
                return true;
            }

            if (ShouldRenderAnnotationControls && _annotationOverlayView != null && _annotationOverlayView.OnTouchEvent(e))
            {
                return true;
            }

            /*
             * Kludge
             * Even with setOnClickListener and setOnTouchListener set, Android 2.1
             * would pass relevant touch events through to the custom view's onClick method.
             * In 2.2, it will then pass the events to both TileView onTouch and onClick.
             * The result is, pinch zooming and double tap zooming not working in 2.2
             * when onClick and onTouchListener are set.
             */
            if (!BehaviorEnabled)
            {
                return true;
            }

            try
            {
                // Exceptions from the gesture detector are swallowed, so panning and zooming still
                // run for the event.
                _gestureDetector.OnTouchEvent(e);
            }
            catch
            {
            }
            switch (e.ActionMasked)
            {
                // A new gesture tracks the first finger and forgets any second one.
                case MotionEventActions.Down:
                    _mFirstPointerId = e.GetPointerId(0);
                    _mSecondPointerId = -1;
                    _mTouchStartX1 = (int)e.GetX();
                    _mTouchStartY1 = (int)e.GetY();
                    break;
                // At most two pointers are tracked; a third is ignored. With two, the distance
                // between them is stored as the baseline for pinch scaling.
                case MotionEventActions.PointerDown:
                    if (_mFirstPointerId == -1)
                    {
                        _mFirstPointerId = e.GetPointerId(e.ActionIndex);
                    }
                    else if (_mSecondPointerId == -1)
                    {
                        _mSecondPointerId = e.GetPointerId(e.ActionIndex);
                    }
                    else
                    {
                        break;
                    }
                    _mTouchStartX1 = (int)e.GetX(e.FindPointerIndex(_mFirstPointerId));
                    _mTouchStartY1 = (int)e.GetY(e.FindPointerIndex(_mFirstPointerId));
                    if (_mSecondPointerId != -1)
                    {
                        _mTouchStartX2 = (int)e.GetX(e.FindPointerIndex(_mSecondPointerId));
                        _mTouchStartY2 = (int)e.GetY(e.FindPointerIndex(_mSecondPointerId));
                        _mTouchStartDistance = (float)Math.Sqrt(Math.Pow(_mTouchStartX1 - _mTouchStartX2, 2) +
                            Math.Pow(_mTouchStartY1 - _mTouchStartY2, 2));
                    }
                    break;
                // Stops the parent from intercepting while this view handles the drag. The zoom
                // centre is the midpoint of the two pointers' previous positions.
                case MotionEventActions.Move:
                    if (Parent != null)
                    {
                        Parent.RequestDisallowInterceptTouchEvent(true);
                    }
                    float yOffset = 0;
                    float xOffset = 0;
                    float scale = 1.0f;
                    float staticPointX = 0.0f;
                    float staticPointY = 0.0f;
                    if (_mFirstPointerId != -1 && _mSecondPointerId != -1)
                    {
                        staticPointX = (_mTouchStartX1 + _mTouchStartX2) / 2.0f;
                        staticPointY = (_mTouchStartY1 + _mTouchStartY2) / 2.0f;
                    }
                    if (_mFirstPointerId != -1)
                    {
                        int pointerIndex = e.FindPointerIndex(_mFirstPointerId);
                        yOffset = e.GetY(pointerIndex) - _mTouchStartY1;
                        xOffset = e.GetX(pointerIndex) - _mTouchStartX1;
                        _mTouchStartY1 = (int)e.GetY(pointerIndex);
                        _mTouchStartX1 = (int)e.GetX(pointerIndex);
                    }
                    if (_mSecondPointerId != -1)
                    {
                        int pointerIndex = e.FindPointerIndex(_mSecondPointerId);
                        // With two pointers the pan is the average of both moves; first +10 and
                        // second +20 give 15.
                        yOffset = (e.GetY(pointerIndex) - _mTouchStartY2 + yOffset) / 2;
                        xOffset = (e.GetX(pointerIndex) - _mTouchStartX2 + xOffset) / 2;
                        _mTouchStartY2 = (int)e.GetY(pointerIndex);
                        _mTouchStartX2 = (int)e.GetX(pointerIndex);
                    }
                    if (_mFirstPointerId != -1 &&
                        _mSecondPointerId != -1 &&
                        _mTouchStartDistance != 0)
                    {
                        // Treat as pinch zoom event
                        float touchNowDistance = (float)
                            Math.Sqrt(Math.Pow(_mTouchStartX1 - _mTouchStartX2, 2) +
                                      Math.Pow(_mTouchStartY1 - _mTouchStartY2, 2));
                        // The ratio is against the previous event's distance, so scaling compounds
                        // per event: 200 to 220 pixels multiplies ScaleFactor by 1.1.
                        scale = touchNowDistance / _mTouchStartDistance;
                        _mTouchStartDistance = touchNowDistance;
                    }
                    // While MinScale is not below MaxScale, moves are neither panned nor zoomed
                    // and the parent may take the gesture. This includes MaxScale left at zero, so
                    // MaxScale must be set above MinScale for panning to work.
                    if (MinScale >= MaxScale)
                    {
                        if (Parent != null)
                        {
                            Parent.RequestDisallowInterceptTouchEvent(false);
                        }
                        return false;
                    }
                    // For a pure pan, each edge is clamped only when its outer row or column is
                    // visible. If that edge is already inside the view, movement on that axis
                    // stops; if this move would pull it inside, the move shrinks to land it
                    // exactly. For example, with _mListLeft = -30, scale 2 and xOffset 100,
                    // xOffset becomes 60, which moves _mListLeft to 0.
                    if (scale == 1.0)
                    {
                        if (_mRightColumnIndex == _mNumColumns - 1 && xOffset < 0)
                        {
                            int listRightEdge = _mListLeft + _mRealWidth;
                            // One pixel is added so a right edge rounded down within a pixel of
                            // the view's width counts as already inside.
                            int testWidth = (int)(Width / ScaleFactor) + 1;
                            if (listRightEdge <= testWidth)
                            {
                                xOffset = 0;
                            }
                            else if (listRightEdge <= (int)((Width - xOffset) / ScaleFactor))
                            {
                                xOffset = Width - listRightEdge * ScaleFactor;
                            }
                        }
                        if (_mLeftColumnIndex == 0 && xOffset > 0)
                        {
                            int listLeftEdge = _mListLeft;
                            if (listLeftEdge >= 0)
                            {
                                xOffset = 0;
                            }
                            else if (listLeftEdge + (int)(xOffset / ScaleFactor) >= 0)
                            {
                                xOffset = -listLeftEdge * ScaleFactor;
                            }
                        }
                        if (_mBottomRowIndex == NumRows - 1 && yOffset < 0)
                        {
                            int listBottomEdge = _mListTop + _mRealHeight;
                            if (listBottomEdge <= (int)(Height / ScaleFactor))
                            {
                                yOffset = 0;
                            }
                            else if (listBottomEdge <= (Height - yOffset) / ScaleFactor)
                            {
                                yOffset = Height - listBottomEdge * ScaleFactor;
                            }
                        }
                        if (_mTopRowIndex == 0 && yOffset > 0)
                        {
                            int listTopEdge = _mListTop;
                            if (listTopEdge >= 0)
                            {
                                yOffset = 0;
                            }
                            else if (listTopEdge + yOffset >= 0)
                            {
                                yOffset = -listTopEdge * ScaleFactor;
                            }
                        }
                        // Nothing can move, so the parent is released to take the gesture, for
                        // instance to scroll an enclosing container.
                        if (xOffset == 0 && yOffset == 0)
                        {
                            if (Parent != null)
                            {
                                Parent.RequestDisallowInterceptTouchEvent(false);
                            }
                            return false;
                        }
                    }
                    else
                    {
                        // Scale to the appropriate location
                        
                        SetScaleWithStaticPoint(ScaleFactor * scale,
                            staticPointX, staticPointY);
                    }
                    // Screen-pixel deltas become page-pixel deltas by dividing by the scale. This
                    // also runs after a zoom, so a two-finger drag pans while it scales.
                    _mListTop += (int)(yOffset / ScaleFactor);
                    _mListLeft += (int)(xOffset / ScaleFactor);
                    if (scale == 1.0f && xOffset == 0)
                    {
                        // We're moving, but not horizontally. We won't need to
                        // handle and potentially reprocess another move event.
                        RequestLayout();
                        if (Parent != null)
                        {
                            Parent.RequestDisallowInterceptTouchEvent(false);
                        }
                        return false;
                    }
                    RequestLayout();
                    break;
                // When a finger lifts, a scale beyond MaxScale or MinScale (either ignored when
                // zero) is snapped back around the pointers' midpoint. The remaining finger then
                // becomes the first pointer.
                case MotionEventActions.PointerUp:
                    float actualScale = 0;
                    if (MaxScale > 0 && ScaleFactor > MaxScale)
                    {
                        actualScale = MaxScale;
                    }
                    else if (MinScale > 0 && ScaleFactor < MinScale)
                    {
                        actualScale = MinScale;
                    }
                    if (actualScale > 0)
                    {
                        staticPointX = 0.0f;
                        staticPointY = 0.0f;
                        if (_mFirstPointerId != -1 && _mSecondPointerId != -1)
                        {
                            staticPointX = (_mTouchStartX1 + _mTouchStartX2) / 2.0f;
                            staticPointY = (_mTouchStartY1 + _mTouchStartY2) / 2.0f;
                        }
                        SetScaleWithStaticPoint(actualScale, staticPointX, staticPointY);
                    }
                    if (_mSecondPointerId != -1)
                    {
                        // Two pointers up
                        if (_mFirstPointerId == e.GetPointerId(e.ActionIndex))
                        {
                            // First pointer up, moving to effectively single touch
                            _mFirstPointerId = _mSecondPointerId;
                        }
                        else if (_mSecondPointerId != e.GetPointerId(e.ActionIndex))
                        {
                            // We don't actually know about this pointer
                            // Better to ignore it.
                            break;
                        }
                        // With one finger left, its reference position is refreshed so the next
                        // Move does not jump.
                        _mSecondPointerId = -1;
                        // Reinitialize starting touch events
                        _mTouchStartX1 = (int)e.GetX(e.FindPointerIndex(_mFirstPointerId));
                        _mTouchStartY1 = (int)e.GetY(e.FindPointerIndex(_mFirstPointerId));
                    }
                    else if (_mFirstPointerId != -1 &&
                        _mFirstPointerId == e.GetPointerId(e.ActionIndex))
                    {
                        // Single pointer up
                        _mFirstPointerId = -1;
                    }
                    break;

                // At the end of a gesture, the page is recentred or pulled back to its edges if
                // needed, and the final scale is reported.
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    _mFirstPointerId = -1;
                    _mSecondPointerId = -1;
                    if (AdjustPosition(Width, Height))
                    {
                        RequestLayout();
                    }

                    FireCurrentScaleChanged();
                    break;
            }

            return true;
        }

        /// <summary>
        /// Starts each fill from the outer edge of the current corner tiles, or 0 if that cell is
        /// empty. Rows are added before columns, so a new column also spans the newly added rows.
        /// </summary>
        private void FillList(int xOffset, int yOffset)
        {
            int fillEdge = _mVisibleViews[_mBottomRowIndex, _mLeftColumnIndex] == null ? 0 :
                _mVisibleViews[_mBottomRowIndex, _mLeftColumnIndex].Bottom;
            FillListDown(fillEdge, xOffset);
            fillEdge = _mVisibleViews[_mTopRowIndex, _mLeftColumnIndex] == null ? 0 :
                _mVisibleViews[_mTopRowIndex, _mLeftColumnIndex].Top;
            FillListUp(fillEdge, xOffset);
            fillEdge = _mVisibleViews[_mTopRowIndex, _mRightColumnIndex] == null ? 0 :
                _mVisibleViews[_mTopRowIndex, _mRightColumnIndex].Right;
            FillListRight(fillEdge, yOffset);
            fillEdge = _mVisibleViews[_mTopRowIndex, _mLeftColumnIndex] == null ? 0 :
                _mVisibleViews[_mTopRowIndex, _mLeftColumnIndex].Left;
            FillListLeft(fillEdge, yOffset);
        }

        /// <summary>
        /// Adds rows below while the next row's top, shifted and scaled, is still above the view's
        /// bottom and rows remain. A row whose tiles report no height, such as one added while the
        /// column range is empty, advances by the remainder of the page height over TileHeight for
        /// the last row. If that remainder is zero, or the row is not the last, it advances by
        /// TileHeight.
        /// </summary>
        private void FillListDown(int bottomEdge, int offset)
        {
            while ((ScaleFactor * (bottomEdge + offset)) < Height && _mBottomRowIndex < this.NumRows - 1)
            {
                ++_mBottomRowIndex;
                int height = 0;
                for (int j = _mLeftColumnIndex; j <= _mRightColumnIndex; ++j)
                {
                    View child = _mAdapter.GetView(
                        _mBottomRowIndex * _mNumColumns + j, GetCachedView(), this);
                    AddAndMeasureChild(child);
                    _mVisibleViews[_mBottomRowIndex, j] = child;
                    height = child.MeasuredHeight;
                }
                if (height == 0)
                {
                    if (this._mBottomRowIndex == this.NumRows - 1)
                    {
                        height = (int)(this._mRealHeight % this.TileHeight);
                    }
                    if (height == 0)
                    {
                        height = (int)this.TileHeight;
                    }
                }
                bottomEdge += height;
            }
        }

        /// <summary>
        /// Adds rows above while the current top edge is below the view's top. Each added row
        /// lowers _mListTopOffset by its height, so the first tile's page position stays correct.
        /// </summary>
        private void FillListUp(int topEdge, int offset)
        {
            while ((ScaleFactor * ((topEdge + offset))) > 0 && _mTopRowIndex > 0)
            {
                --_mTopRowIndex;
                int height = 0;
                for (int j = _mLeftColumnIndex; j <= _mRightColumnIndex; ++j)
                {
                    View child = _mAdapter.GetView(
                        _mTopRowIndex * _mNumColumns + j, GetCachedView(), this);
                    AddAndMeasureChild(child);
                    _mVisibleViews[_mTopRowIndex, j] = child;
                    height = child.MeasuredHeight;
                }
                topEdge -= height;
                _mListTopOffset -= height;
            }
        }

        /// <summary>
        /// Same as FillListDown for columns: adds columns to the right while the right edge lies
        /// inside the view, with the same width fallback based on TileWidth.
        /// </summary>
        private void FillListRight(int rightEdge, int offset)
        {
            while ((ScaleFactor * (rightEdge + offset)) < Width &&
                   _mRightColumnIndex < this._mNumColumns - 1)
            {
                ++_mRightColumnIndex;
                int width = 0;
                for (int j = _mTopRowIndex; j <= _mBottomRowIndex; ++j)
                {
                    View child = _mAdapter.GetView(j * _mNumColumns +
                        _mRightColumnIndex, this.GetCachedView(), this);
                    AddAndMeasureChild(child);
                    _mVisibleViews[j, _mRightColumnIndex] = child;
                    width = child.MeasuredWidth;
                }
                if (width == 0)
                {
                    if (this._mRightColumnIndex == this.NumColumns - 1)
                    {
                        width = (int)(this._mRealWidth % this.TileWidth);
                    }
                    if (width == 0)
                    {
                        width = (int)(this.TileWidth);
                    }
                }
                rightEdge += width;
            }
        }

        /// <summary>
        /// Adds columns to the left while the left edge is inside the view, lowering
        /// _mListLeftOffset by each new column's width.
        /// </summary>
        private void FillListLeft(int leftEdge, int offset)
        {
            while ((ScaleFactor * (leftEdge + offset)) > 0 && _mLeftColumnIndex > 0)
            {
                --_mLeftColumnIndex;
                int width = 0;
                for (int j = _mTopRowIndex; j <= _mBottomRowIndex; ++j)
                {
                    View child = _mAdapter.GetView(j * _mNumColumns +
                        _mLeftColumnIndex, GetCachedView(), this);
                    AddAndMeasureChild(child);
                    _mVisibleViews[j, _mLeftColumnIndex] = child;
                    width = child.MeasuredWidth;
                }
                leftEdge -= width;
                _mListLeftOffset -= width;

                // The trace is written only when a logger is registered in the container.
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"Fill list left. _mListLeftOffset is {_mListLeftOffset}", "");
                }
            }
        }

        /// <summary>
        /// After the page has shifted, removes whole rows and columns that lie wholly outside the
        /// view. Removing from the top or left adds the removed row's height or column's width to
        /// the offset, so the remaining tiles keep their page position. Removing from the bottom or
        /// right only shrinks the index range. Each loop also requires more than two children still
        /// counted.
        /// </summary>
        private void RemoveNonVisibleViews(int xOffset, int yOffset)
        {
            int childCount = ChildCount;
            if (_mBottomRowIndex != NumRows - 1 && childCount > 2)
            {
                View topTestView = _mVisibleViews[_mTopRowIndex, _mLeftColumnIndex];
                while (topTestView != null && ScaleFactor * (topTestView.Bottom + xOffset) < 0)
                {
                    for (int j = _mLeftColumnIndex; j <= _mRightColumnIndex; ++j)
                    {
                        View child = _mVisibleViews[_mTopRowIndex, j];
                        _mVisibleViews[_mTopRowIndex, j] = null;
                        this.RemoveViewInLayout(child);
                        childCount--;
                        AddViewToCache(child);
                    }
                    _mTopRowIndex++;
                    _mListTopOffset += topTestView.MeasuredHeight;
                    topTestView = _mVisibleViews[_mTopRowIndex, _mLeftColumnIndex];
                }
            }
            if (_mTopRowIndex != 0 && childCount > 2)
            {
                View bottomTestView = _mVisibleViews[_mBottomRowIndex, _mLeftColumnIndex];
                while (bottomTestView != null && ScaleFactor * (bottomTestView.Top + xOffset) > Height)
                {
                    for (int j = _mLeftColumnIndex; j <= _mRightColumnIndex; ++j)
                    {
                        View child = _mVisibleViews[_mBottomRowIndex, j];
                        _mVisibleViews[_mBottomRowIndex, j] = null;
                        this.RemoveViewInLayout(child);
                        childCount--;
                        AddViewToCache(child);
                    }
                    _mBottomRowIndex--;
                    bottomTestView = _mVisibleViews[_mBottomRowIndex, _mLeftColumnIndex];
                }
            }
            if (_mRightColumnIndex != _mNumColumns - 1 && childCount > 2)
            {
                View leftTestView = _mVisibleViews[_mTopRowIndex, _mLeftColumnIndex];
                while (leftTestView != null && ScaleFactor * (leftTestView.Right + yOffset) < 0)
                {
                    for (int j = _mTopRowIndex; j <= _mBottomRowIndex; ++j)
                    {
                        View child = _mVisibleViews[j, _mLeftColumnIndex];
                        _mVisibleViews[j, _mLeftColumnIndex] = null;
                        this.RemoveViewInLayout(child);
                        childCount--;
                        AddViewToCache(child);
                    }
                    _mLeftColumnIndex++;
                    _mListLeftOffset += leftTestView.MeasuredWidth;
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"Remove left views. left offset is {_mListLeftOffset}", "");
                    }
                    leftTestView = _mVisibleViews[_mTopRowIndex, _mLeftColumnIndex];
                }
            }
            if (_mLeftColumnIndex != 0 && childCount > 2)
            {
                View rightTestView = _mVisibleViews[_mTopRowIndex, _mRightColumnIndex];
                while (rightTestView != null && ScaleFactor * (rightTestView.Left + yOffset) > Width)
                {
                    for (int j = _mTopRowIndex; j <= _mBottomRowIndex; ++j)
                    {
                        View child = _mVisibleViews[j, _mRightColumnIndex];
                        _mVisibleViews[j, _mRightColumnIndex] = null;
                        this.RemoveViewInLayout(child);
                        childCount--;
                        AddViewToCache(child);
                    }
                    _mRightColumnIndex--;
                    rightTestView = _mVisibleViews[_mTopRowIndex, _mRightColumnIndex];
                }
            }
        }

        /// <summary>
        /// Returns null when the cache is empty, which an adapter treats as a request to create a
        /// new view.
        /// </summary>
        private View GetCachedView()
        {
            if (_mRecycleCache.Count != 0)
            {
                View result = _mRecycleCache[0];
                _mRecycleCache.RemoveAt(0);
                return result;
            }
            return null;
        }

        private void AddViewToCache(View v)
        {
        }

        /// <summary>
        /// The observer is unregistered from the old adapter before the switch. It is created once
        /// and reused across adapters. A value that is not an IListAdapter leaves the view without
        /// an adapter. Reset then rebuilds the grid for the new row count.
        /// </summary>
        protected override Java.Lang.Object RawAdapter
        {
            get
            {
                return _mAdapter as Java.Lang.Object;
            }
            set
            {
                if (_mAdapter != null)
                {
                    _mAdapter.UnregisterDataSetObserver(_mObserver);
                }

                _mAdapter = value as IListAdapter;
                if (_mAdapter != null)
                {
                    if (_mObserver == null)
                    {
                        _mObserver = new SimpleDataSetObserver(this);
                    }
                    _mAdapter.RegisterDataSetObserver(_mObserver);
                }
                Reset();
            }
        }

        public override View SelectedView
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Changing the column count does not call Reset; the grid is resized on the next Reset,
        /// and IsVisibleViewsValid stops layout from using a mismatched grid until then.
        /// </summary>
        public int NumColumns
        {
            get { return _mNumColumns; }
            set
            {
                _mNumColumns = value;
            }
        }

        /// <summary>
        /// Ceiling division: 10 items in 3 columns gives 3 + 1 = 4 rows. It is 0 with no adapter or
        /// no columns.
        /// </summary>
        public int NumRows
        {
            get
            {
                return _mAdapter != null && _mNumColumns != 0 ?
                    (_mAdapter.Count / _mNumColumns) + (_mAdapter.Count % _mNumColumns == 0 ? 0 : 1)
                    : 0;
            }
        }

        /// <summary>
        /// On any data change, all tiles are dropped and a fresh layout is requested.
        /// </summary>
        public void OnChanged()
        {
            Reset();
            Invalidate();
            RequestLayout();
        }

        public void OnInvalidated()
        {
            Reset();
            Invalidate();
            RequestLayout();
        }

        /// <summary>
        /// The minimum scale fits the whole page in the view. A 1080 by 1920 view and a 2000 by
        /// 3000 page give min(0.54, 0.64) = 0.54, capped at MaxScale when that is set. If the view
        /// was at the old minimum, or is below the new one, the scale snaps to the new minimum and
        /// is reported; the position is then adjusted.
        /// </summary>
        private void RefreshMinScale(int width, int height)
        {
            this.EnsureDimensionsAreValid();

            bool shouldUpdateAll = ScaleFactor == MinScale;
            if (_mRealWidth != 0 && _mRealHeight != 0)
            {
                MinScale = Math.Min(((float)width / (float)_mRealWidth), ((float)height / (float)_mRealHeight));
                if (MinScale >= MaxScale && MaxScale > 0)
                {
                    MinScale = MaxScale;
                }

                if (shouldUpdateAll || ScaleFactor < MinScale)
                {
                    ScaleFactor = MinScale;
                    FireCurrentScaleChanged();
                }
                if (ScaleFactor > 0)
                {
                    AdjustPosition(width, height);
                }
            }
        }

        /// <summary>
        /// On each axis, a page smaller than the view is centred. A gap before the page's start
        /// puts it at 0, and a gap after its end aligns the end with the view's edge. With width
        /// 1080, scale 0.5 and page width 1000, 500 &lt; 1080 gives _mListLeft = (2160 - 1000) / 2
        /// = 580. Returns true whenever a branch assigned a value, even an unchanged one.
        /// </summary>
        private bool AdjustPosition(int width, int height)
        {
            bool anyAdjust = false;
            if (_mRealWidth * ScaleFactor < width)
            {
                _mListLeft = (int)((width / ScaleFactor - _mRealWidth) / 2);
                anyAdjust = true;
            }
            else if (_mListLeft > 0)
            {
                _mListLeft = 0;
                anyAdjust = true;
            }
            else if ((_mListLeft + _mRealWidth) * ScaleFactor < width)
            {
                _mListLeft = (int)(width / ScaleFactor - _mRealWidth);
                anyAdjust = true;
            }
            if (_mRealHeight * ScaleFactor < height)
            {
                _mListTop = (int)((height / ScaleFactor - _mRealHeight) / 2);
                anyAdjust = true;
            }
            else if (_mListTop > 0)
            {
                _mListTop = 0;
                anyAdjust = true;
            }
            else if ((_mListTop + _mRealHeight) * ScaleFactor < height)
            {
                _mListTop = (int)(height / ScaleFactor - _mRealHeight);
                anyAdjust = true;
            }
            return anyAdjust;
        }

        /// <summary>
        /// Zero means unset for the snap-back after a pinch.
        /// </summary>
        public float MinScale { get; set; }
        public float MaxScale { get; set; }

        public event EventHandler CurrentScaleChanged;
        /// <summary>
        /// Sets the scale from outside. A zero scale falls back to MinScale when that is set. The
        /// page origin is rescaled so it keeps its screen position: -400 at 1.0 becomes -200 at
        /// 2.0. No layout is requested here.
        /// </summary>
        public float CurrentScale
        {
            get
            {
                return _mStaticScale;
            }
            set
            {
                float previousScale = _mStaticScale;
                _mStaticScale = value;
                this.ScaleFactor = value;
                if (MinScale > 0 && this.ScaleFactor == 0)
                {
                    this.ScaleFactor = this.MinScale;
                    this._mStaticScale = this.MinScale;
                }
                if (ScaleFactor > 0)
                {
                    this._mListLeft = (int)(this._mListLeft * previousScale / ScaleFactor);
                    this._mListTop = (int)(this._mListTop * previousScale / ScaleFactor);
                }
            }
        }

        /// <summary>
        /// Syncs _mStaticScale with the gesture's result before notifying, so handlers reading
        /// CurrentScale see the new value.
        /// </summary>
        protected void FireCurrentScaleChanged()
        {
            _mStaticScale = ScaleFactor;
            if (CurrentScaleChanged != null)
            {
                CurrentScaleChanged(this, EventArgs.Empty);
            }
        }

        private int _zoomLevel;

        /// <summary>
        /// Setting the level also pushes the new DisplayRatio to the overlay. The drawing thickness
        /// reads DisplayRatio each time it is accessed.
        /// </summary>
        public int ZoomLevel
        {
            get
            {
                return _zoomLevel;
            }
            set
            {
                _zoomLevel = value;
                _annotationOverlayView.DisplayRatio = DisplayRatio;
            }
        }
        /// <summary>
        /// Two to the power of minus ZoomLevel: level 0 gives 1, level 1 gives 0.5, level 2 gives
        /// 0.25 and level -1 gives 2.
        /// </summary>
        public float DisplayRatio
        {
            get
            {
                return (float)Math.Pow(2, -ZoomLevel);
            }
        }

        /// <summary>
        /// Exposes the pixel-based page and tile sizes in dp through Setup's conversions; setters
        /// truncate the converted value to whole pixels.
        /// </summary>
        public float RealWidth
        {
            get
            {
                return Droid.Setup.ConvertPixelsToDp(_mRealWidth);
            }
            set
            {
                _mRealWidth = (int)Droid.Setup.ConvertDpToPixel(value);
            }
        }

        public float RealHeight
        {
            get
            {
                return Droid.Setup.ConvertPixelsToDp(_mRealHeight);
            }
            set
            {
                _mRealHeight = (int)Droid.Setup.ConvertDpToPixel(value);
            }
        }

        public float TileWidth
        {
            get
            {
                return Droid.Setup.ConvertPixelsToDp(_mMaxTileWidth);
            }
            set
            {
                _mMaxTileWidth = (int)Droid.Setup.ConvertDpToPixel(value);
            }
        }

        public float TileHeight
        {
            get
            {
                return Droid.Setup.ConvertPixelsToDp(_mMaxTileHeight);
            }
            set
            {
                _mMaxTileHeight = (int)Droid.Setup.ConvertDpToPixel(value);
            }
        }
        private int _pageRotation;
        /// <summary>
        /// Stored here for RotatePoint and forwarded to the overlay.
        /// </summary>
        public int PageRotation
        {
            get
            {
                return _pageRotation;
            }
            set
            {
                _pageRotation = value;
                if (_annotationOverlayView != null)
                {
                    _annotationOverlayView.PageRotation = value;
                }
            }
        }
        private bool _canAnnotate;
        /// <summary>
        /// Stored and forwarded, so a value set after construction reaches the overlay.
        /// </summary>
        public bool CanAnnotate
        {
            get
            {
                return _canAnnotate;
            }
            set
            {
                _canAnnotate = value;
                if (_annotationOverlayView != null)
                {
                    _annotationOverlayView.CanAnnotate = value;
                }
            }
        }
        /// <summary>
        /// The request lives on the thumbnail image view itself.
        /// </summary>
        public FileCacheRequest ThumbnailRequest
        {
            get
            {
                return _thumbnailImageView.ImageRequest;
            }
            set
            {
                _thumbnailImageView.ImageRequest = value;
            }
        }

        /// <summary>
        /// Setting a thumbnail also sets its request; a null thumbnail clears the request.
        /// </summary>
        public Thumbnail Thumbnail
        {
            get
            {
                return _thumbnailImageView.Thumbnail;
            }
            set
            {
                _thumbnailImageView.Thumbnail = value;
                ThumbnailRequest = Thumbnail?.ImageRequest;
            }
        }

        /// <summary>
        /// Collections and commands for annotations pass straight through to the overlay.
        /// </summary>
        public ObservableCollection<AnnotationInfo> Annotations
        {
            get
            {
                return _annotationOverlayView.Annotations;
            }
            set
            {
                _annotationOverlayView.Annotations = value;
            }
        }

        public ICommand SelectAnnotationCommand
        {
            get
            {
                return _annotationOverlayView.SelectAnnotationCommand;
            }
            set
            {
                _annotationOverlayView.SelectAnnotationCommand = value;
            }
        }

        public ICommand MoveAnnotationCommand
        {
            get
            {
                return _annotationOverlayView.MoveAnnotationCommand;
            }
            set
            {
                _annotationOverlayView.MoveAnnotationCommand = value;
            }
        }

        /// <summary>
        /// The overlay's visibility is the only state. Gone both hides it and makes OnTouchEvent
        /// skip it.
        /// </summary>
        public bool ShouldRenderAnnotationControls
        {
            get
            {
                return  _annotationOverlayView.Visibility == ViewStates.Visible;
            }
            set
            {
                _annotationOverlayView.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Each command is kept in a field as well as forwarded, so the getter works without the
        /// overlay.
        /// </summary>
        public ICommand EditBeginPosCommand
        {
            get
            {
                return _editBeginPosCommand;
            }
            set
            {
                _editBeginPosCommand = value;
                if (_annotationOverlayView != null)
                {
                    _annotationOverlayView.EditBeginPosCommand = value;
                }
            }
        }

        public ICommand EditEndPosCommand
        {
            get
            {
                return _editEndPosCommand;
            }
            set
            {
                _editEndPosCommand = value;
                if (_annotationOverlayView != null)
                {
                    _annotationOverlayView.EditEndPosCommand = value;
                }
            }
        }

        /// <summary>
        /// Receives a PointInfo in rotated image units when the drawing surface reports a single
        /// tap.
        /// </summary>
        public ICommand SetAnnotationPos { get; set; }

        /// <summary>
        /// The pixel sizes are passed directly as measure specs; a plain positive pixel count
        /// carries the UNSPECIFIED mode. Both views are laid out over the same page rectangle as
        /// the thumbnail.
        /// </summary>
        private void LayoutAnnotations()
        {
            if (_annotationOverlayView != null)
            {
                _annotationOverlayView.Measure(_mRealWidth, _mRealHeight);
                _annotationOverlayView.Layout(_mListLeft, _mListTop, _mListLeft + _mRealWidth, _mListTop + _mRealHeight);
            }

            if (_playgroundView != null)
            {
                _playgroundView.Measure(_mRealWidth, _mRealHeight);
                _playgroundView.Layout(_mListLeft, _mListTop, _mListLeft + _mRealWidth, _mListTop + _mRealHeight);
            }
        }

        /// <summary>
        /// Stored and forwarded to the drawing surface.
        /// </summary>
        public bool IsPlayGroundSingleTab
        {
            get
            {
                return _isPlayGroundSingleTab;
            }
            set
            {
                _isPlayGroundSingleTab = value;
                if (_playgroundView != null)
                {
                    _playgroundView.IsPlayGroundSingleTab = value;
                }
            }
        }
        private bool _isPlayGroundSingleTab;

        /// <summary>
        /// While true, the drawing surface receives every touch and the page cannot be panned or
        /// zoomed.
        /// </summary>
        public bool ShowPlayground { get; set; }

        private int _playgroundColor;
        /// <summary>
        /// The lowest byte of the value is red, the next is green and the third is blue; higher
        /// bits are ignored. A value of 258 gives red 2, green 1 and blue 0.
        /// </summary>
        public int PlaygroundColor
        {
            get
            {
                return _playgroundColor;
            }
            set
            {
                _playgroundColor = value;
                _playgroundView.StrokeColor = new Android.Graphics.Color(_playgroundColor % 256, (_playgroundColor >> 8) % 256, (_playgroundColor >> 16) % 256);
            }
        }

        /// <summary>
        /// The stroke width is stored in pixels and exposed in image units: value times
        /// DisplayRatio, converted from dp to pixels. At zoom level 1, a thickness of 4 becomes 2
        /// dp. The getter reverses this and truncates.
        /// </summary>
        public int PlaygroundThickness {
            get
            {
                return (int) (Droid.Setup.ConvertPixelsToDp(_playgroundView.StrokeWidth) / DisplayRatio);
            }
            set
            {
                _playgroundView.StrokeWidth = Droid.Setup.ConvertDpToPixel(value * DisplayRatio);
            }
        }

        /// <summary>
        /// Opacity 0 to 100 maps to view alpha 0 to 1, so 50 becomes 0.5. The getter truncates.
        /// </summary>
        public int PlaygroundOpacity {
            get
            {
                return (int) (_playgroundView.Alpha * 100);
            }
            set
            {
                _playgroundView.Alpha = ((float)value) / 100F;
            }
        }

        private PointInfo[] _playgroundPoints;
        /// <summary>
        /// Points reload only when a different array is assigned; assigning the same array again,
        /// even with changed contents, does nothing.
        /// </summary>
        public PointInfo[] PlaygroundPoints
        {
            get
            {
                return _playgroundPoints;
            }
            set
            {
                if (_playgroundPoints != value)
                {
                    _playgroundPoints = value;
                    LoadPoints();
                }
            }
        }

        /// <summary>
        /// Raised after the user draws, not when PlaygroundPoints is assigned.
        /// </summary>
        public event EventHandler PlaygroundPointsChanged;

        /// <summary>
        /// A null or empty array clears the drawing. Null entries map to PointF.Empty and back
        /// again, so their positions in the sequence survive the round trip. Other points are
        /// rotated by the complementary angle (90 becomes 270) and then scaled from image units to
        /// display pixels.
        /// </summary>
        private void LoadPoints()
        {
            if (PlaygroundPoints == null || PlaygroundPoints.Length == 0)
            {
                _playgroundView.Clear();
                return;
            }

            List<PointF> pointFTransferedFromDrawingPoints = new List<PointF>();
            foreach (PointInfo point in _playgroundPoints)
            {
                if (point == null)
                {
                    pointFTransferedFromDrawingPoints.Add(PointF.Empty);
                }
                else
                {
                    PointF transferedPoint = RotatePoint(new PointF(point.X, point.Y), RealWidth, RealHeight, (360 - PageRotation) % 360);
                    transferedPoint = ConvertImagePointToDisplayPoint(transferedPoint);
                    pointFTransferedFromDrawingPoints.Add(transferedPoint);
                }
            }
            _playgroundView.LoadPoints(pointFTransferedFromDrawingPoints.ToArray());
        }

        /// <summary>
        /// The reverse of LoadPoints: display pixels to image units, then rotation by PageRotation,
        /// truncated to integers. Empty points become null; a point that converts to exactly (0, 0)
        /// is also empty. The field is written directly, because the setter would call LoadPoints
        /// and reload the drawing.
        /// </summary>
        private void OnPlaygroundViewPointsUpdated(object sender, EventArgs e)
        {
            PointF[] displayPoints = _playgroundView.Points;
            List<PointInfo> transferedFromDisplayPoints = new List<PointInfo>();
            foreach (PointF displayPoint in displayPoints)
            {
                if (displayPoint.IsEmpty)
                {
                    transferedFromDisplayPoints.Add(null);
                }
                else
                {
                    PointF transferedDisplayPoint = ConvertDisplayPointToImagePoint(displayPoint);
                    PointF transferedRotatePoint = RotatePoint(transferedDisplayPoint, RealWidth, RealHeight, PageRotation);
                    transferedFromDisplayPoints.Add(new PointInfo((int)transferedRotatePoint.X, (int)transferedRotatePoint.Y));
                }
            }
            _playgroundPoints = transferedFromDisplayPoints.ToArray();
            PlaygroundPointsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads the drawing surface's state, or false without one; assignments are ignored.
        /// </summary>
        public bool IsPlaygroundDrawing
        {
            get
            {
                return _playgroundView?.IsDrawing ?? false;
            }
            set
            {
            }
        }

        public event EventHandler IsPlaygroundDrawingChanged;

        private void OnPlaygroundIsDrawingUpdated(object sender, EventArgs eventArgs)
        {
            IsPlaygroundDrawingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only 90, 180 and 270 change the point; any other value returns it unchanged. With width
        /// 100, rotating (10, 20) by 90 gives (20, 90).
        /// </summary>
        private PointF RotatePoint(PointF point, float width, float height, int rotation)
        {
            //90,180,270
            switch (rotation)
            {
                case 90:
                    point = new PointF(point.Y, width - point.X);
                    break;
                case 180:
                    point = new PointF(width - point.X, height - point.Y);
                    break;
                case 270:
                    point = new PointF(height - point.Y, point.X);
                    break;
            }
            return point;
        }

        /// <summary>
        /// Image units are multiplied by DisplayRatio and converted from dp to pixels. At zoom
        /// level 1, the point (200, 100) becomes (100, 50) dp before conversion.
        /// </summary>
        private PointF ConvertImagePointToDisplayPoint(PointF point)
        {
            return new PointF(Droid.Setup.ConvertDpToPixel(point.X * DisplayRatio), Droid.Setup.ConvertDpToPixel(point.Y * DisplayRatio));
        }

        /// <summary>
        /// The reverse of ConvertImagePointToDisplayPoint: pixels to dp, then divided by
        /// DisplayRatio.
        /// </summary>
        private PointF ConvertDisplayPointToImagePoint(PointF point)
        {
            return new PointF(Droid.Setup.ConvertPixelsToDp(point.X) / DisplayRatio, Droid.Setup.ConvertPixelsToDp(point.Y / DisplayRatio));
        }

        /// <summary>
        /// Executed with a null parameter after a confirmed single tap.
        /// </summary>
        public ICommand SingleTapCommand { get; set; }
        /// <summary>
        /// These gesture callbacks report events as unhandled; pan and fling are handled in
        /// OnTouchEvent instead.
        /// </summary>
        public bool OnDown(MotionEvent e)
        {
            return false;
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

        /// <summary>
        /// Toggles between the two zoom limits around the tap point: any scale other than MaxScale
        /// jumps to MaxScale, and MaxScale jumps to MinScale. A layout is then requested and the
        /// scale reported.
        /// </summary>
        public bool OnDoubleTap(MotionEvent e)
        {
            if (BehaviorEnabled)
            {
                if (ScaleFactor != MaxScale)
                {
                    SetScaleWithStaticPoint(MaxScale, e.GetX(), e.GetY());
                }
                else
                {
                    SetScaleWithStaticPoint(MinScale, e.GetX(), e.GetY());
                }
                RequestLayout();
                FireCurrentScaleChanged();
            }
            return true;
        }

        /// <summary>
        /// Every event inside a double-tap sequence is treated as handled.
        /// </summary>
        public bool OnDoubleTapEvent(MotionEvent e)
        {
            return true;
        }

        /// <summary>
        /// The gesture detector fires this only once a tap cannot become a double tap. The return
        /// value reports whether a command was run.
        /// </summary>
        public bool OnSingleTapConfirmed(MotionEvent e)
        {
            if (SingleTapCommand != null)
            {
                SingleTapCommand.Execute(null);
                return true;
            }
            return false;
        }
    }
}
