using Android.Content;
using Android.Graphics;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Droid.Util;
using static Obnevio.Mobile.Core.Model.BusinessLayer.Upload.Signature;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    /// <summary>
    /// A view that represent the signature model
    /// </summary>
    public class SignatureView : DraggableView
    {
        /// <summary>
        /// The signature model, should not be null
        /// </summary>
        Signature _signature;

        /// <summary>
        /// The cached bitmap, generagted when needed
        /// </summary>
        Bitmap _bitmap;

        /// <summary>
        /// Gets the signature model from this view
        /// </summary>
        public Signature Signature
        {
            get { return _signature; }
        }

        /// <summary>
        /// Creates a signature view with a signature model
        /// </summary>
        /// <param name="context">The current Android context</param>
        /// <param name="signature">The signature model, should not be null</param>
        /// <param name="pageRotation">The page rotation of current page</param>
        /// <param name="scaleFactor">The scale factor of current page, that is usually the zoom value of a PDF viewer</param>
        /// <param name="displayRatio">The ratio of current page size to the viewing space</param>
        public SignatureView(Context context, Signature signature, int pageRotation, float scaleFactor, float displayRatio) : base(context, pageRotation, scaleFactor, displayRatio)
        {
            _signature = signature;
            // The handler is never removed in the shown code, so the model holds a reference to
            // this view.
            _signature.PropertyChanged += OnSignaturePropertyChanged;
        }

        /// <summary>
        /// The Enabled and border state are taken from the model here and then kept in step by the
        /// property-changed handler.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            Enabled = !_signature.IsSaved;
            ShouldShowBorder = _signature.IsSelected;
        }

        /// <summary>
        /// Whether this signature has a resizing handle
        /// </summary>
        public override bool HasResizingHandle
        {
            get { return true; }
        }

        public override bool CanEdit
        {
            get { return !_signature.IsSaved; }
        }

        /// <summary>
        /// Gets the content (border not included) coordinate of this signature
        /// </summary>
        public override RectF ContentRectangle
        {
            // Model coordinates are in page units; multiplying by DisplayRatio gives view pixels.
            get { return new RectF(
                                    (float)_signature.Rectangle.Left * DisplayRatio,
                                    (float)_signature.Rectangle.Top * DisplayRatio,
                                    (float)_signature.Rectangle.Right * DisplayRatio,
                                    (float)_signature.Rectangle.Bottom * DisplayRatio); }
        }

        /// <summary>
        /// Observes the signature model that owns this view for property change
        /// </summary>
        /// <param name="sender">The signature object</param>
        /// <param name="e">The event detail</param>
        private void OnSignaturePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_signature.IsSaved))
            {
                Enabled = !_signature.IsSaved;
            }
            else if (e.PropertyName == nameof(_signature.IsSelected))
            {
                ShouldShowBorder = _signature.IsSelected;
            }
        }

        /// <summary>
        /// Called when the content should be drawn
        /// </summary>
        /// <param name="canvas">The canvas the content should be drawed on</param>
        /// <param name="rect">The rectangle of the content</param>
        protected override void OnDrawContent(Canvas canvas, Rect rect)
        {
            var drawingRect = rect;
            var pivotX = 0;
            var pivotY = 0;

            //On rotated cases
            canvas.Save();
            // The signature rotation and the page rotation are added; only the totals 90, 180 and
            // 270 set a pivot, so other totals rotate about the origin.
            var rotation = _signature.Rotation + PageRotation;
            switch (rotation)
            {
                case 90:
                    pivotX = Width / 2;
                    // With both pivot values set to half the width, a 90 degree turn lands a rect
                    // of height Width and width Height back in the view.
                    pivotY = Width / 2;
                    // At 90 and 270 degrees the width and height swap, so content is drawn into a
                    // transposed rectangle that the rotation turns back into the bounds.
                    drawingRect = new Rect(rect.Left, rect.Top, rect.Left + rect.Height(), rect.Top + rect.Width());
                    break;
                case 180:
                    pivotX = Width / 2;
                    pivotY = Height / 2;
                    break;
                case 270:
                    pivotX = Height / 2;
                    pivotY = Height / 2;
                    drawingRect = new Rect(rect.Left, rect.Top, rect.Left + rect.Height(), rect.Top + rect.Width());
                    break;
            }
            canvas.Rotate(_signature.Rotation + PageRotation, pivotX, pivotY);

            //On different type of signatures
            switch (_signature.Type)
            {
                case SignatureType.Image:
                    // The decoded bitmap is cached, so a later change to the Data does not show
                    // until a new view is made.
                    if (_bitmap == null)
                    {
                        _bitmap = BitmapUtil.TryDecodeSampledBitmapFromBytes(_signature.Data);
                    }
                    // If decoding fails nothing is drawn; this return also skips Restore, so the
                    // canvas save is left unbalanced.
                    if (_bitmap == null)
                        return;
                    canvas.DrawBitmap(_bitmap, null, drawingRect, new Paint());
                    break;
                case SignatureType.Date:
                case SignatureType.Text:
                    var signaturePaint = FontUtil.GetTextPaint(FontUtil.GetFontColor(_signature.Color, Context), FontUtil.GetTextTypeface(_signature.Font, Context), 60f);
                    var bounds = new Rect();
                    // The paint starts at 60 and is then sized to fit the rectangle before the
                    // bounds are measured.
                    FontUtil.GetTextSize(_signature.Text, drawingRect.Width(), drawingRect.Height(), signaturePaint);
                    signaturePaint.GetTextBounds(_signature.Text, 0, _signature.Text.Length, bounds);
                    // Subtracting the bounds offset puts the ink's top-left corner on the
                    // rectangle corner instead of the baseline.
                    canvas.DrawText(_signature.Text, drawingRect.Left - bounds.Left, drawingRect.Top - bounds.Top, signaturePaint);
                    break;
            }
            canvas.Restore();
        }
    }
}
