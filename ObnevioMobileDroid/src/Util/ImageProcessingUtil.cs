/*
 * Does the Android-side image work for documents. It resizes images to PNG, reads image
 * dimensions, scores blur on a small pixel sample, measures signatures, and burns signatures onto
 * a processed page as JPEG. Construction runs a process-wide hardware check once, guarded by a
 * static lock. The cached tri-state result drives IsImageProcessingEnabled and decides whether the
 * base class's services are initialized. The async entry points map local paths to native paths
 * through IMvxFileStore on the calling thread. They then decode on the thread pool via Task.Run,
 * except burning signatures, which runs on the UI thread because it draws Android views.
 */
using Android.App;
using Android.Graphics;
using ImageProcessing;
using Java.IO;
using Java.Nio;
using Java.Util;
using Java.Util.Concurrent;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Droid.Bindings.Views;
using LorriVia;
using Microsoft.AppCenter.Analytics;
using MvvmCross.Platforms.Android;
using MvvmCross.Plugin.File;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AndroidFile = Java.IO.File;
using AndroidUri = Android.Net.Uri;

namespace Obnevio.Mobile.Droid.Util
{
    using BitmapFactory = Android.Graphics.BitmapFactory;
    using Bitmap = Android.Graphics.Bitmap;
    public class ImageProcessingUtil : LorriVia.ImageProcessingUtil, IImageProcessingUtil
    {
        #region Private fields

        /// <summary>
        /// Passed to every AutoTracer as the class part of the trace name.
        /// </summary>
        private static readonly string _className = "ImageProcessingUtil";

        /// <summary>
        /// The check result is tri-state. Unknown means no check has run yet in this process, while
        /// Yes and No are final.
        /// </summary>
        private const int HardwareCheckResultUnknown = 0;
        private const int HardwareCheckResultYes = 1;
        private const int HardwareCheckResultNo = -1;

        /// <summary>
        /// Static, so every instance shares one check. The lock makes the check-and-set in
        /// HardwareFeatureCheck atomic across threads.
        /// </summary>
        private static object m_staticLock = new object();
        private static int m_hardwareCheckResult = HardwareCheckResultUnknown;

        #endregion Private fields

        #region Private methods

        /// <summary>
        /// CallerMemberName fills in the calling method's name, so a call from HardwareFeatureCheck
        /// traces under that name without passing it.
        /// </summary>
        private static AutoTracer GetAutoTracer([CallerMemberName] string methodName = "")
        {
            return new AutoTracer(_className, methodName, true, true, true, false);
        }

        #endregion Private methods

        #region Public properties


        /// <summary>
        /// Both Unknown and No read as disabled; only a passed check enables processing.
        /// </summary>
        public override bool IsImageProcessingEnabled => m_hardwareCheckResult == HardwareCheckResultYes;

        #endregion Public properties

        #region Public methods

        public Task<byte[]> ResizeAsync(byte[] buffer, int maxWidth, int maxHeight)
        {
            return Task.Run(() =>
            {
                // The stream is supplied through a factory so that Resize opens it on the worker
                // thread.
                return Resize(() => { return new MemoryStream(buffer); }, maxWidth, maxHeight);
            });
        }

        public Task<byte[]> ResizeAsync(string localPath, int maxWidth, int maxHeight)
        {
            var mvxFileStore = MvvmCross.Mvx.IoCProvider.Resolve<IMvxFileStore>();
            string nativePath = mvxFileStore.NativePath(localPath);

            return Task.Run(() =>
            {
                return Resize(() => { return Android.App.Application.Context.ContentResolver.OpenInputStream(AndroidUri.Parse("file://" + nativePath)); }, maxWidth, maxHeight);
            });
        }

        public Task<double> GetBlurValAsync(string localPath, int sampleWidth, int sampleHeight)
        {
            var mvxFileStore = MvvmCross.Mvx.IoCProvider.Resolve<IMvxFileStore>();
            string nativePath = mvxFileStore.NativePath(localPath);

            return Task.Run(() =>
            {
                return GetBlurVal(nativePath, sampleWidth, sampleHeight);
            });
        }

