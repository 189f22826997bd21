/*
 * Displays a page's annotations as child views stacked over the page, and lets the user select,
 * move, resize or pick line endpoints by touch. The Annotations collection drives the children:
 * each AnnotationInfo gets at most one AnnotationView, held in _annotationViewCache, and
 * collection changes add or remove views on the UI thread. Children are positioned from their dp
 * content rectangles, converted to pixels and turned by _rotationMatrix. ScaleFactor, PageRotation
 * and DisplayRatio are pushed to every child before a relayout. A finished drag or resize is
 * converted back through the inverse rotation and DisplayRatio into the model, and then the bound
 * commands are raised.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Platforms.Android;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class AnnotationOverlayView : ViewGroup
    {
        /// <summary>
        /// Distance in pixels a finger may drift before a press stops counting as a tap. It comes
        /// from ViewConfiguration in Initialize.
        /// </summary>
        private int _touchSlop;
        /// <summary>
        /// Maps each annotation model to its single child view. It is locked while entries are
        /// added, removed or cleared, and it is the source for layout, hit testing and property
        /// propagation.
        /// </summary>
        private Dictionary<AnnotationInfo, AnnotationView> _annotationViewCache = new Dictionary<AnnotationInfo, AnnotationView>();
        /// <summary>
        /// Rotates page-space rectangles into view space, around a pivot taken from the current
        /// size. It is rebuilt by UpdateMatrix, and its inverse is used on touch release to map a
        /// moved view back.
        /// </summary>
        private Matrix _rotationMatrix = new Matrix();

        public AnnotationOverlayView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public AnnotationOverlayView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            ViewConfiguration conf = ViewConfiguration.Get(Context);
            _touchSlop = conf.ScaledTouchSlop;
            // Children are not clipped to this view, so the padding around an annotation view at
            // the page edge stays visible.
            SetClipChildren(false);
        }

        public ICommand SelectAnnotationCommand { get; set; }

        public ICommand MoveAnnotationCommand { get; set; }

        public ICommand EditBeginPosCommand { get; set; }

        public ICommand EditEndPosCommand { get; set; }

        #region Properties

        private ObservableCollection<AnnotationInfo> _annotations;

        public ObservableCollection<AnnotationInfo> Annotations
        {
            get
            {
                return _annotations;
            }
            set
            {
                // The handler is detached from the old collection first, so a replaced collection
                // cannot still add or remove views here.
                if (_annotations != null)
                {
                    _annotations.CollectionChanged -= OnAnnotationsCollectionChanged;
                }

                _annotations = value;
                if (_annotations != null)
                {
                    _annotations.CollectionChanged += OnAnnotationsCollectionChanged;
                }

                // Views are rebuilt only when the edit-annotations addon is on. Otherwise the
                // handler is still attached, but no children are created.
                if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportEditAnnotations) return;
                // MUST run this in UI Thread to prevent dead lock
                Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.RunOnUiThread(ReloadAnnotations);
            }
        }

        /// <summary>
        /// can annotate, do not relate to UI permission
        /// </summary>
        public bool CanAnnotate { get; set; }

        #endregion

        #region Event Handlers

        private void OnAnnotationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportEditAnnotations) return;
            // MUST run this in UI Thread to prevent dead lock
            Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.RunOnUiThread(() =>
            {
                // Add, Remove and Replace share one path: old items lose their views before new
                // items get them. A Replace of an item with itself therefore ends with a fresh
                // view. Move is not handled, so it leaves the children as they are.
                switch (e.Action)
                {
                     case NotifyCollectionChangedAction.Add:
                     case NotifyCollectionChangedAction.Remove:
                     case NotifyCollectionChangedAction.Replace:
                        {
                            if (e.OldItems != null)
                            {
                                foreach (var old in e.OldItems)
                                {
                                    if (old is AnnotationInfo)
                                        RemoveAnnotation(old as AnnotationInfo);
                                }
                            }

                            if (e.NewItems != null)
                            {
                                foreach (var newItem in e.NewItems)
                                {
                                    if (newItem is AnnotationInfo)
                                        CreateAnnotationControl(newItem as AnnotationInfo);
                                }
                            }

                            // The new views have no bounds until a layout pass runs
                            // LayoutAnnotationView on them.
                            RequestLayout(); //This must be done otherwise annotation will not draw on first load..
                        }
                        break;
                     case NotifyCollectionChangedAction.Reset:
                        {
                            ReloadAnnotations();
                        }
                        break;
                }
            });
        }

        #endregion

        #region Override created for annotations

        /// <summary>
        /// Removes all current annotation views and recreates new annotation views for each annotation.
        /// </summary>
        public void ReloadAnnotations()
        {
            // Every existing view is disposed first, so no cached view survives a reload.
            ClearAnnotations();

            if (Annotations != null)
            {
                // A snapshot of the collection is iterated, so changes made during creation cannot
                // break the enumeration.
                foreach (var info in Annotations.ToList())
                {
                    CreateAnnotationControl(info);
                }
            }

            RequestLayout();
        }

        /// <summary>
        /// Create an annotation View for the passed AnnotationInfo. 
        /// </summary>
        /// <param name="info"></param>
        private void CreateAnnotationControl(AnnotationInfo info)
        {
            // The lock guards the cache against concurrent add, remove or clear. A repeat call for
            // an info that already has a view returns early, so duplicates never create a second
            // child.
            lock (_annotationViewCache)
            {
                if (_annotationViewCache.ContainsKey(info))
                    return;

                // Only the listed annotation types get a view. Any other type is ignored without
                // error.
                switch (info.Type)
                {
                    case AnnotationType.Highlighter:
                    case AnnotationType.Redaction:
                    case AnnotationType.TextStamp:
                    case AnnotationType.Link:
                    case AnnotationType.Ellipse:
                    case AnnotationType.Rectangle:
                    case AnnotationType.Line:
                    case AnnotationType.FreehandHighlighter:
                    case AnnotationType.FreehandLine:
                    case AnnotationType.Ink:
                    case AnnotationType.Callout:
                    case AnnotationType.Note:
                    case AnnotationType.UriWithBookmarks:
                    case AnnotationType.Polyline:
                        break;
                    default:
                        return;
                }

                if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportBitmapAnnotation &&
                    info.Type == AnnotationType.Note)
                {
                    return;
                }

                // The view starts with the overlay's current rotation, scale and display ratio, so
                // later setter changes only need to be pushed to views that are already cached. A
                // null result from the factory leaves nothing cached or added.
                var view = AnnotationViewFactory.CreateAnnotationView(Context, info, PageRotation, ScaleFactor,
                    DisplayRatio);
                if (view != null)
                {
                    // CanAnnotate is copied at creation, so changing it later does not reach
                    // existing views until they are reloaded.
                    view.CanModifyAnnotation = CanAnnotate;
                    SubscribeAnnotationControlEvents(view);
                    _annotationViewCache[info] = view;
                    AddAnnotationControlToLayout(view);
                }
            }
        }

        /// <summary>
        /// Inserts the view before the first child whose ZOrder is greater, so later children draw
        /// on top. Equal ZOrders keep their arrival order. For example, with child ZOrders 1, 3, 5
        /// and a new view of ZOrder 3, the loop stops at index 2.
        /// </summary>
        private void AddAnnotationControlToLayout(AnnotationView view)
        {
            var insertIndex = 0;

            for (; insertIndex < ChildCount; ++insertIndex)
            {
                // A child that is not an AnnotationView gives null, and a null comparison is
                // false, so such children are stepped over.
                var childZOrder = (GetChildAt(insertIndex) as AnnotationView)?.Info.ZOrder;
                var viewZOrder = view.Info.ZOrder;
                if (childZOrder > viewZOrder)
                {
                    break;
                }
            }

            // AddViewInLayout does not request a layout itself. Callers follow it with
            // RequestLayout.
            AddViewInLayout(view, insertIndex, new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
        }

        /// <summary>
        /// Remove all annotations that are in the AnnotationViewCache.
        /// </summary>
        private void ClearAnnotations()
        {
            lock (_annotationViewCache)
            {
                foreach (var entry in _annotationViewCache)
                {
                    var view = entry.Value;
                    // The view is removed, unsubscribed and disposed, which also detaches it from
                    // its AnnotationInfo events.
                    RemoveView(view);
                    UnsubscribeAnnotationControlEvents(view);
                    view.Dispose();
                }

                _annotationViewCache.Clear();
            }
        }

        /// <summary>
        /// Removes the annotation and tells the view to relayout.
        /// </summary>
        /// <param name="annotationInfo"></param>
        public void RemoveAnnotation(AnnotationInfo annotationInfo)
        {
            // A missing key does nothing, so removing an unknown or already removed annotation is
            // harmless.
            lock (_annotationViewCache)
            {
                if (_annotationViewCache.ContainsKey(annotationInfo))
                {
                    var view = _annotationViewCache[annotationInfo];
                    RemoveView(view);
                    UnsubscribeAnnotationControlEvents(view);
                    _annotationViewCache.Remove(annotationInfo);
                    view.Dispose();
                }
            }
        }

        private void SubscribeAnnotationControlEvents(AnnotationView control)
        {
            control.PositionChanged += OnAnnotationControlPositionChanged;
        }

        private void UnsubscribeAnnotationControlEvents(AnnotationView control)
        {
            control.PositionChanged -= OnAnnotationControlPositionChanged;
        }

        /// <summary>
        /// Raised when a view's model changes position or size. Only that one view is laid out
        /// again.
        /// </summary>
        private void OnAnnotationControlPositionChanged(object sender, EventArgs e)
        {
            LayoutAnnotationView(sender as AnnotationView);
        }

        private void LayoutAnnotationView(AnnotationView view)
        {
            // The dp content rectangle is grown by the padding on every side (a negative inset),
            // turned into pixels, then rotated into view space. For example, a content rectangle
            // of 10,10,110,60 dp with 5 dp padding becomes -5..115 by 5..65 before conversion.
            var contentRect = view.ContentRectangle;
            var padding = view.PaddingDp;
            contentRect.Inset(-padding, -padding);
            contentRect = ConvertRectangleDpToPixel(contentRect);
            _rotationMatrix.MapRect(contentRect);
            view.Layout((int) contentRect.Left, (int) contentRect.Top, (int) contentRect.Right, (int) contentRect.Bottom);
        }

        private RectF ConvertRectangleDpToPixel(RectF rectangle)
        {
            return new RectF(
                Setup.ConvertDpToPixel(rectangle.Left),
                Setup.ConvertDpToPixel(rectangle.Top),
                Setup.ConvertDpToPixel(rectangle.Right),
                Setup.ConvertDpToPixel(rectangle.Bottom)
            );
        }

        private RectF ConvertRectanglePixelToDp(RectF rectangle)
        {
            return new RectF(
                Setup.ConvertPixelsToDp(rectangle.Left),
                Setup.ConvertPixelsToDp(rectangle.Top),
                Setup.ConvertPixelsToDp(rectangle.Right),
                Setup.ConvertPixelsToDp(rectangle.Bottom)
            );
        }

        /// <summary>
        /// The rotation pivot depends on Width and Height, so the matrix is rebuilt only when the
        /// bounds changed. Every cached view is then placed again.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (changed)
            {
                UpdateMatrix();
            }
            foreach (var control in _annotationViewCache.Values)
            {
                LayoutAnnotationView(control);
            }
        }

        #endregion

        #region Scale

        private float _scaleFactor;

        /// <summary>
        /// Gets or sets the scale factor of the PdfPage which this AnnotationOverlayView is part of.
        /// </summary>
        public float ScaleFactor
        {
            get
            {
                return _scaleFactor;
            }
            set
            {
                _scaleFactor = value;
                // Setting the value, even to the same number, pushes it to every existing view and
                // requests a layout.
                ScaleFactorUpdated();
            }
        }

        /// <summary>
        /// Updates all the annotation views with the new scale factor
        /// </summary>
        protected virtual void ScaleFactorUpdated()
        {
            foreach (AnnotationView view in _annotationViewCache.Values)
            {
                view.ScaleFactor = ScaleFactor;
            }
            RequestLayout();
        }

        #endregion

        #region Rotation

        private int _rotation;

        /// <summary>
        /// Gets or sets the Rotation of the PdfPage this AnnotationOverlayView is part of.
        /// </summary>
        public int PageRotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                _rotation = value;
                // The matrix is rebuilt before children are told, so the next layout uses the new
                // rotation.
                UpdateMatrix();
                RotationUpdated();
            }
        }

        /// <summary>
        /// Only 0, 90, 180 and 270 are handled. Any other value leaves the previous matrix in
        /// place. The pivot uses the current size, so a call made before the first layout sees a
        /// zero size, and OnLayout rebuilds it once the bounds change.
        /// </summary>
        protected void UpdateMatrix()
        {
            switch (PageRotation)
            {
                case 0:
                    _rotationMatrix.SetRotate(0, Width / 2f, Height / 2f);
                    break;
                case 90:
                    _rotationMatrix.SetRotate(90, Width / 2f, Width / 2f);
                    break;
                case 180:
                    _rotationMatrix.SetRotate(180, Width / 2f, Height / 2f);
                    break;
                case 270:
                    _rotationMatrix.SetRotate(270, Height / 2f, Height / 2f);
                    break;
            }
        }

        /// <summary>
        /// Updates all the annotation views with the new rotation.
        /// </summary>
        protected virtual void RotationUpdated()
        {
            foreach (AnnotationView view in _annotationViewCache.Values)
            {
                view.PageRotation = _rotation;
            }
            RequestLayout();
        }

        #endregion

        #region Display Ratio

        /// <summary>
        /// Used on touch release to divide dp coordinates back into page units.
        /// </summary>
        private float _displayRatio;

        /// <summary>
        /// Gets or sets the display ratio for the pdf page which this AnnotationOverlayView is part of. This is the ratio of (pdf point):(screen point) for translating annotation locations. 
        /// </summary>
        public float DisplayRatio
        {
            get
            {
                return _displayRatio;
            }
            set
            {
                _displayRatio = value;
                DisplayRatioUpdated();
            }
        }

        /// <summary>
        /// Updates all the annotation views with the new display ratio.
        /// </summary>
        protected virtual void DisplayRatioUpdated()
        {
            foreach (AnnotationView view in _annotationViewCache.Values)
            {
                view.DisplayRatio = _displayRatio;
            }
            RequestLayout();
        }

        #endregion

        #region Touch gestures

        /// <summary>
        /// Touch state for one gesture. It is captured on Down, read on Move and Up, and the active
        /// view is cleared by ResetTouch.
        /// </summary>
        private float _originTouchX;
        private float _originTouchY;
        /// <summary>
        /// The active view's pixel bounds at Down. Moves and resizes are measured from it, and
        /// Cancel restores it.
        /// </summary>
        private RectF _originRect;
        private bool _alwaysInTapRegion;
        private AnnotationView _activeAnnotationView;
        private bool _hitResizeHandle;
        private bool _isInStartArea;
        private bool _isInEndArea;
        /// <summary>
        /// The view whose line endpoint was last armed. ClearPointSelection acts on it after the
        /// gesture has ended.
        /// </summary>
        private AnnotationView _tempAnnotationView;

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            // A gesture that did not start on an annotation is not consumed, so later events reach
            // other handlers.
            if (motionEvent.Action != MotionEventActions.Down && _activeAnnotationView == null)
            {
                return false;
            }

            // Screen coordinates are divided by the scale and shifted by this view's left and top
            // to get unscaled local coordinates. For example, GetX 300 at scale 2 with Left 10
            // gives x = 140.
            float x = motionEvent.GetX() / ScaleFactor - Left;
            float y = motionEvent.GetY() / ScaleFactor - Top;
            switch (motionEvent.Action)
            {
                case MotionEventActions.Down:
                    _activeAnnotationView = GetAnnotationViewAt(x, y);
                    if (_activeAnnotationView == null)
                    {
                        return false;
                    }

                    _originTouchX = x;
                    _originTouchY = y;
                    _originRect = new RectF(_activeAnnotationView.Left, _activeAnnotationView.Top,
                        _activeAnnotationView.Right, _activeAnnotationView.Bottom);
                    _alwaysInTapRegion = true;
                    // The resize handle counts only when the view has one. Line start and end
                    // areas are recorded separately and take precedence on Move and Up.
                    _hitResizeHandle = _activeAnnotationView.HasResizingHandle &&
                                       _activeAnnotationView.IsPointInResizeHandle((int) x, (int) y);
                    _isInEndArea = _activeAnnotationView.IsPointInLineEndArea((int) x, (int) y);
                    _isInStartArea = _activeAnnotationView.IsPointInLineStartArea((int) x, (int) y);
                    return true;
                case MotionEventActions.Move:
                    //Didn't move, is a click
                    if (_alwaysInTapRegion)
                    {
                        float deltaX = x - _originTouchX;
                        float deltaY = y - _originTouchY;
                        // Squared distances are compared to avoid a square root. With a slop of 8,
                        // a drift of (5, 6) gives 61, which is not above 64, so the press still
                        // counts as a tap.
                        if ((deltaX * deltaX + deltaY * deltaY) > _touchSlop * _touchSlop)
                        {
                            _alwaysInTapRegion = false;
                        }
                    }
                    else
                    {
                        if (_activeAnnotationView.CanEdit)
                        {
                            // Dragging an annotation that shows no border selects it first, so the
                            // move also selects it.
                            if (!_activeAnnotationView.ShouldShowBorder)
                            {
                                if (SelectAnnotationCommand != null)
                                {
                                    SelectAnnotationCommand.Execute(_activeAnnotationView.Info);
                                }
                            }
                            // Dragging from a line endpoint does not move the whole view. The
                            // endpoint is handled on Up.
                            if (!_isInStartArea && !_isInEndArea)
                            {
                                UpdateNewCoordinate(x, y);
                            }
                        }
                    }
                    return true;
                case MotionEventActions.Up:
                    // A tap is a press released within TapTimeout that never left the slop region.
                    // It only selects, and no position is written.
                    if (motionEvent.EventTime - motionEvent.DownTime < ViewConfiguration.TapTimeout && _alwaysInTapRegion)
                    {
                        if (SelectAnnotationCommand != null)
                        {
                            SelectAnnotationCommand.Execute(_activeAnnotationView.Info);
                        }
                    }
                    else if (_isInEndArea || _isInStartArea)
                    {
                        // The start area wins only if the finger is still inside it on release. A
                        // press that began in the end area arms the end point wherever it is
                        // released.
                        if (_isInStartArea && _activeAnnotationView.IsPointInLineStartArea((int)x, (int)y))
                        {
                            _activeAnnotationView.IsBeginEnabled = true;
                            _activeAnnotationView.Invalidate();
                            _tempAnnotationView = _activeAnnotationView;
                            EditBeginPosCommand.Execute(null);
                        }
                        else if (_isInEndArea || _activeAnnotationView.IsPointInLineEndArea((int)x, (int)y))
                        {
                            _activeAnnotationView.IsEndEnabled = true;
                            _activeAnnotationView.Invalidate();
                            _tempAnnotationView = _activeAnnotationView;
                            EditEndPosCommand.Execute(null);
                        }
                        else
                        {
                            _activeAnnotationView.IsBeginEnabled = _activeAnnotationView.IsEndEnabled = false;
                            _activeAnnotationView.Invalidate();
                        }
                    }
                    else if (_activeAnnotationView.CanEdit)
                    {
                        // The final finger position is applied once more, so the committed
                        // rectangle matches the release point.
                        UpdateNewCoordinate(x, y);
                        RectF newRect = new RectF(_activeAnnotationView.Left, _activeAnnotationView.Top, _activeAnnotationView.Right, _activeAnnotationView.Bottom);
                        // Padding is removed, the inverse rotation maps back to unrotated page
                        // space, and the result is converted to dp.
                        newRect.Inset(_activeAnnotationView.PaddingPixel, _activeAnnotationView.PaddingPixel);
                        Matrix m = new Matrix();
                        _rotationMatrix.Invert(m);
                        m.MapRect(newRect);
                        newRect = ConvertRectanglePixelToDp(newRect);
                        switch (_activeAnnotationView.Info.Type)
                        {
                            case AnnotationType.TextStamp:
                            case AnnotationType.Link:
                                // Division by DisplayRatio gives page units, truncated to int. For
                                // example, a left of 200 dp at a ratio of 0.5 becomes 400. Stamps
                                // and links store only their top-left point.
                                _activeAnnotationView.Info.SetPosition(new PointInfo((int)(newRect.Left / DisplayRatio),
                                    (int)(newRect.Top / DisplayRatio)));
                                break;
                            case AnnotationType.Callout:
                            case AnnotationType.Note:
                            case AnnotationType.FreehandHighlighter:
                            case AnnotationType.Ellipse:
                                _activeAnnotationView.Info.SetRectangle(new RectangleInfo((int)(newRect.Left / DisplayRatio), (int)(newRect.Top / DisplayRatio), (int)(newRect.Right / DisplayRatio), (int)(newRect.Bottom / DisplayRatio)));
                                break;
                            case AnnotationType.Highlighter:
                            case AnnotationType.Redaction:
                            case AnnotationType.UriWithBookmarks:
                            case AnnotationType.Rectangle:
                                _activeAnnotationView.Info.SetRectangles(new RectangleInfo[] {
                                    new RectangleInfo((int)(newRect.Left / DisplayRatio), (int)(newRect.Top / DisplayRatio),
                                    (int)(newRect.Right /DisplayRatio), (int)(newRect.Bottom / DisplayRatio)) });
                                break;
                            case AnnotationType.Line:
                            case AnnotationType.FreehandLine:
                            case AnnotationType.Ink:
                            case AnnotationType.Polyline:
                                // Line-like annotations are moved by the offset between the new
                                // rectangle and the old content rectangle. Their point list is
                                // shifted rather than replaced.
                                _activeAnnotationView.Info.ApplyTranslate(
                                    (int)((newRect.Left - _activeAnnotationView.ContentRectangle.Left) / DisplayRatio),
                                    (int)((newRect.Top - _activeAnnotationView.ContentRectangle.Top) / DisplayRatio));
                                break;
                        }

                        if (MoveAnnotationCommand != null)
                        {
                            // The command runs after the model has been updated, so it sees the
                            // new geometry.
                            MoveAnnotationCommand.Execute(_activeAnnotationView.Info);
                        }
                    }

                    // The active view is cleared on every Up, so the next event sequence must
                    // begin with Down.
                    ResetTouch();

                    return true;
                case MotionEventActions.Cancel:
                    // An interrupted gesture puts the view back where it started, matching the model.
                    _activeAnnotationView.Layout((int) _originRect.Left, (int) _originRect.Top, (int) _originRect.Right,
                        (int) _originRect.Bottom);
                    ResetTouch();
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Disarms both endpoints of the view last armed on Up and selects its annotation again.
        /// </summary>
        internal void ClearPointSelection()
        {
            _tempAnnotationView.IsBeginEnabled = _tempAnnotationView.IsEndEnabled = false;
            _tempAnnotationView.Invalidate();
            if (SelectAnnotationCommand != null)
            {
                SelectAnnotationCommand.Execute(_tempAnnotationView.Info);
            }
        }

        /// <summary>
        /// Lays out the active view for the current finger position relative to the Down point. It
        /// moves the view unless the press began on the resize handle, in which case it resizes.
        /// </summary>
        private void UpdateNewCoordinate(float x, float y)
        {
            float deltaX = x - _originTouchX;
            float deltaY = y - _originTouchY;
            if (!_hitResizeHandle)
            {
                // Moving
                float left = _originRect.Left + deltaX;
                // The view may sit at most one padding beyond each edge, so only its padding can
                // leave the overlay. For example, with Width 500, padding 10 and a view 100 wide,
                // left is clamped to the range -10..410.
                if (left < -_activeAnnotationView.PaddingPixel)
                {
                    left = -_activeAnnotationView.PaddingPixel;
                }
                else if (left + _originRect.Width() > Width + _activeAnnotationView.PaddingPixel)
                {
                    left = Width + _activeAnnotationView.PaddingPixel - _originRect.Width();
                }

                float top = _originRect.Top + deltaY;
                if (top < -_activeAnnotationView.PaddingPixel)
                {
                    top = -_activeAnnotationView.PaddingPixel;
                }
                else if (top + _originRect.Height() > Height + _activeAnnotationView.PaddingPixel)
                {
                    top = Height + _activeAnnotationView.PaddingPixel - _originRect.Height();
                }

                _activeAnnotationView.Layout((int) left, (int) top, (int) (left + _originRect.Width()),
                    (int) (top + _originRect.Height()));
            }
            else
            {
                // Resizing
                float ratio = (_originRect.Height() - 2f * _activeAnnotationView.PaddingPixel) /
                              (_originRect.Width() - 2f * _activeAnnotationView.PaddingPixel);
                // Ratio is the content height over width. For example, a 120×70 view with 10
                // padding has 100×50 content, so the ratio is 0.5. Ellipses and notes project the
                // drag onto this ratio to keep their proportions, and other types follow the raw
                // delta.
                Tuple<float, float> changes;
                if (_activeAnnotationView.Info.Type == AnnotationType.Ellipse ||
                    _activeAnnotationView.Info.Type == AnnotationType.Note)
                {
                    changes = MathUtil.GetProjectionPoint(ratio, deltaX, deltaY);
                }
                else
                {
                    changes = new Tuple<float, float>(deltaX, deltaY);
                }
                var newWidth = _originRect.Width() + changes.Item1 - 2f * _activeAnnotationView.PaddingPixel;
                var newHeight = _originRect.Height() + changes.Item2 - 2f * _activeAnnotationView.PaddingPixel;
                var ratioForMakingSureInBound = 1f;
                // The horizontal change alone picks the branch, so a drag left with a downward
                // move takes the shrinking path.
                if (changes.Item1 > 0f) // Growing, we need to make sure not cut off in parent
                {
                    // Both sizes are scaled by one factor to fit the right and bottom edges. For
                    // example, Left 300, Width 400, padding 10 and a new width of 150 overflow to
                    // 460, so the factor is 90/150 = 0.6 and the width becomes 90.
                    if (_originRect.Left + newWidth + _activeAnnotationView.PaddingPixel > Width)
                    {
                        // horizontal overflow
                        ratioForMakingSureInBound = (Width - _originRect.Left - _activeAnnotationView.PaddingPixel) /
                                                    newWidth;
                    }

                    if (_originRect.Top + newHeight + _activeAnnotationView.PaddingPixel > Height)
                    {
                        // vertical overflow
                        ratioForMakingSureInBound = Math.Min(ratioForMakingSureInBound,
                            (Height - _originRect.Top - _activeAnnotationView.PaddingPixel) / newHeight);
                    }

                    newWidth *= ratioForMakingSureInBound;
                    newHeight *= ratioForMakingSureInBound;
                }
                else // Shrinking, we need to make sure not cut off the annotation itself
                {
                    // The smallest content size allowed. For example, a handle of 40 and padding
                    // of 10 give 15. Proportional types recompute the other side from the ratio.
                    var minSize = (_activeAnnotationView.ResizeHandleSizePixel - _activeAnnotationView.PaddingPixel) / 2f;
                    if (newWidth < minSize)
                    {
                        if (_activeAnnotationView.Info.Type == AnnotationType.Ellipse ||
                            _activeAnnotationView.Info.Type == AnnotationType.Note)
                        {
                            newWidth = minSize;
                            newHeight = newWidth * ratio;
                        }
                        else
                        {
                            newWidth = minSize;
                        }
                    }

                    if (newHeight < minSize)
                    {
                        if (_activeAnnotationView.Info.Type == AnnotationType.Ellipse ||
                            _activeAnnotationView.Info.Type == AnnotationType.Note)
                        {
                            newHeight = minSize;
                            newWidth = newHeight / ratio;
                        }
                        else
                        {
                            newHeight = minSize;
                        }
                    }
                }

                // Padding is added back, and the top-left corner stays fixed, so resizing grows or
                // shrinks toward the bottom right.
                var finalWidth = newWidth + 2f * _activeAnnotationView.PaddingPixel;
                var finalHeight = newHeight + 2f * _activeAnnotationView.PaddingPixel;

                _activeAnnotationView.Layout((int) _originRect.Left, (int) _originRect.Top,
                    (int) (_originRect.Left + finalWidth), (int) (_originRect.Top + finalHeight));
            }
        }

        private void ResetTouch()
        {
            _activeAnnotationView = null;
        }

        private AnnotationView GetAnnotationViewAt(float x, float y)
        {
            // Returns the first enabled view containing the point in the cache's enumeration
            // order, which need not match the drawing order. Returns null when none contains it.
            foreach (var annotationView in _annotationViewCache.Values)
            {
                if (annotationView.Enabled && annotationView.IsPointInView((int) x, (int) y))
                {
                    return annotationView;
                }
            }

            return null;
        }
        #endregion
    }
}
