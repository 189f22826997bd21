/*
 * An ImageView that draws its drawable through one Matrix, which pinch, drag and double-tap
 * gestures change, and that can rotate or mirror the image through the Orientation property.
 * OnTouch passes each event to a ScaleGestureDetector and a GestureDetector, then handles dragging
 * itself. Pinches and double taps go through Scale. Both paths clamp the translation so the image
 * is either centred or covers the view. OnMeasure records the view size, NewWidthHeightSet derives
 * the fit-to-view zoom, and an orientation requested before those sizes exist is applied at the
 * end of NewWidthHeightSet. SaveScale mirrors the zoom held in the matrix, so the two must change
 * together.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using System;
using System.Windows.Input;
using Value = Android.Graphics.Matrix;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    public class TouchImageView : ImageView, ScaleGestureDetector.IOnScaleGestureListener, View.IOnTouchListener, GestureDetector.IOnGestureListener, GestureDetector.IOnDoubleTapListener
    {
        /// <summary>
        /// Gesture modes kept in _mode. Only DragMode lets Move events pan; Zoom, set by
        /// OnScaleBegin, stops panning until the next Down.
        /// </summary>
        private const int None = 0;
        private const int DragMode = 1;
        private const int Zoom = 2;
        private int _mode;
        private PointF _last = new PointF();
        private PointF _start = new PointF();
        /// <summary>
        /// Lower zoom bound, recomputed in NewWidthHeightSet as the fit-to-view scale.
        /// </summary>
        private float _minScale;
        /// <summary>
        /// Upper zoom bound. NewWidthHeightSet overwrites it on every measure pass, so a value from
        /// SetMaxZoom lasts only until then.
        /// </summary>
        private float _maxScale = 3f;
        /// <summary>
        /// Scratch buffer for the nine matrix values, refilled by Matrix.GetValues before the
        /// translation is read.
        /// </summary>
        protected float[] M;
        /// <summary>
        /// The transformation built up by zoom, pan, rotation and mirroring; it is handed to
        /// ImageMatrix whenever it changes. M holds its values when read.
        /// </summary>
        protected Value Matrix = new Value();
        private int _viewWidth, _viewHeight;
        private ImageOrientation _orientation = ImageOrientation.Up;
        /// <summary>
        /// Orientation most recently requested. The setter stores it even when it cannot apply it
        /// yet, and NewWidthHeightSet reassigns it once the drawable size is known.
        /// </summary>
        private ImageOrientation _expectedOrientation = ImageOrientation.Up;
        /// <summary>
        /// SaveScale is the zoom relative to the drawable's intrinsic size and must match the scale
        /// inside Matrix. OrigWidth and OrigHeight hold that intrinsic size, and a nonzero
        /// ImageHeight rescales both zoom bounds.
        /// </summary>
        protected float SaveScale, OrigWidth, OrigHeight, ImageWidth, ImageHeight;
        protected bool IsPortrait
        {
            get
            {

                // Odd enum values count as portrait. Elsewhere this decides whether OrigWidth or
                // OrigHeight lies along the view's x axis.
                return ((int)_orientation) % 2 == 1;
            }
        }

        protected bool IsMirrored
        {
            get
            {
                return ((int)_orientation) > 5;
            }
        }

        private ScaleGestureDetector _mScaleDetector;
        private GestureDetector _mGestureDetector;

        public TouchImageView(Context context) : base(context)
        {
            SharedConstructing(context);
        }

        public TouchImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SharedConstructing(context);
        }

        private void SharedConstructing(Context context)
        {
            Clickable = true;
            _mScaleDetector = new ScaleGestureDetector(context, this);
            M = new float[9];
            ImageMatrix = new Android.Graphics.Matrix();
            SetScaleType(ScaleType.Matrix);
            SetOnTouchListener(this);
            _mGestureDetector = new GestureDetector(context, this);
            _mGestureDetector.SetOnDoubleTapListener(this);
        }


        /// <summary>
        /// Keeps the parent from taking over the touch stream while the image is dragged.
        /// </summary>
        private void StopInterceptEvent()
        {
            if (Parent != null)
            {
                Parent.RequestDisallowInterceptTouchEvent(true);
            }
        }

        /// <summary>
        /// Hands scrolling back to the parent once the image cannot move further horizontally or
        /// the finger lifts.
        /// </summary>
        private void StartInterceptEvent()
        {
            if (Parent != null)
            {
                Parent.RequestDisallowInterceptTouchEvent(false);
            }
        }
        private int Degree
        {
            get
            {
                return ((int)Orientation % 4) * 90;
            }
        }

        public ImageOrientation Orientation
        {
            get => _orientation;
            set
            {
                if (_orientation == value)
                    return;

                // Stored before the size check, so a request made before measuring is applied
                // later by NewWidthHeightSet.
                _expectedOrientation = value;

                // _orientation is left unchanged here, so the later assignment still sees a
                // difference and rotates.
                if (OrigHeight <= 0 || OrigWidth <= 0)
                    return;
                
                int current = (int)_orientation;
                int target = (int)value;

                // flip if transition from something mirrored to something normal or vice versa
                bool flip = current <= 4 && target >= 5 ||
                            current >= 5 && target <= 4;
                // Rotation is relative to the current orientation. The C# remainder keeps its
                // sign, so going from 3 to 1 gives -2 * 90 = -180 degrees.
                int deg = ((target - current) % 4) * 90;

                Matrix.GetValues(M);
                float transX = M[Value.MtransX];
                float transY = M[Value.MtransY];


                float xPivot = 0;
                float yPivot = 0;
                // The matrix translation marks the rotated image's origin corner. The pivot shifts
                // it to the top-left of the displayed bounds for each quarter turn; OnTouch and
                // FixTrans use the same table.
                switch (current % 4)
                {
                    case 0:
                        yPivot = -this.OrigWidth * SaveScale;
                        break;
                    case 2:
                        xPivot = -this.OrigHeight * SaveScale;
                        break;
                    case 3:
                        xPivot = -this.OrigWidth * SaveScale;
                        yPivot = -this.OrigHeight * SaveScale;
                        break;
                }
                

                // Centre of the displayed image in view coordinates. It uses the old orientation
                // because _orientation is assigned only afterwards, and flipping and rotating
                // about this point keep the image in place.
                float xCenterOffsetVsViewCenter = (xPivot) + transX + ((IsPortrait ? OrigWidth : OrigHeight) * SaveScale / 2f);
                float yCenterOffsetVsViewCenter = (yPivot) + transY + (IsPortrait ? OrigHeight : OrigWidth) * SaveScale / 2f;

                _orientation = value;

                if (flip)
                    Matrix.PostScale(-1, 1, xCenterOffsetVsViewCenter, yCenterOffsetVsViewCenter);
                Matrix.PostRotate(deg, xCenterOffsetVsViewCenter, yCenterOffsetVsViewCenter);

                ImageMatrix = Matrix;
                Invalidate();
                // Remeasuring reruns NewWidthHeightSet, which refits and reclamps for the new
                // orientation; its Orientation assignment then finds no change.
                Measure(_viewWidth, _viewHeight);
            }
        }

        public virtual bool OnTouch(View v, MotionEvent motionEvent)
        {
            // Both detectors see each event first, so scale and double-tap callbacks may already
            // have changed Matrix before the drag code reads it.
            _mScaleDetector.OnTouchEvent(motionEvent);
            _mGestureDetector.OnTouchEvent(motionEvent);
            PointF curr = new PointF(motionEvent.GetX(), motionEvent.GetY());
            Matrix.GetValues(M);
            float transX = M[Value.MtransX];
            float transY = M[Value.MtransY];
            float xPivot = 0;
            float yPivot = 0;
            switch ((int)Orientation % 4)
            {
                case 0:
                    yPivot = -this.OrigWidth * SaveScale;
                    break;
                case 2:
                    xPivot = -this.OrigHeight * SaveScale;
                    break;
                case 3:
                    xPivot = -this.OrigWidth * SaveScale;
                    yPivot = -this.OrigHeight * SaveScale;
                    break;
            };
            switch (motionEvent.Action)
            {
                case MotionEventActions.Down:
                    _last = curr;
                    _start = _last;
                    // Down always starts a drag; a later OnScaleBegin switches the mode to Zoom.
                    _mode = DragMode;
                    StopInterceptEvent();
                    break;
                case MotionEventActions.Move:
                    if (_mode == DragMode)
                    {
                        float deltaX = curr.X - _last.X, deltaY = curr.Y - _last.Y;
                        // Along x the displayed width is OrigWidth when portrait and OrigHeight
                        // otherwise, times the zoom.
                        float fixTransX = GetFixDragTrans(deltaX, _viewWidth, (IsPortrait ? OrigWidth : OrigHeight) * SaveScale, transX + xPivot);
                        float fixTransY = GetFixDragTrans(deltaY, _viewHeight, (IsPortrait ? OrigHeight : OrigWidth) * SaveScale, transY + yPivot);
                        // A horizontal step that truncates to zero means the image cannot move
                        // that way. The parent may then intercept, so a swipe at an edge can
                        // scroll the container.
                        if ((int)fixTransX == 0)
                        {
                            StartInterceptEvent();
                        }
                        else
                        {
                            StopInterceptEvent();
                        }
                           
                        Matrix.PostTranslate(fixTransX, fixTransY);
                        _last = new PointF(curr.X, curr.Y);
                    }

                    break;
                case MotionEventActions.Up:
                    _mode = None;
                    StartInterceptEvent();
                    break;
                case MotionEventActions.PointerUp:
                    // Lifting one of two fingers ends dragging until a new Down.
                    _mode = None;
                    break;
            }

            ImageMatrix = Matrix;
            Invalidate();
            return true; // indicate event was handled
        }

        public void SetMaxZoom(float x)
        {
            _maxScale = x;
        }

        public void Scale(float mScaleFactor, float fx, float fy)
        {
            float origScale = SaveScale;
            // The factor is adjusted so SaveScale lands exactly on a bound. At 2 with a maximum of
            // 3, a factor of 2 would give 4, so SaveScale becomes 3 and the factor 1.5.
            SaveScale *= mScaleFactor;
            if (SaveScale > _maxScale)
            {
                SaveScale = _maxScale;
                mScaleFactor = _maxScale / origScale;
            }
            else if (SaveScale < _minScale)
            {
                SaveScale = _minScale;
                mScaleFactor = _minScale / origScale;
            }
            // While the image fits the view in either dimension, zoom about the view centre so it
            // stays centred; otherwise zoom about the gesture focus.
            if (OrigWidth * SaveScale <= _viewWidth || OrigHeight * SaveScale <= _viewHeight)
                this.Matrix.PostScale(mScaleFactor, mScaleFactor, _viewWidth / 2, _viewHeight / 2);
            else
                this.Matrix.PostScale(mScaleFactor, mScaleFactor, fx, fy);
            // Scaling about a point can pull an edge inside the view, so the translation is
            // clamped afterwards.
            FixTrans();
        }

        public bool OnScaleBegin(ScaleGestureDetector detector)
        {
            _mode = Zoom;
            return true;
        }

        public bool OnScale(ScaleGestureDetector detector)
        {
            Scale(detector.ScaleFactor, detector.FocusX, detector.FocusY);
            return true;
        }

        public void OnScaleEnd(ScaleGestureDetector detector)
        {
        }

        private void FixTrans()
        {
            Matrix.GetValues(M);
            float transX = M[Value.MtransX];
            float transY = M[Value.MtransY];
            float xPivot = 0;
            float yPivot = 0;
            switch ((int)Orientation % 4)
            {
                case 0:
                    yPivot = -this.OrigWidth * SaveScale;
                    break;
                case 2:
                    xPivot = -this.OrigHeight * SaveScale;
                    break;
                case 3:
                    xPivot = -this.OrigWidth * SaveScale;
                    yPivot = -this.OrigHeight * SaveScale;
                    break;
            }
            float fixTransX = GetFixTrans(transX + xPivot, _viewWidth, (IsPortrait ? OrigWidth : OrigHeight) * SaveScale);
            float fixTransY = GetFixTrans(transY + yPivot, _viewHeight, (IsPortrait ? OrigHeight : OrigWidth) * SaveScale);
            if (fixTransX != 0 || fixTransY != 0)
                Matrix.PostTranslate(fixTransX, fixTransY);
        }

        /// <summary>
        /// Returns the shift to apply, not the new position. Content that fits is centred: with a
        /// view of 1000, content of 600 and the edge at 50, it returns 150, which moves the edge to
        /// 200. Larger content must cover the view: with content of 1500 and the edge at -700, it
        /// returns 200, which moves the edge to -500.
        /// </summary>
        private float GetFixTrans(float trans, float viewSize, float contentSize)
        {
            if (contentSize <= viewSize) // center the image
            {
                return -trans + (viewSize - contentSize) / 2;
            }

            float minExtent = (viewSize - contentSize);

            if (trans < minExtent)
                return -trans + minExtent;
            else if (trans > 0)
                return -trans;
            return 0;
        }

        /// <summary>
        /// Clamps one drag step so the edge stays in the same range as GetFixTrans. Content that
        /// fits cannot be dragged on that axis. With offset -100 and delta 150 the edge would pass
        /// 0, so the step becomes 100.
        /// </summary>
        private float GetFixDragTrans(float delta, float viewSize, float contentSize, float offset)
        {
            if (contentSize <= viewSize)
            {
                return 0;
            }
            if ((offset + delta) > 0)
            {
                delta = -offset;
            }
            else if ((offset + contentSize + delta) < viewSize)
            {
                delta = viewSize - offset - contentSize;
            }
            return delta;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The spec sizes are used whatever the measure mode, and the view takes exactly that
            // size.
            _viewWidth = MeasureSpec.GetSize(widthMeasureSpec);
            _viewHeight = MeasureSpec.GetSize(heightMeasureSpec);
            SetMeasuredDimension(_viewWidth, _viewHeight);
            NewWidthHeightSet();
        }

        private void NewWidthHeightSet()
        {
            Drawable drawable = Drawable;
            // Nothing to fit until the drawable has a nonzero intrinsic size; later measures
            // retry.
            if (drawable == null || drawable.IntrinsicWidth == 0 || drawable.IntrinsicHeight == 0)
                return;

            // The intrinsic size is captured once and kept until Reset zeroes it.
            if (OrigWidth == 0)
                OrigWidth = drawable.IntrinsicWidth;
            if (OrigHeight == 0)
                OrigHeight = drawable.IntrinsicHeight;

            // Read before _minScale changes, so a view sitting at the fit scale is refit to the
            // new minimum after a resize.
            bool isMinScale = SaveScale == _minScale;

            // Fit to screen, by default.
            int origW = drawable.IntrinsicWidth;
            int origH = drawable.IntrinsicHeight;
            // For a 2000x1000 drawable in a portrait 1080x1920 view, scaleX is 0.54 and scaleY
            // 1.92, so the fit scale is 0.54.
            float scaleX = ((float)_viewWidth / (IsPortrait ? origW : origH));
            float scaleY = ((float)_viewHeight / (IsPortrait ? origH : origW));
            _minScale = Math.Min(scaleX, scaleY);
            if (ImageHeight != 0)
            {
                // With ImageHeight set, both bounds are relative to ImageHeight / origH, and the
                // maximum is three times that.
                _minScale = Math.Min(ImageHeight / origH, _minScale);
                _maxScale = (3 * ImageHeight) / origH;
            }
            else
            {
                // Without ImageHeight, small images are not enlarged to fit: the minimum never
                // exceeds 1.
                _minScale = Math.Min(1, _minScale);
                _maxScale = 3;
            }

            if (SaveScale == 0)
            {
                // On first layout, SetScale replaces the whole matrix with the fit scale.
                Matrix.SetScale(_minScale, _minScale);
                SaveScale = _minScale;
            }
            else if (SaveScale < _minScale || isMinScale)
            {
                // Scales about the origin by the ratio that brings the zoom to the new minimum;
                // FixTrans then recentres.
                Matrix.PostScale(_minScale / SaveScale, _minScale / SaveScale);
                SaveScale = _minScale;
            }
            FixTrans();

            ImageMatrix = Matrix;
            // Applies any orientation requested before the size was known. If it is already
            // applied, the setter returns at once.
            Orientation = _expectedOrientation;
        }

        /** Reset the Orientation to the initial state (Portrait) and the zoom center to the middle of the image. */
        protected void Reset()
        {
            // Rotates back while the sizes are still known. Zeroing them afterwards makes the next
            // NewWidthHeightSet reload them from the drawable.
            Orientation = ImageOrientation.Up;
            SaveScale = _minScale;
            OrigWidth = OrigHeight = 0;
        }

        public ICommand SingleTapCommand { get; set; }


        /// <summary>
        /// These GestureDetector callbacks do nothing and return false; dragging is handled in
        /// OnTouch.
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
            // Doubles the zoom about the tap point; Scale caps it at the maximum.
            Scale(2.0F, e.GetX(), e.GetY());
            return true;
        }


        public bool OnDoubleTapEvent(MotionEvent e)
        {
            return true;
        }

        public bool OnSingleTapConfirmed(MotionEvent e)
        {
            // Fires only when no second tap follows, so a double tap zooms without also running
            // the command. The command gets a null parameter.
            if (SingleTapCommand == null) return false;

            SingleTapCommand.Execute(null);
            return true;
        }
    }
}
