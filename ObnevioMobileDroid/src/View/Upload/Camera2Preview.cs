/*
 * Hosts a camera preview TextureView with a DocumentQuadsView overlay stacked on top, and lays
 * both out over the full bounds. Measuring takes the size the parent allows and, once
 * SupportedPreviewSizes has been set, picks a preview size from that list. GetPreviewWidth and
 * GetPreviewHeight report this choice, so they need a measure pass after SupportedPreviewSizes is
 * assigned. The choice prefers sizes whose aspect ratio is close to the view's and, among those,
 * the height nearest the view's height.
 */
using Android.Content;
using Android.Hardware;
using Android.Hardware.Camera2;
using Android.Runtime;
using Android.Util;
using Android.Views;
using System;

namespace Obnevio.Mobile.Droid.View.Upload
{
    public class Camera2Preview : ViewGroup
    {
        private int mRatioWidth;
        private int mRatioHeight;
        public TextureView SurfaceView;
        public DocumentQuadsView DocumentQuadsView;
        private Size _previewSize;
        public Size[] SupportedPreviewSizes;
        private SensorManager _sensorManager;
        private Sensor _gravitySensor;

        public Action<int[], int> RealTimeCropAction
        {
            get;
            set;
        }

        public Camera2Preview(Context context)
          : this(context, null)
        {
            this.CommonInit(context);
        }

        public Camera2Preview(Context context, IAttributeSet attrs)
          : this(context, attrs, 0)
        {
            this.CommonInit(context);
        }

        public Camera2Preview(Context context, IAttributeSet attrs, int defStyle)
          : base(context, attrs, defStyle)
        {
            this.CommonInit(context);
        }

        private void CommonInit(Context context)
        {
            this.SurfaceView = new TextureView(context);
            this.DocumentQuadsView = new DocumentQuadsView(context);
            this.AddView(this.SurfaceView);
            this.AddView(this.DocumentQuadsView);
            this._sensorManager = context.GetSystemService("sensor") as SensorManager;
            this._gravitySensor = this._sensorManager.GetDefaultSensor(SensorType.Gravity);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Children get the parent's full bounds in its own coordinates, so the overlay and
            // preview share one coordinate space.
            this.SurfaceView.Layout(0, 0, r - l, b - t);
            this.DocumentQuadsView.Layout(0, 0, r - l, b - t);
        }

        public int GetPreviewWidth()
        {
            return this._previewSize.Width;
        }

        public int GetPreviewHeight()
        {
            return this._previewSize.Height;
        }

        /// <summary>
        /// A zero in either value throws ArgumentException; otherwise the values are stored and a
        /// new layout pass is requested.
        /// </summary>
        public void SetAspectRatio(int width, int height)
        {
            if (width == 0 || height == 0)
                throw new ArgumentException("Size cannot be negative.");
            this.mRatioWidth = width;
            this.mRatioHeight = height;
            this.RequestLayout();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = Camera2Preview.ResolveSize(this.SuggestedMinimumWidth, widthMeasureSpec);
            int height = Camera2Preview.ResolveSize(this.SuggestedMinimumHeight, heightMeasureSpec);
            this.SetMeasuredDimension(width, height);
            // Without supported sizes the previous _previewSize is kept, and it stays null until a
            // size has been chosen.
            if (this.SupportedPreviewSizes == null)
                return;
            this._previewSize = this.GetOptimalPreviewSize(width, height);
        }

        private Size GetOptimalPreviewSize(int w, int h)
        {
            // This is the ratio of the view; for example, 1920 by 1080 gives about 1.778.
            double targetRatio = (double)w / (double)h;
            if (this.SupportedPreviewSizes == null)
                return null;
            Size optimalSize = null;
            double minDiff = double.MaxValue;
            int height = h;
            foreach (Size supportedPreviewSize in this.SupportedPreviewSizes)
            {
                // In the first pass, only sizes whose ratio differs from the view's by at most
                // 0.2777… qualify, and the one whose height is nearest the view's height wins,
                // with the earlier size kept on ties. For a 1920 by 1080 view, 1440x1080 (ratio
                // 1.333, off by 0.444) is skipped, 1280x720 and 1920x1080 both qualify, and
                // 1920x1080 wins with a height gap of 0.
                if (Math.Abs((double)supportedPreviewSize.Width / (double)supportedPreviewSize.Height - targetRatio) <= 0.2777777777777777 && (double)Math.Abs(supportedPreviewSize.Height - height) < minDiff)
                {
                    optimalSize = supportedPreviewSize;
                    minDiff = (double)Math.Abs(supportedPreviewSize.Height - height);
                }
            }
            // If no size passes the ratio test, the nearest height is taken regardless of ratio;
            // an empty array returns null.
            if (optimalSize == null)
            {
                double fallbackMinDiff = double.MaxValue;
                foreach (Size supportedPreviewSize in this.SupportedPreviewSizes)
                {
                    if ((double)Math.Abs(supportedPreviewSize.Height - height) < fallbackMinDiff)
                    {
                        optimalSize = supportedPreviewSize;
                        fallbackMinDiff = (double)Math.Abs(supportedPreviewSize.Height - height);
                    }
                }
            }
            return optimalSize;
        }

        public void ActiveGravitySensor()
        {
        }

        public void DeactiveGravitySensor()
        {
        }
    }
}
