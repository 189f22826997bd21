/*
 * Draws a textbox annotation: a filled rectangle, a border whose color, width and dash come from
 * MoreInfo, and the text. The text is laid out by an offscreen TextView whose drawing-cache bitmap
 * is copied onto the canvas. All of these objects are made again on every OnDrawContent. The
 * stored rectangles and TextView are released on rotation and when the fill, border, rectangle or
 * text properties change.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Color = Android.Graphics.Color;

namespace Obnevio.Mobile.Droid.Bindings.Views {

    public class TextboxView : AnnotationView<TextboxAnnotationInfo> {

        #region Fields

        private RectF _fillRect;
        private RectF _borderRect;
        /// <summary>
        /// Offscreen TextView used only to render the text into a bitmap; it is never added to a
        /// layout.
        /// </summary>
        private TextView _textBlock;

        #endregion Fields

        #region Constructor

        public TextboxView(Context context, AnnotationInfo info, int pageRotation, float scaleFactor, float displayRatio)
            : base(context, info, pageRotation, scaleFactor, displayRatio) {
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// The resize handle is shown exactly when the annotation can be edited.
        /// </summary>
        public override bool HasResizingHandle => CanEdit;

        public override RectF ContentRectangle {
            get {
                // Document rectangle scaled by DisplayRatio, with no rotation or dp conversion.
                return new RectF(
                            MoreInfo.Rectangle.Left * DisplayRatio,
                            MoreInfo.Rectangle.Top * DisplayRatio,
                            MoreInfo.Rectangle.Right * DisplayRatio,
                            MoreInfo.Rectangle.Bottom * DisplayRatio);
            }
        }

        #endregion Public Properties

        #region Private Methods

        protected override void RotationUpdated() {
            base.RotationUpdated();
            _fillRect?.Dispose();
            _fillRect = null;

            _borderRect?.Dispose();
            _borderRect = null;

            _textBlock?.Dispose();
            _textBlock = null;
        }

        protected override void OnAnnotationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Only properties that change the drawn look release the stored objects; any other
            // property goes straight to the base handler.
            if (e.PropertyName == "FillColor" || e.PropertyName == "Rectangle" || e.PropertyName == "LineColor" || e.PropertyName == "Thickness" || e.PropertyName == "Text") {
                _fillRect?.Dispose();
                _fillRect = null;

                _borderRect?.Dispose();
                _borderRect = null;

                _textBlock?.Dispose();
                _textBlock = null;
            }

            base.OnAnnotationPropertyChanged(sender, e);
        }

        #endregion Private Methods

        #region Protected Methods



        /// <summary>
        /// Draws a visual of the rendered textbox
        /// </summary>
        protected override void OnDrawContent(Android.Graphics.Canvas canvas, Android.Graphics.Rect rect) {
            // Without a canvas or rect nothing is drawn.
            if (canvas is null || rect is null) {
                return;
            }

            // Opacity is a percentage mapped to 0–255 and truncated by the byte cast, so 50 gives
            // 127.5 and then 127.
            float opacity = ((float)MoreInfo.Opacity / 100) * (float)byte.MaxValue;

            _fillRect = new RectF(rect.Left, rect.Top, rect.Right, rect.Bottom);
            _borderRect = new RectF(rect.Left, rect.Top, rect.Right, rect.Bottom);
            // Colors keep red in the lowest byte, and fill and border share the same alpha.
            Color fillColor = new Color((byte)(MoreInfo.FillColor & 255), (byte)(MoreInfo.FillColor >> 8 & 255), (byte)(MoreInfo.FillColor >> 16 & 255), (byte)opacity);
            Color borderColor = new Color((byte)(MoreInfo.LineColor & 255), (byte)(MoreInfo.LineColor >> 8 & 255), (byte)(MoreInfo.LineColor >> 16 & 255), (byte)opacity);

            //set up paints
            Paint fillColorPaint = new Paint { Color = fillColor };
            fillColorPaint.SetStyle(Paint.Style.Fill);

            Paint borderColorPaint = new Paint { Color = borderColor };
            borderColorPaint.SetStyle(Paint.Style.Stroke);
            borderColorPaint.StrokeWidth = MoreInfo.Thickness;

            //set up border style
            float[] dashes = GetPattern(MoreInfo.LineStyle);

            // A null pattern from GetPattern leaves the border solid.
            if (dashes != null) {
                borderColorPaint.SetPathEffect(new DashPathEffect(dashes, 0));
            }

            //set up textbox paint
            Paint textBoxPaint = new Paint() { Color = global::Android.Graphics.Color.Black, TextSize = MoreInfo.TextSize };

            //draw borders and fills
            canvas.DrawRect(_fillRect, fillColorPaint);
            canvas.DrawRect(_borderRect, borderColorPaint);
            //draw the textbox
            _textBlock = new TextView(Context);
            var padding = (int)Setup.ConvertDpToPixel(PaddingDp);
            _textBlock.SetPadding(padding, padding, padding, padding);
            _textBlock.SetText(MoreInfo.Text, TextView.BufferType.Normal);
            // Text size is MoreInfo.TextSize × 3 × DisplayRatio in sp, so 10 at a ratio of 0.5
            // gives 15 sp.
            _textBlock.SetTextSize(Android.Util.ComplexUnitType.Sp, MoreInfo.TextSize * 3 * DisplayRatio);
            _textBlock.SetTextColor(global::Android.Graphics.Color.Black);
            _textBlock.DrawingCacheEnabled = true;
            // The TextView is measured to exactly the canvas size and laid out at 0,0, so its
            // bitmap is drawn from the canvas origin, not from rect's corner.
            _textBlock.Measure(MeasureSpec.MakeMeasureSpec(canvas.Width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(canvas.Height, MeasureSpecMode.Exactly));
            _textBlock.Layout(0, 0, _textBlock.MeasuredWidth, _textBlock.MeasuredHeight);

            // The cache bitmap is released right after drawing and caching is switched off, so the
            // next draw builds a fresh one.
            if (_textBlock.DrawingCache != null) {
                canvas.DrawBitmap(_textBlock.DrawingCache, 0, 0, textBoxPaint);
                _textBlock.DrawingCache.Dispose();
            }

            _textBlock.DrawingCacheEnabled = false;
        }

        #endregion Protected Methods
    }
}
