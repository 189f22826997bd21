/*
 * Provides a pan-and-zoom viewport for one NewDocumentImageContainer. Zoom is a single ScaleFactor
 * applied to the canvas in OnDraw. Position is kept in _left and _top, in unscaled container
 * units, and applied in OnLayout, so screen-pixel movements are divided by ScaleFactor first.
 * Touches go to the cropping overlay when it is shown, or else to the signature overlay. Only
 * otherwise do they drive the gesture detector and the one- and two-finger pan and pinch tracking.
 * Zoom stays between a fit-to-view minimum from RefreshMinScale and a maximum of 3.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Droid.Util;
using System;
using System.Windows.Input;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public partial class NewDocumentImageScrollView : ViewGroup, GestureDetector.IOnGestureListener, GestureDetector.IOnDoubleTapListener
    {
        /// <summary>
        /// The hosted content; the pass-through properties below forward to it.
        /// </summary>
        public NewDocumentImageContainer Container;

        private GestureDetector _gestureDetector;
        /// <summary>
        /// Pointer id slots for the first two fingers down. A value of -1 marks a free slot, and a
        /// third finger is ignored.
        /// </summary>
        private int _mFirstPointerId = -1;
        private int _mSecondPointerId = -1;
        /// <summary>
        /// The X/Y fields and the distance are refreshed on every move, so they hold the last seen
        /// positions and the pinch distance at the previous event.
        /// </summary>
        private float _mTouchStartDistance;
        private int _mTouchStartY1, _mTouchStartX1, _mTouchStartY2, _mTouchStartX2;
        private float _left;
        private float _top;
        private float _scaleFactor;
        /// <summary>
        /// Zero until RefreshMinScale has both view and image sizes. It is at most 1, so images
        /// smaller than the view are never enlarged to fit.
        /// </summary>
        private float _minScale;
        private float _maxScale = 3f;
        /// <summary>
        /// While true, RefreshMinScale resets the zoom to the fit-to-view minimum.
        /// </summary>
        private bool _onMinScale = true;

        public NewDocumentImageScrollView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public NewDocumentImageScrollView(Context context) : base(context)
        {
            Initialize();
        }

        public NewDocumentImageScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public NewDocumentImageScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public NewDocumentImageScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        /// <summary>
        /// True means the loaded image has its final size, so the minimum zoom is recomputed. False
        /// marks that the next ready image should start at that minimum.
        /// </summary>
        private void OnContainerImageChanged(bool ready)
        {
            if (ready)
            {
                RefreshMinScale();
            }
            else
            {
                _onMinScale = true;
            }
        }

        /// <summary>
        /// Scaling the canvas before drawing makes what is drawn afterward appear ScaleFactor times
        /// larger, so layout coordinates stay in unscaled units.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            canvas.Scale(ScaleFactor, ScaleFactor);
            base.OnDraw(canvas);
        }

        /// <summary>
        /// A new view size changes the fit-to-view zoom, so the minimum is recomputed.
        /// </summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            RefreshMinScale();
        }

        /// <summary>
        /// Zero specs mean unspecified, so the container sizes itself. It is then placed at the
        /// current offsets, truncated to whole pixels, with its rotated image size. A redraw is
        /// requested so the canvas scale is reapplied.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            this.Container.Measure(0, 0);
            this.Container.Layout((int)_left, (int)_top, (int)_left + this.Container.ImageWidth, (int)_top + this.Container.ImageHeight);
            this.Invalidate();
        }

        /// <summary>
        /// Claiming every touch routes all input through OnTouchEvent, which forwards events to the
        /// overlays itself.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return true;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // While cropping is shown, the cropping overlay gets every event and its result is
            // returned. Otherwise the signature overlay may consume the event before pan and zoom
            // see it.
            if (Container.ShouldShowCroppingArea)
            {
                return Container.CroppingOverlayView.OnTouchEvent(e);
            }
            else if (this.Container.SignatureOverlayView.OnTouchEvent(e))
            {
                return true;
            }

            // The detector sees every event that reaches here, so double tap and single-tap
            // confirmation run alongside the manual tracking below.
            _gestureDetector.OnTouchEvent(e);

            switch (e.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    _mFirstPointerId = e.GetPointerId(0);
                    _mSecondPointerId = -1;
                    _mTouchStartX1 = (int)e.GetX();
                    _mTouchStartY1 = (int)e.GetY();
                    break;

                // Fills the first free slot and re-reads the tracked fingers' positions. Once both
                // fingers are down, the pinch base distance is taken.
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
                        _mTouchStartDistance = (float)Math.Sqrt(Math.Pow(_mTouchStartX1 - _mTouchStartX2, 2) + Math.Pow(_mTouchStartY1 - _mTouchStartY2, 2));
                        Android.Util.Log.Debug("[Touch]", "initDistance is {0}", _mTouchStartDistance);
                    }
                    break;

                // Asks ancestors not to intercept while this view handles the move. Each early
                // exit below hands interception back, so the parent can take gestures the image
                // cannot use.
                case MotionEventActions.Move:
                    if (Parent != null)
                    {
                        Parent.RequestDisallowInterceptTouchEvent(true);
                    }

                    float dy = 0, dx = 0, newScaleRatio = 1;
                    float pivotX = 0, pivotY = 0;
                    // The pinch pivot is the midpoint of the previous positions, taken before they
                    // are updated below.
                    if (_mFirstPointerId != -1 && _mSecondPointerId != -1)
                    {
                        pivotX = (_mTouchStartX1 + _mTouchStartX2) / 2f;
                        pivotY = (_mTouchStartY1 + _mTouchStartY2) / 2f;
                    }
                    if (_mFirstPointerId != -1)
                    {
                        int firstPointerIndex = e.FindPointerIndex(_mFirstPointerId);
                        dy = e.GetY(firstPointerIndex) - _mTouchStartY1;
                        dx = e.GetX(firstPointerIndex) - _mTouchStartX1;
                        _mTouchStartY1 = (int)e.GetY(firstPointerIndex);
                        _mTouchStartX1 = (int)e.GetX(firstPointerIndex);
                    }
                    // With two fingers, the pan delta is the average of both fingers' movement.
                    if (_mSecondPointerId != -1)
                    {
                        int secondPointerIndex = e.FindPointerIndex(_mSecondPointerId);
                        dy = ((e.GetY(secondPointerIndex) - _mTouchStartY2 + dy) / 2);
                        dx = ((e.GetX(secondPointerIndex) - _mTouchStartX2 + dx) / 2);
                        _mTouchStartY2 = (int)e.GetY(secondPointerIndex);
                        _mTouchStartX2 = (int)e.GetX(secondPointerIndex);
                    }
                    // The ratio compares consecutive events rather than the gesture start, so the
                    // zoom compounds step by step: a distance going from 200 to 220 px multiplies
                    // ScaleFactor by 1.1.
                    if (_mFirstPointerId != -1 && _mSecondPointerId != -1 && _mTouchStartDistance != 0)
                    {
                        float newDistance = (float)Math.Sqrt(Math.Pow(_mTouchStartX1 - _mTouchStartX2, 2) + Math.Pow(_mTouchStartY1 - _mTouchStartY2, 2));
                        Android.Util.Log.Debug("[Touch]", "newDistance is {0}", newDistance);
                        newScaleRatio = newDistance / _mTouchStartDistance;
                        _mTouchStartDistance = newDistance;
                    }

                    if (_minScale >= _maxScale)
                    {
                        if (Parent != null)
                        {
                            Parent.RequestDisallowInterceptTouchEvent(false);
                        }
                        return false;
                    }
                    // Panning is clamped only when the distance did not change. A pinch step
                    // scales about the pivot and applies the averaged pan unclamped.
                    if (newScaleRatio == 1)
                    {
                        if (dx < 0) //horizontal scroll to right
                        {
                            // The image's right edge is compared, in content units, with the
                            // visible width Width / ScaleFactor. If the edge is already inside,
                            // motion stops. If this step would pass it, dx is trimmed so the edge
                            // lands on the view's right side. For example, with Width 1000, scale
                            // 2, right 520 and a 60 px drag, dx becomes 1000 − 1040 = −40, so
                            // _left moves by −20 and right becomes 500.
                            int right = (int)_left + Container.ImageWidth;
                            int width = (int)(Width / ScaleFactor) + 1;
                            if (right <= width)
                            {
                                dx = 0;
                            }
                            else if (right <= (int)((Width - dx) / ScaleFactor))
                            {
                                dx = Width - right * ScaleFactor;
                            }
                        }

                        if (dx > 0) //horizontal scroll to left
                        {
                            // The left edge is held the same way against 0, so the image's left
                            // side cannot move inside the view's left side.
                            int left = (int)_left;
                            if (left >= 0)
                            {
                                dx = 0;
                            }
                            else if (left + (int)(dx / ScaleFactor) >= 0)
                            {
                                dx = -left * ScaleFactor;
                            }
                        }

                        // The vertical cases apply the same kind of edge limits: the image's
                        // bottom against Height / ScaleFactor and its top against 0.
                        if (dy < 0) //vertical scroll up
                        {
                            int bottom = (int)_top + Container.ImageHeight;
                            if (bottom <= (int)(Height / ScaleFactor))
                            {
                                dy = 0;
                            }
                            else if (bottom <= (Height - dy) / ScaleFactor)
                            {
                                dy = Height - bottom * ScaleFactor;
                            }
                        }

                        if (dy > 0) //vertical scroll down
                        {
                            int top = (int)_top;
                            if (top >= 0)
                            {
                                dy = 0;
                            }
                            else if (top + dy >= 0)
                            {
                                dy = -top * ScaleFactor;
                            }
                        }

                        // Nothing is left to move after clamping, so the event is declined and the
                        // parent may take the gesture.
                        if (dx == 0 && dy == 0)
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
                        Scale(ScaleFactor * newScaleRatio, pivotX, pivotY);
                    }

                    // Screen-pixel deltas become content units here, so at ScaleFactor 2 a 40 px
                    // drag moves the offset by 20. The int cast drops fractions on each step.
                    _top += (int)(dy / ScaleFactor);
                    _left += (int)(dx / ScaleFactor);

                    // A purely vertical pan still moves the image, but the parent is allowed to
                    // intercept again and false is returned.
                    if (newScaleRatio == 1 && dx == 0)
                    {
                        RequestLayout();
                        if (Parent != null)
                        {
                            Parent.RequestDisallowInterceptTouchEvent(false);
                        }
                        return false;
                    }
                    else
                    {
                        RequestLayout();
                    }
                    break;

                // Lifting a finger snaps the zoom back into range. It pivots on the midpoint of
                // the last two positions when two fingers were tracked, and on the origin
                // otherwise.
                case MotionEventActions.PointerUp:
                    float newScaleFactor = 0;

                    if (ScaleFactor > _maxScale)
                    {
                        newScaleFactor = _maxScale;
                    }
                    else if (_minScale > 0 && ScaleFactor < _minScale)
                    {
                        newScaleFactor = _minScale;
                    }

                    if (newScaleFactor > 0)
                    {
                        pivotX = 0;
                        pivotY = 0;

                        if (_mFirstPointerId != -1 && _mSecondPointerId != -1)
                        {
                            pivotX = (_mTouchStartX1 + _mTouchStartX2) / 2f;
                            pivotY = (_mTouchStartY1 + _mTouchStartY2) / 2f;
                        }
                        Scale(newScaleFactor, pivotX, pivotY);
                    }

                    // When the first tracked finger lifts, the second takes its slot; lifting an
                    // untracked third finger leaves both slots unchanged. The remaining finger's
                    // position is re-read so the next move does not jump.
                    if (_mSecondPointerId != -1)
                    {
                        if (_mFirstPointerId == e.GetPointerId(e.ActionIndex))
                        {
                            _mFirstPointerId = _mSecondPointerId;
                        }
                        else
                        {
                            if (_mSecondPointerId != e.GetPointerId(e.ActionIndex)) break;
                        }

                        _mSecondPointerId = -1;
                        _mTouchStartX1 = (int)e.GetX(e.FindPointerIndex(_mFirstPointerId));
                        _mTouchStartY1 = (int)e.GetY(e.FindPointerIndex(_mFirstPointerId));
                    }
                    else if (_mFirstPointerId != -1 && _mFirstPointerId == e.GetPointerId(e.ActionIndex))
                    {
                        _mFirstPointerId = -1;
                    }
                    break;

                // At the end of a gesture both slots clear and the offsets are corrected. A layout
                // is requested only if an offset changed.
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    _mFirstPointerId = -1;
                    _mSecondPointerId = -1;

                    if (AdjustLayoutOffset())
                    {
                        RequestLayout();
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Each axis is handled on its own. An image smaller than the view once scaled is centred:
        /// with Width 1000, ScaleFactor 0.5 and ImageWidth 1200, _left = (2000 − 1200) / 2 = 400,
        /// drawn from 200 to 800 px. Otherwise a gap on the left or top snaps the offset to 0, and
        /// a gap on the right or bottom aligns the far edge with the view. Returns true when any
        /// offset changed.
        /// </summary>
        private bool AdjustLayoutOffset()
        {
            bool hasUpdateScaleFactor = false;
            if (ScaleFactor * Container.ImageWidth < Width)
            {
                _left = (Width / ScaleFactor - Container.ImageWidth) / 2;
                hasUpdateScaleFactor = true;
            }
            else if (_left > 0)
            {
                _left = 0;
                hasUpdateScaleFactor = true;
            }
            else if (ScaleFactor * (Container.ImageWidth + _left) < Width)
            {
                _left = Width / ScaleFactor - Container.ImageWidth;
                hasUpdateScaleFactor = true;
            }

            if (ScaleFactor * Container.ImageHeight < Height)
            {
                _top = (Height / ScaleFactor - Container.ImageHeight) / 2;
                hasUpdateScaleFactor = true;
            }
            else if (_top > 0)
            {
                _top = 0;
                hasUpdateScaleFactor = true;
            }
            else if (ScaleFactor * (Container.ImageHeight + _top) < Height)
            {
                _top = Height / ScaleFactor - Container.ImageHeight;
                hasUpdateScaleFactor = true;
            }
            return hasUpdateScaleFactor;
        }

        /// <summary>
        /// The container owns the image and its overlays.
        /// </summary>
        public bool ShouldDispose
        {
            get => Container.ShouldDispose;
            set => Container.ShouldDispose = value;
        }

        public NewDocumentImage Image
        {
            get => Container.Image;
            set => Container.Image = value;
        }

        public ImageOrientation Orientation
        {
            get => Container.Orientation;
            set => Container.Orientation = value;
        }

        public ImageProcessingOption ProcessingOption
        {
            get { return Container.ProcessingOption; }
            set
            {
                Container.ProcessingOption = value;
            }
        }

        public ICommand SingleTapCommand { get; set; }

        public bool ShouldShowCroppingArea
        {
            get => Container.ShouldShowCroppingArea;
            set => Container.ShouldShowCroppingArea = value;
        }

        public bool ShouldShowGrid
        {
            get => Container.ShouldShowGrid;
            set => Container.ShouldShowGrid = value;
        }

        public ICommand SelectSignatureCommand
        {
            get { return Container.SelectSignatureCommand; }
            set { Container.SelectSignatureCommand = value; }
        }

        /// <summary>
        /// The zoom is forwarded to the container and on to both overlays, so touch mapping matches
        /// the drawing.
        /// </summary>
        public float ScaleFactor
        {
            get
            {
                return this._scaleFactor;
            }
            set
            {
                this._scaleFactor = value;
                Container.ScaleFactor = value;
            }
        }

        /// <summary>
        /// Clamps to [_minScale, _maxScale] and shifts the offsets so the content under the pivot
        /// stays under it. Going from 1 to 2 around x = 100 adds 100/2 − 100/1 = −50 to _left, and
        /// content x 100 is still drawn at 2 × (−50 + 100) = 100. The offsets are updated before
        /// ScaleFactor, so both the old and new zoom are available.
        /// </summary>
        private void Scale(float scaleFactor, float pivotX, float pivotY)
        {
            scaleFactor = Math.Max(Math.Min(_maxScale, scaleFactor), _minScale);
            _top += (int)(pivotY / scaleFactor - pivotY / ScaleFactor);
            _left += (int)(pivotX / scaleFactor - pivotX / ScaleFactor);
            ScaleFactor = scaleFactor;
        }

        /// <summary>
        /// Requires positive sizes for both the view and the image. For a 1080×1920 view and a
        /// 2160×2880 image, the minimum is min(1, 0.5, 0.667) = 0.5. When a reset is pending, the
        /// zoom goes to that minimum around the view centre and the offsets are recentred.
        /// </summary>
        private void RefreshMinScale()
        {
            if (Container.ImageWidth > 0 && Container.ImageHeight > 0 && Width > 0 && Height > 0)
            {
                _minScale = Math.Min(1, Math.Min((float)Width / Container.ImageWidth, (float)Height / Container.ImageHeight));
                if (_onMinScale)
                {
                    Scale(_minScale, Width / 2f, Height / 2f);
                    AdjustLayoutOffset();
                    RequestLayout();
                }
            }
        }

        /// <summary>
        /// These detector callbacks return false or do nothing; only double tap and single-tap
        /// confirmation act.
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

        public bool OnDoubleTap(MotionEvent e)
        {
            // Doubles the zoom, limited by _maxScale, around the tapped point of the view.
            Scale(2 * ScaleFactor, e.GetX(), e.GetY());
            // Scale only updates fields, so a layout pass is needed to move the container to the
            // new offsets.
            RequestLayout();
            return true;
        }

        /// <summary>
        /// Returning true marks each event of the double-tap sequence as handled.
        /// </summary>
        public bool OnDoubleTapEvent(MotionEvent e)
        {
            return true;
        }

        /// <summary>
        /// The detector calls this only once a double tap is ruled out. The command runs with a
        /// null parameter, and without a command the tap is reported as unhandled.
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