        /// <summary>
        /// The file is opened twice because the bounds-only pass consumes the first stream. That
        /// pass decodes no pixels and only fills OutWidth and OutHeight, which
        /// CalculateInSampleSize then reads.
        /// </summary>
        public Bitmap DecodeSampledBitmapFromResource(string nativePath, int reqWidth, int reqHeight)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            var fileStreamForBound = Android.App.Application.Context.ContentResolver.OpenInputStream(AndroidUri.Parse("file://" + nativePath));
            BitmapFactory.Options options = new BitmapFactory.Options();
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeStream(fileStreamForBound, null, options);

            // Calculate inSampleSize
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            // Decode bitmap with inSampleSize set
            var fileStreamForDecode = Android.App.Application.Context.ContentResolver.OpenInputStream(AndroidUri.Parse("file://" + nativePath));
            options.InJustDecodeBounds = false;
            return BitmapFactory.DecodeStream(fileStreamForDecode, null, options);
        }

        /// <summary>
        /// Returns the largest power of two that keeps both sampled sides at or above the request.
        /// For 4000x3000 with a 500x500 request, the halves are 2000x1500. The factor becomes 2,
        /// then 4, and stops because 1500/4=375 is under 500, so 4 is returned and decodes to
        /// 1000x750. Images already within the request get 1.
        /// </summary>
        public int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;

