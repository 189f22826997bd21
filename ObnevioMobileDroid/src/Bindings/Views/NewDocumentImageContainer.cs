/*
 * Displays one document page image with a signature overlay and a cropping overlay stacked above
 * it, all in the same bounds. Assigning Image loads pixels in one of two ways: gallery photos are
 * decoded on the calling thread, and other images go through the image processing service on a
 * worker thread. Both paths end in ImageProcessingFinishCallback on the UI thread, which sets the
 * bitmap, records its size and applies the page orientation as a rotation matrix. Scale, display
 * ratio and the invalidation delegate are passed on to both overlays. ImageChanged reports false
 * when a reload starts and true once the image is settled.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Droid.Util;
using MvvmCross;
using MvvmCross.Plugin.File;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using static Android.Provider.MediaStore;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    using Context = Android.Content.Context;
    public class NewDocumentImageContainer : ViewGroup
    {
        /// <summary>
        /// Displayed size after rotation. It equals the unrotated size for up and down orientations
        /// and is swapped for left and right. NewDocumentImageScrollView lays the container out at
        /// exactly this size.
        /// </summary>
        public int ImageWidth;
        public int ImageHeight;
        /// <summary>
        /// Size of the decoded bitmap before any orientation is applied, or zero when decoding
        /// produced nothing.
        /// </summary>
        public int UnrotatedImageWidth;
        public int UnrotatedImageHeight;
        public ImageView ImageView;
        public SignatureOverlayView SignatureOverlayView;
        public CroppingOverlayView CroppingOverlayView;

        /// <summary>
        /// Both services are resolved from the MvvmCross IoC container by field initializers, which
        /// run before any constructor body. They must therefore be registered before this view is
        /// created.
        /// </summary>
        private readonly IMvxFileStore _fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
        private readonly IImageProcessingService _imageProcessingService = Mvx.IoCProvider.Resolve<IImageProcessingService>();
        private Action _invalidateScrollViewAction;
        private float _scaleFactor;
        private float _displayRatio;
        private NewDocumentImage _image;
        private bool _shouldDispose = false;
        private bool _shouldShowCroppingArea = false;
        private ImageOrientation _orientation;
        private ImageProcessingOption _processingOption;

        /// <summary>
        /// Every constructor, including the one used when the runtime wraps an existing Java
        /// object, calls Initialize, so the three child views exist however the view is created.
        /// </summary>
        public NewDocumentImageContainer(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public NewDocumentImageContainer(Context context) : base(context)
        {
            Initialize();
        }

        public NewDocumentImageContainer(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public NewDocumentImageContainer(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public NewDocumentImageContainer(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        /// <summary>
        /// Builds the children in drawing order: image at index 0, signature overlay at 1, and
        /// cropping overlay at 2 on top. AddViewInLayout adds them without requesting a new layout
        /// pass. The overlays read the matrix through a delegate rather than holding a copy, so
        /// they see each new matrix that ApplyOrientation installs.
        /// </summary>
        protected void Initialize()
        {
            ImageView = new ImageView(Context);
            ImageView.SetScaleType(ImageView.ScaleType.Matrix);
            ImageView.ImageMatrix = new Matrix();
            SignatureOverlayView = new SignatureOverlayView(Context)
            {
                GetImageRotationMatrix = () => ImageView.ImageMatrix
            };
            CroppingOverlayView = new CroppingOverlayView(Context)
            {
                GetImageRotationMatrix = () => ImageView.ImageMatrix
            };

            AddViewInLayout(ImageView, 0, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
            AddViewInLayout(SignatureOverlayView, 1, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
            AddViewInLayout(CroppingOverlayView, 2, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
        }

        /// <summary>
        /// The delegate is also handed to both overlays. ApplyOrientation invokes it without a null
        /// check, so it must be assigned before an image finishes loading or the orientation
        /// changes.
        /// </summary>
        public Action InvalidateScrollViewAction
        {
            get => this._invalidateScrollViewAction;
            set
            {
                this._invalidateScrollViewAction = value;
                SignatureOverlayView.InvalidateScrollViewAction = value;
                CroppingOverlayView.InvalidateScrollViewAction = value;
            }
        }

        /// <summary>
        /// Every child fills the container's bounds. The overlays are measured with exact specs
        /// equal to those bounds before layout, so their measured size matches the size they are
        /// drawn at; the ImageView is laid out directly.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            int widthSpec = View.MeasureSpec.MakeMeasureSpec(right - left, MeasureSpecMode.Exactly); ;
            int heightSpec = View.MeasureSpec.MakeMeasureSpec(bottom - top, MeasureSpecMode.Exactly); ;

            ImageView.Layout(0, 0, right - left, bottom - top);

            SignatureOverlayView.Measure(widthSpec, heightSpec);
            SignatureOverlayView.Layout(0, 0, right - left, bottom - top);

            CroppingOverlayView.Measure(widthSpec, heightSpec);
            CroppingOverlayView.Layout(0, 0, right - left, bottom - top);
        }

        public ICommand SelectSignatureCommand
        {
            get { return SignatureOverlayView.SelectSignatureCommand; }
            set { SignatureOverlayView.SelectSignatureCommand = value; }
        }

        /// <summary>
        /// Kept in step on both overlays so their touch handling uses the same zoom as the drawn
        /// image.
        /// </summary>
        public float ScaleFactor
        {
            get { return this._scaleFactor; }
            set
            {
                this._scaleFactor = value;
                SignatureOverlayView.ScaleFactor = value;
                CroppingOverlayView.ScaleFactor = value;
            }
        }

        public float DisplayRatio
        {
            get { return this._displayRatio; }
            set
            {
                this._displayRatio = value;
                SignatureOverlayView.DisplayRatio = value;
                CroppingOverlayView.DisplayRatio = value;
            }
        }

        /// <summary>
        /// Assigning the same instance does nothing, which also keeps the CroppingPointsChanged
        /// handler from being attached twice. The previous image is unsubscribed before the field
        /// changes.
        /// </summary>
        public NewDocumentImage Image
        {
            get => _image;
            set
            {
                if (_image == value)
                {
                    return;
                }

                if (_image != null)
                {
                    _image.CroppingPointsChanged -= OnCroppingPointsChanged;
                }

                _image = value;

                // Null clears the signatures and releases the current bitmap; no ImageChanged is
                // raised on this path.
                if (_image == null)
                {
                    SignatureOverlayView.Signatures = null;
                    SetImage(null);
                    return;
                }

                _image.CroppingPointsChanged += OnCroppingPointsChanged;
                SignatureOverlayView.Signatures = value.Signatures;

                // Gallery images are decoded on the calling thread, re-encoded to JPEG bytes and
                // handed to the same callback as processed images. The bytes are taken before the
                // bitmap is recycled and released by the using block.
                if (_image.IsFromGallery)
                {
                    using (Bitmap bitmap = BitmapUtil.TryDecodeSampledBitmapFromUri(Android.Net.Uri.WithAppendedPath(Images.Media.ExternalContentUri, Convert.ToString(_image.GalleryPhotoId))))
                    {
                        byte[] imageBytes = BitmapUtil.GetBytes(bitmap, Bitmap.CompressFormat.Jpeg);
                        ((Android.App.Activity)Context).RunOnUiThread(() => ImageProcessingFinishCallback(imageBytes));
                        bitmap?.Recycle();
                    }
                }
                else
                {
                    // Signalling not-ready first lets listeners reset before the background result
                    // arrives. The bytes are then marshalled to the UI thread because the callback
                    // touches views.
                    OnImageChanged(false);

                    Task.Run(async () =>
                        {
                            byte[] imageBytes = await _imageProcessingService.GetProcessedImageAsync(_image);
                            ((Android.App.Activity)Context).RunOnUiThread(() => ImageProcessingFinishCallback(imageBytes));
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Points are pushed only while the overlay is shown; when cropping is turned on later,
        /// ShouldShowCroppingArea copies the current points itself.
        /// </summary>
        private void OnCroppingPointsChanged(object sender, EventArgs e)
        {
            if (ShouldShowCroppingArea)
            {
                CroppingOverlayView.CroppingPoints = Image.CroppingPoints;
            }
        }

        /// <summary>
        /// Releases the previous bitmap, then shows the new one; passing null only releases. The
        /// view is pointed at a resource first so that it never holds a recycled bitmap.
        /// </summary>
        private void SetImage(Bitmap bitmap)
        {
            if (ImageView.Drawable is BitmapDrawable drawable)
            {
                Bitmap oldBitmap = drawable.Bitmap;
                if (oldBitmap != null)
                {
                    ImageView.SetImageResource(Resource.Drawable.splashIcon); //set to this so that the previous image is collected in the garbage collection below
                    using (oldBitmap)
                    {
                        oldBitmap.Recycle();
                    }
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }

            // Below API level 22 the bitmap is replaced by a copy scaled to 99 percent, so
            // 1000×800 becomes 990×792, and the input is recycled. Callers must not use the bitmap
            // they passed in afterward.
            if (bitmap != null && (int)Build.VERSION.SdkInt < 22)
            {
                /**
                * for some reason, not all devices will display the image as expected.
                * it seems that some certain dimensions of the image will cause an empty white space in the image.
                * for now, looked like the following solution fixes the issue:
                */
                var oldBitmap = bitmap;
                bitmap = Bitmap.CreateScaledBitmap(bitmap, (int)(bitmap.Width * 0.99), (int)(bitmap.Height * 0.99), false);
                oldBitmap.Recycle();
            }
            ImageView.SetImageBitmap(bitmap);
        }

        public event Action<bool> ImageChanged;

        /// <summary>
        /// A false argument means a reload has started; true means the image and its size are
        /// ready.
        /// </summary>
        private void OnImageChanged(bool isReady)
        {
            ImageChanged?.Invoke(isReady);
        }

        /// <summary>
        /// Setting true releases the displayed bitmap at once. Setting false only records the flag
        /// and does not reload.
        /// </summary>
        public bool ShouldDispose
        {
            get => _shouldDispose;
            set
            {
                _shouldDispose = value;
                if (_shouldDispose)
                {
                    SetImage(null);
                }
            }
        }

        /// <summary>
        /// Turning this on reads Image.CroppingPoints, so an Image must be assigned first. Turning
        /// it off hides the overlay and clears its points.
        /// </summary>
        public bool ShouldShowCroppingArea
        {
            get => _shouldShowCroppingArea;
            set
            {
                _shouldShowCroppingArea = value;
                CroppingOverlayView.Visibility = _shouldShowCroppingArea ? ViewStates.Visible : ViewStates.Invisible;
                CroppingOverlayView.CroppingPoints = ShouldShowCroppingArea ? Image.CroppingPoints : null;
            }
        }

        public bool ShouldShowGrid
        {
            get => CroppingOverlayView.ShouldShowGrid;
            set => CroppingOverlayView.ShouldShowGrid = value;
        }

        /// <summary>
        /// Equal values return early. ApplyOrientation stores the new value before PageRotation is
        /// computed, so the formula reads the new orientation: its numeric value minus one, modulo
        /// 4, times 90 degrees.
        /// </summary>
        public ImageOrientation Orientation
        {
            get => _orientation;
            set
            {
                if (_orientation == value)
                {
                    return;
                }

                ApplyOrientation(value);
                SignatureOverlayView.PageRotation = (((int)Orientation) - 1) % 4 * 90;
                OnImageChanged(true);
            }
        }

        /// <summary>
        /// Rotates the image inside the ImageView with a matrix and swaps the displayed size for
        /// quarter turns. Mirrored variants take the same rotation as their base orientation, and
        /// no flip is added.
        /// </summary>
        protected void ApplyOrientation(ImageOrientation orientation)
        {
            _orientation = orientation;
            Matrix matrix = new Matrix();
            switch (Orientation)
            {
                case ImageOrientation.Up:
                case ImageOrientation.UpMirrored:

                    ImageWidth = UnrotatedImageWidth;
                    ImageHeight = UnrotatedImageHeight;
                    break;

                case ImageOrientation.Right:
                case ImageOrientation.RightMirrored:

                    // Pivoting at (h/2, h/2) puts the quarter-turned image exactly in an h-by-w
                    // box at the origin. For a 400×300 bitmap, corner (0,0) maps to (300,0) and
                    // (400,300) maps to (0,400), filling 300 wide by 400 tall.
                    matrix.SetRotate(90, UnrotatedImageHeight / 2f, UnrotatedImageHeight / 2f);
                    ImageWidth = UnrotatedImageHeight;
                    ImageHeight = UnrotatedImageWidth;
                    break;

                case ImageOrientation.Down:
                case ImageOrientation.DownMirrored:

                    // A half turn about the centre keeps the image in place, so the size is
                    // unchanged.
                    matrix.SetRotate(180, UnrotatedImageWidth / 2f, UnrotatedImageHeight / 2f);
                    ImageWidth = UnrotatedImageWidth;
                    ImageHeight = UnrotatedImageHeight;
                    break;

                case ImageOrientation.Left:
                case ImageOrientation.LeftMirrored:

                    // Pivoting at (w/2, w/2) maps (x, y) to (y, w − x), which again fills an
                    // h-by-w box with its top-left corner at the origin.
                    matrix.SetRotate(270, UnrotatedImageWidth / 2f, UnrotatedImageWidth / 2f);
                    ImageWidth = UnrotatedImageHeight;
                    ImageHeight = UnrotatedImageWidth;
                    break;
            }

            ImageView.ImageMatrix = matrix;
            InvalidateScrollViewAction();
        }

        /// <summary>
        /// Every assignment, even of the current value, starts a fresh processing pass of the
        /// current image and reports not-ready until the callback finishes.
        /// </summary>
        public ImageProcessingOption ProcessingOption
        {
            get { return _processingOption; }
            set
            {
                _processingOption = value;
                OnImageChanged(false);

                Task.Run(async () =>
                    {
                        byte[] imageBytes = await _imageProcessingService.GetProcessedImageAsync(_image);
                        ((Android.App.Activity)Context).RunOnUiThread(() => ImageProcessingFinishCallback(imageBytes));
                    }
                );
            }
        }

        /// <summary>
        /// Runs on the UI thread. Null or empty bytes fall back to the unprocessed file at
        /// Image.FileLocation; if that also fails, the bitmap stays null and all sizes become zero.
        /// </summary>
        private void ImageProcessingFinishCallback(byte[] bytes)
        {
            Bitmap bitmap = null;
            int height = 0;
            int width = 0;
            if (bytes == null || bytes.Length == 0)
            {
                if (Image != null && _fileStore.TryReadBinaryFile(Image.FileLocation, out byte[] fileBytes))
                {
                    bitmap = BitmapUtil.TryDecodeSampledBitmapFromBytes(fileBytes, out width, out height);
                }
            }
            else
            {
                bitmap = BitmapUtil.TryDecodeSampledBitmapFromBytes(bytes, out width, out height);
            }

            SetImage(bitmap);

            if (bitmap != null)
            {
                UnrotatedImageWidth = ImageWidth = bitmap.Width;
                UnrotatedImageHeight = ImageHeight = bitmap.Height;
            }
            else
            {
                UnrotatedImageWidth = ImageWidth = 0;
                UnrotatedImageHeight = ImageHeight = 0;
            }

            // This is the decoded bitmap width over the width the decoder reported. When nothing
            // decoded, both are zero and the float division yields NaN rather than throwing.
            DisplayRatio = (float)UnrotatedImageWidth / width;
            // The image's stored orientation is reapplied to the freshly sized bitmap by calling
            // ApplyOrientation directly. This skips the Orientation setter's equality check and
            // leaves SignatureOverlayView.PageRotation unchanged.
            if (Image != null)
            {
                ApplyOrientation(Image.Orientation);
            }
            OnImageChanged(true);
        }
    }
}
