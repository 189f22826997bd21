/*
 * Base class for an overlay view whose subclasses draw into a rectangle inset from the view
 * bounds, with an optional highlighted border and a corner resize handle. Insets come from a fixed
 * dp padding divided by ScaleFactor and converted to pixels, so they shrink as the scale grows.
 * MediumInset, LargeInset and HandleInset are fixed multiples of DrawingInset. Setting
 * ScaleFactor, PageRotation or DisplayRatio calls a matching hook that subclasses may override;
 * the base hooks do nothing. Hit tests compare points with Left, Top, Right and Bottom, so callers
 * pass coordinates in the parent's space.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.Core.Content;
using System;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public abstract class DraggableView : Android.Views.View
    {
        /// <summary>
        /// Border stroke width in raw pixels, not scaled.
        /// </summary>
        protected const int StrokeWidth = 6;
        /// <summary>
        /// Base padding in dp, before ScaleFactor is applied.
        /// </summary>
        private const int Padding = 12;

        private bool _shouldShowBorder;
        private float _scaleFactor = 1f;
        private int _rotation;
        private float _displayRatio = 1f;

        protected abstract void OnDrawContent(Canvas canvas, Rect rect);
        
        /// <summary>
        /// The setters run in this order, so each hook fires during construction, before any
        /// subclass constructor body runs. When RotationUpdated runs, ScaleFactor and DisplayRatio
        /// still hold their defaults of 1.
        /// </summary>
        public DraggableView(Context context, int pageRotation, float scaleFactor, float displayRatio) : base(context)
        {
            PageRotation = pageRotation;
            ScaleFactor = scaleFactor;
            DisplayRatio = displayRatio;
        }

        public virtual bool HasResizingHandle
        {
            get
            {
                return false;
            }
        }

        public bool IsBeginEnabled { get; set; }

        public bool IsEndEnabled { get; set; }

        public bool ShouldShowBorder
        {
            get { return _shouldShowBorder; }
            set
            {
                _shouldShowBorder = value;
                Invalidate();
            }
        }

        public virtual RectF ContentRectangle
        {
            get
            {
                // An empty rectangle unless a subclass overrides it.
                return new RectF();
            }
        }

        public float ScaleFactor
        {
            get { return _scaleFactor; }
            set
            {
                _scaleFactor = value;
                ScaleFacotrUpdated();
            }
        }

        protected virtual void ScaleFacotrUpdated()
        {
        }

        public int PageRotation
        {
            get { return _rotation; }
            set
            {
                _rotation = value;
                RotationUpdated();
            }
        }

        protected virtual void RotationUpdated()
        {
        }

        public float DisplayRatio
        {
            get { return _displayRatio; }
            set
            {
                _displayRatio = value;
                DisplayRatioUpdated();
            }
        }

        protected virtual void DisplayRatioUpdated()
        {
        }

        protected virtual float DrawingInset
        {
            get
            {
                return PaddingPixel;
            }
        }

        protected virtual float MediumInset
        {
            get
            {
                return DrawingInset * 1.5f;
            }
        }

        protected virtual float LargeInset
        {
            get
            {
                return DrawingInset * 2.25f;
            }
        }

        protected virtual float HandleInset
        {
            get
            {
                // With a DrawingInset of 12px, the medium, large and handle insets come to 18, 27
                // and 40.5px.
                return LargeInset * 1.5f;
            }
        }

        public virtual float PaddingPixel
        {
            get
            {
                return Setup.ConvertDpToPixel(PaddingDp);
            }
        }

        public float ResizeHandleSizePixel
        {
            get
            {
                // Twice the padding; this is also the side of the square that
                // IsPointInResizeHandle tests.
                return 2f * PaddingPixel;
            }
        }

        public virtual float PaddingDp
        {
            get
            {
                // ScaleFactor 2 gives 6dp and 0.5 gives 24dp; a ScaleFactor of 0 makes the value
                // infinite.
                return (Padding / ScaleFactor);
            }
        }

        /// <summary>
        /// The base constructor does not call this, so a subclass must call it to get the
        /// transparent background.
        /// </summary>
        protected virtual void Initialize()
        {
            SetBackgroundColor(Color.Transparent);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            Rect rect = new Rect(0, 0, Width, Height);
            // The inset is truncated to whole pixels, so 13.5 becomes 13 on each side.
            rect.Inset((int)DrawingInset, (int)DrawingInset);
            OnDrawContent(canvas, rect);

            if (ShouldShowBorder)
            {
                // The border is drawn after the content, so it sits on top.
                OnDrawBorder(canvas);
            }
        }

        protected virtual void OnDrawBorder(Canvas canvas)
        {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Dither = true;

            paint.StrokeJoin = Paint.Join.Round;
            paint.StrokeWidth = StrokeWidth;
            paint.Color = new Color(ContextCompat.GetColor(Context, Resource.Color.obnevioLightOrange));
            paint.SetStyle(Paint.Style.Stroke);
            var rect = new Rect(0, 0, Width, Height);
            // Using half the drawing inset places the border midway between the view edge and the
            // content rectangle.
            rect.Inset((int)(DrawingInset / 2), (int)(DrawingInset / 2));
            canvas.DrawRect(rect, paint);

            if (HasResizingHandle)
            {
                paint.SetStyle(Paint.Style.FillAndStroke);
                // A filled circle with a radius of half the inset marks the handle at the border's
                // bottom-right corner.
                canvas.DrawCircle(rect.Right, rect.Bottom, DrawingInset / 2, paint);
            }
        }

        public bool IsPointInResizeHandle(int x, int y)
        {
            // A square of side ResizeHandleSizePixel at the view's bottom-right corner. It is
            // built from Right and Bottom, so x and y must be in parent coordinates.
            var content = new Rect(Right - (int)ResizeHandleSizePixel, Bottom - (int)ResizeHandleSizePixel, Right, Bottom);
            return content.Contains(x, y);
        }

        public virtual bool IsPointInView(int x, int y)
        {
            // Rect.Contains excludes the right and bottom edges.
            var content = new Rect(Left, Top, Right, Bottom);
            return content.Contains(x, y);
        }

        public virtual bool CanEdit
        {
            get { return true; }
        }

        public virtual bool IsPointInLineStartArea(int x, int y)
        {
            return false;
        }

        public virtual bool IsPointInLineEndArea(int x, int y)
        {
            return false;
        }
    }
}