            if (height > reqHeight || width > reqWidth)
            {
                // Calculate the largest inSampleSize value that is a power of 2 and keeps bost
                // height and width larger than the requested height and width.
                int halfHeight = height / 2;
                int halfWidth = width / 2;

                while ((halfHeight / inSampleSize) >= reqHeight && (halfWidth / inSampleSize) >= reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return inSampleSize;
        }

        private double GetBlurVal(string nativePath, int sampleWidth, int sampleHeight)
        {
            // The sampled decode is only near the target size. CreateScaledBitmap then forces the
            // exact sample dimensions without filtering, so the pixel array length below matches
            // sampleWidth*sampleHeight*4.
            Bitmap image = DecodeSampledBitmapFromResource(nativePath, sampleWidth, sampleHeight);
            Bitmap scaledBmp = Bitmap.CreateScaledBitmap(image, sampleWidth, sampleHeight, false);
            image.Dispose();

            ByteBuffer buffer = ByteBuffer.Allocate(scaledBmp.Width * scaledBmp.Height * 4);
            // CopyPixelsToBuffer advances the buffer position. Mark here and Reset after rewind to
            // the start, so that Get reads the copied pixels from byte 0.
            buffer.Mark();
            scaledBmp.CopyPixelsToBuffer(buffer);
            scaledBmp.Dispose();
            buffer.Reset();

            byte[] imageData = new byte[sampleWidth * sampleHeight * 4];
            buffer.Get(imageData);
            buffer.Dispose();

            // The sample dimensions are passed so that the score covers the full sample.
            return MvvmCross.Mvx.IoCProvider.Resolve<IBlurValueCalculator>().ConvolutionFilter(imageData, sampleWidth, sampleHeight);
        }

        /// <summary>
        /// Decodes the full image and scales it down to fit within maxWidth x maxHeight while
        /// keeping the aspect ratio. For example, 4000x3000 with a 1000x1000 limit gives ratios
        /// 0.25 and 0.333. The smaller ratio, 0.25, wins and yields 1000x750. Images already inside
        /// the limit are only re-encoded.
        /// </summary>
        private byte[] Resize(Func<Stream> getStream, int maxWidth, int maxHeight)
        {
            BitmapFactory.Options options = new BitmapFactory.Options();
            options.InJustDecodeBounds = false;
            // InScaled false stops Android from applying density scaling, so Width and Height are
            // the file's real pixel size.
            options.InScaled = false;
            Bitmap image = BitmapFactory.DecodeStream(getStream(), null, options);

            int width = image.Width;
            int height = image.Height;

            double maximumWidthRatio = (double)maxWidth / width;
            double maximumHeightRatio = (double)maxHeight / height;
            double ratioToScale = Math.Min(maximumWidthRatio, maximumHeightRatio);

            // A zero limit means "no limit" on that side. Without this, the zero ratio would win
            // the Math.Min and shrink the image to nothing. For example, maxWidth 0 and maxHeight
            // 600 on an 800x1200 image use 0.5 and give 400x600.
            if (maxWidth == 0)
                ratioToScale = maximumHeightRatio;

            if (maxHeight == 0)
                ratioToScale = maximumWidthRatio;

            // Only downscaling happens; a ratio of 1 or more leaves the bitmap untouched.
            if (ratioToScale < 1)
            {
                int heightResized = (int)Math.Floor((height * ratioToScale));
                int widthResized = (int)Math.Floor((width * ratioToScale));

                image = scaleBitmap(image, widthResized, heightResized);
            }

            MemoryStream bitmapStream = new MemoryStream();
            // PNG is lossless, so repeated resizes add no compression artifacts.
            image.Compress(Bitmap.CompressFormat.Png, 100, bitmapStream);
            byte[] bitmapData = bitmapStream.ToArray();

            return bitmapData;
        }

        /// <summary>
        /// Stretches the bitmap onto a new ARGB_8888 canvas of exactly newWidth x newHeight, with
        /// independent X and Y ratios pivoting at the origin. The caller must pass proportional
        /// sizes to keep the aspect ratio. Filtering and antialiasing smooth the downscaled result.
        /// </summary>
        public static Bitmap scaleBitmap(Bitmap bitmap, int newWidth, int newHeight)
        {
            Bitmap scaledBitmap = Bitmap.CreateBitmap(newWidth, newHeight, Bitmap.Config.Argb8888);

            float ratioX = (float)newWidth / bitmap.Width;
            float ratioY = (float)newHeight / bitmap.Height;
            float middleX = 0.0f;
            float middleY = 0.0f;

            Matrix scaleMatrix = new Matrix();
            scaleMatrix.SetScale(ratioX, ratioY, middleX, middleY);

            Canvas canvas = new Canvas(scaledBitmap);
            canvas.Matrix = scaleMatrix;

            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Dither = true;
            paint.FilterBitmap = true;

            canvas.DrawBitmap(bitmap, 0.0f, 0.0f, paint);

            return scaledBitmap;
        }

        /// <summary>
        /// Fits the width exactly and centers vertically. For 1000x500 into 500x500, the scale is
        /// 0.5, the drawn height is 250, and the vertical offset is (500-250)/2=125. PreScale after
        /// PostTranslate makes the scale apply first and the translation second, so the offset is
        /// in target pixels.
        /// </summary>
        private Bitmap ResizeBitmap(Bitmap originalImage, int widthToScale, int heightToScale)
        {
            Bitmap scaledBitmap = Bitmap.CreateBitmap(widthToScale, heightToScale, Bitmap.Config.Argb8888);

            float originalWidth = originalImage.Width;
            float originalHeight = originalImage.Height;

            var canvas = new Canvas(scaledBitmap);

            // Calculate scaling ratio.
            float scaleXRatio = widthToScale / originalWidth;

            // Calculate the vertical translate that would fit a picture on our scaled canvas.
            float centerJustificationTranslateX = 0;
            float centerJustificationTranslateY = (heightToScale - (originalHeight * scaleXRatio)) / 2;
            var matrix = new Matrix();
            matrix.PostTranslate(centerJustificationTranslateX, centerJustificationTranslateY);
            matrix.PreScale(scaleXRatio, scaleXRatio);
            var paint = new Paint();
            paint.FilterBitmap = true;
            canvas.DrawBitmap(originalImage, matrix, paint);

            return scaledBitmap;
        }

        /// <summary>
        /// Width comes first and height second in the tuple. Only the header is decoded, so no
        /// pixel memory is allocated.
        /// </summary>
        public Task<Tuple<int, int>> GetImageSizeAsync(byte[] buffer)
        {
            return Task.Run(() =>
            {
                var stream = new MemoryStream(buffer);
                return GetImageSize(stream);
            });
        }

        public Task<Tuple<int, int>> GetImageSizeAsync(string localPath)
        {
            var mvxFileStore = MvvmCross.Mvx.IoCProvider.Resolve<IMvxFileStore>();
            string nativePath = mvxFileStore.NativePath(localPath);

            return Task.Run(() =>
            {
                using (Stream stream = Android.App.Application.Context.ContentResolver.OpenInputStream(AndroidUri.Parse("file://" + nativePath)))
                {
                    return GetImageSize(stream);
                }
            });
        }

        /// <summary>
        /// Measures the natural size of a signature on the thread pool. Text uses a 30 text size
        /// and dates use 50, measured with GetTextBounds in the signature's color and font. Images
        /// report their decoded pixel size, or 0x0 when they cannot be decoded. Other types also
        /// get 0x0. Exceptions reach the caller through TrySetException instead of being lost in
        /// the detached Task.Run.
        /// </summary>
        public Task<Tuple<float, float>> GetDefaultSignatureSize(Signature signature)
        {
            var taskCompleteSource = new TaskCompletionSource<Tuple<float, float>>();
            Task.Run(() =>
            {
              try
              {
                switch (signature.Type)
                {
                    case SignatureType.Text:
                    case SignatureType.Date:
                        {
                            // The typeface is loaded against the current top activity, so a
                            // visible activity is needed while this runs.
                            var textPaint = FontUtil.GetTextPaint(FontUtil.GetFontColor(signature.Color, Android.App.Application.Context), FontUtil.GetTextTypeface(signature.Font, MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity), signature.Type == SignatureType.Text ? 30f : 50f);
                            var bounds = new Rect();
                            textPaint.GetTextBounds(signature.Text, 0, signature.Text.Length, bounds);
                            taskCompleteSource.SetResult(new Tuple<float, float>(bounds.Width(), bounds.Height()));
                        }
                        break;
                    case SignatureType.Image:
                        {
                            int width = 0, height = 0;
                            Bitmap bitmap = BitmapUtil.TryDecodeSampledBitmapFromBytes(signature.Data, out width, out height);
                            if (bitmap == null)
                            {
                                taskCompleteSource.SetResult(new Tuple<float, float>(0, 0));
                                // Returning from the lambda ends the work once the result is set;
                                // the break below is not reached.
                                return;
                            }
                            taskCompleteSource.SetResult(new Tuple<float, float>(bitmap.Width, bitmap.Height));
                        }
                        break;
                    default:
                        taskCompleteSource.SetResult(new Tuple<float, float>(0, 0));
                        break;
                }
              }
              catch (Exception e)
              {
                taskCompleteSource.TrySetException(e);
              }
            });
            return taskCompleteSource.Task;
        }

        /// <summary>
        /// Renders every signature onto the processed page image and returns it as JPEG. Returns
        /// null when there is no image or no signature list, or when the processed image cannot be
        /// decoded. This runs on the UI thread because SignatureView is an Android view.
        /// </summary>
        public Task<byte[]> BurnSignature(NewDocumentImage newDocumentImage)
        {
            var taskCompleteSource = new TaskCompletionSource<byte[]>();
            MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.RunOnUiThread(async () =>
            {
                if (newDocumentImage == null || newDocumentImage.Signatures == null)
                {
                    taskCompleteSource.SetResult(null);
                    return;
                }
                // The await resumes inside the RunOnUiThread lambda, so the rest of the drawing
                // continues in that same context.
                var imgBytes = await MvvmCross.Mvx.IoCProvider.Resolve<IImageProcessingService>().GetProcessedImageAsync(newDocumentImage);
                int width = 0, height = 0;
                using (var bitmapOrigin = BitmapUtil.TryDecodeSampledBitmapFromBytes(imgBytes, out width, out height))
                {
                    if (bitmapOrigin == null)
                    {
                        taskCompleteSource.SetResult(null);
                        return;
                    }
                    int DpiScaleForSignatureView = 0;
                    int widthScale = bitmapOrigin.Width;
                    int heightScale = bitmapOrigin.Height;
                    // The ratio of the decoded bitmap width to the width reported by the decoder
                    // is passed to each SignatureView as its scale. For example, a width decoded
                    // as 1000 against a reported 2000 gives 0.5.
                    float scale = (float)widthScale / width;
                    // A Canvas can only draw into a mutable bitmap, so the decoded page is copied
                    // as mutable ARGB_8888 before drawing. The original is recycled right after,
                    // since only the copy is needed.
                    using (var croppedBitmap = bitmapOrigin.Copy(Bitmap.Config.Argb8888, true))
                    {
                        using (var canvas = new Canvas(croppedBitmap))
                        {
                            bitmapOrigin.Recycle();
                            foreach (var signature in newDocumentImage.Signatures)
                            {
                                // Signatures without a rectangle have no placement and are skipped
                                // instead of failing the whole page.
                                if (signature == null || signature.Rectangle == null)
                                    continue;
                                var signatureView = new SignatureView(Android.App.Application.Context, signature, DpiScaleForSignatureView, 1, scale);
                                var signatureRect = signatureView.ContentRectangle;
                                // A negative inset grows the rectangle by the padding on every
                                // side, so the view's padded border is not clipped.
                                signatureRect.Inset(-signatureView.PaddingPixel, -signatureView.PaddingPixel);
                                signatureView.Layout(0, 0, (int)signatureRect.Width(), (int)signatureRect.Height());
                                // Saving before the translate and restoring after keeps each
                                // signature's offset from adding up on the shared canvas.
                                int savedCount = canvas.SaveCount;
                                canvas.Save();
                                canvas.Translate(signatureRect.Left, signatureRect.Top);
                                signatureView.Draw(canvas);
                                canvas.RestoreToCount(savedCount);
                            }
                        }
                        // The page is encoded as JPEG only after the canvas is disposed and every
                        // signature has been drawn.
                        imgBytes = BitmapUtil.GetBytes(croppedBitmap, Bitmap.CompressFormat.Jpeg);
                        croppedBitmap.Recycle();
                        taskCompleteSource.SetResult(imgBytes);
                    }
                }
            });
            return taskCompleteSource.Task;
        }
        #endregion Public methods

        #region Private methods
        private Tuple<int, int> GetImageSize(Stream stream)
        {
            BitmapFactory.Options options = new BitmapFactory.Options();
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeStream(stream, null, options);
            return new Tuple<int, int>(options.OutWidth, options.OutHeight);
        }

        #endregion Private methods

        #region Constructor

        /// <summary>
        /// The hardware check must run before IsImageProcessingEnabled is read. Base services are
        /// initialized only when the check passed.
        /// </summary>
        public ImageProcessingUtil() : base(false)
        {
            HardwareFeatureCheck();

            if (IsImageProcessingEnabled)
            {
                InitializeServices();
            }
        }

        /// <summary>
        /// Runs at most once per process. Later calls see a non-Unknown result under the lock and
        /// return, so a failed check is never retried.
        /// </summary>
        private static void HardwareFeatureCheck()
        {
            lock (m_staticLock)
            {
                if (m_hardwareCheckResult != HardwareCheckResultUnknown)
                {
                    return;
                }

                using (var at = GetAutoTracer())
                {
                    try
                    {
                        string[] archAndFeatures = { "tsc", "fpu", "sse", "sse2", "ssse3" };
                        string[] archFeatures = { "thumb", "neon", "vfpv3" };
                        var hardwareFeatureInfo = new HardwareFeatureInfo();
                        var archAndFeaturesParser = new CpuFlagsParser(hardwareFeatureInfo, "flags", archAndFeatures);
                        var archFeaturesParser = new CpuFlagsParser(hardwareFeatureInfo, "features", archFeatures);

                        var memTotalParser = new MemTotalParser(hardwareFeatureInfo);
                        // 943718400 bytes is 900 MiB (900*1024*1024). Devices reporting less total
                        // memory are marked unable, and the decision here rests on this memory
                        // total.
                        if (memTotalParser.MemTotalBytes < 943718400L)
                        {
                            at.Failed("RAM check failed");
                            m_hardwareCheckResult = HardwareCheckResultNo;
                            return;
                        }

                        m_hardwareCheckResult = HardwareCheckResultYes;
                    }
                    catch (Exception e)
                    {
                        at.Failed(e);
                        m_hardwareCheckResult = HardwareCheckResultNo;
                    }
                }
            }
        }
        #endregion Constructor
    }
}
