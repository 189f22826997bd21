/*
 * Offers byte-buffer entry points that decode an image, pass it through a chain of ReplaceWith
 * steps and encode the result, as PNG for bitonal or rotated output and JPEG for gray and color
 * output. Each ReplaceWith step takes the bitmap by ref, builds a new bitmap from it, disposes the
 * old one and stores the new one, so the caller's local always points at the single live bitmap
 * that its finally block disposes. Public methods catch exceptions from their image work, report
 * them through the tracer and return null or false; several private steps swallow their own
 * failures and leave the image unchanged, so output can still be produced. All image work goes
 * through the ImageOperations instance built by InitializeServices.
 */
using System;
using System.Runtime.CompilerServices;
using TalbeNixCommon;

namespace LorriVia
{
    public class ImageProcessingUtil
    {
        #region Static fields

        /// <summary>
        /// Label for every tracer in this class; ImageOperations uses the same string.
        /// </summary>
        private static readonly string _className = "ImageProcessingUtil";

        #endregion Static fields


        #region Static methods

        /// <summary>
        /// Static counterpart of ImageOperations.GetAutoTracer; the compiler supplies the calling
        /// member's name.
        /// </summary>
        private static AutoTracer GetAutoTracer([CallerMemberName] string methodName = "")
        {
            return new AutoTracer(_className, methodName, true, true, true, false);
        }

        #endregion Static methods


        #region Fields

        /// <summary>
        /// These are assigned only in InitializeServices; until it runs they stay null.
        /// </summary>
        private IBitmapFactory         m_bitmapFactory;
        private IPixelFormatFactory    m_pixelFormatFactory;
        private IDataTypeFactory       m_dataTypeFactory;
        private IThresholdService      m_thresholdService;
        private IDewarpService         m_dewarpService;
        private ImageOperations        m_imageOperations;

        /// <summary>
        /// _gray8 is the target of ReplaceWithGray and the format ReplaceWithFlatDewarpAuto leaves
        /// alone; the formats are looked up by name once, in InitializeServices.
        /// </summary>
        private PixelFormat   _gray8;
        private PixelFormat   _bgr24;
        private PixelFormat   _bgra32;

        #endregion Fields


        #region Properties

        /// <summary>
        /// Checked at the top of each public method; this class always returns true, and an
        /// override returning false makes each public method return null, or false for
        /// ValidateQuad, without touching its input.
        /// </summary>
        public virtual bool IsImageProcessingEnabled
        {
            get
            {
                return true;
            }
        }

        #endregion Properties


        #region Public methods

        /// <summary>
        /// With false, InitializeServices is not called and the service fields stay null; the
        /// public image methods then fail once they reach m_imageOperations, trace the error and
        /// return null or false.
        /// </summary>
        public ImageProcessingUtil(bool enableImageProcessing)
        {
            if (enableImageProcessing)
            {
                InitializeServices();
            }
        }

        /// <summary>
        /// Creates one instance of each concrete service and hands the same instances to the
        /// ImageOperations it builds, then resolves the three pixel formats by name; the lookups
        /// need m_pixelFormatFactory, so they come last.
        /// </summary>
        protected void InitializeServices()
        {
            m_bitmapFactory = new BitmapFactory();
            m_pixelFormatFactory = new PixelFormatFactory();
            m_dataTypeFactory = new DataTypeFactory();
            m_thresholdService = new ThresholdService();
            m_dewarpService = new DewarpService();

            m_imageOperations = new ImageOperations(m_bitmapFactory, m_pixelFormatFactory, m_dataTypeFactory, m_thresholdService, m_dewarpService);

            _gray8 = m_pixelFormatFactory.GetPixelFormatByName("8UC1");
            _bgr24 = m_pixelFormatFactory.GetPixelFormatByName("8UC3");
            _bgra32 = m_pixelFormatFactory.GetPixelFormatByName("8UC4");
        }

        /// <summary>
        /// Decode, convert to gray, threshold against a computed surface and encode as PNG; any
        /// failure along the way yields null.
        /// </summary>
        public byte[] GetBitonal(byte[] buffer)
        {
            if (!IsImageProcessingEnabled)
                return null;

            using(var tracer = GetAutoTracer())
            {
                IBitmap image = null;

                try
                {
                    image = m_imageOperations.DecodeBitmap(buffer);
                    ReplaceWithGray(ref image);
                    ReplaceWithBitonal(ref image);
                    var retVal = m_imageOperations.EncodePng(image);
                    return retVal;
                }
                catch(Exception ex)
                {
                    tracer.Failed(ex);
                    return null;
                }
                finally
                {
                    // Only the last bitmap is disposed here; each earlier one was already disposed
                    // by the ReplaceWith step that replaced it.
                    if (image != null) image.Dispose();
                }
            }
        }

        /// <summary>
        /// Page detection runs on the decoded image before gray conversion, and the found quad is
        /// then applied to the gray image; when no page is found the whole image is thresholded
        /// without dewarping.
        /// </summary>
        public byte[] GetBitonalCropped(byte[] buffer)
        {
            if (!IsImageProcessingEnabled)
                return null;

            using (var tracer = GetAutoTracer())
            {
                IBitmap image = null;

                try
                {
                    image = m_imageOperations.DecodeBitmap(buffer);

                    // A null quad is allowed in a using statement; Dispose is simply skipped for
                    // it.
                    using (var quad = m_imageOperations.DetectFirstQuad(image, throwOnFailure:false))
                    {
                        ReplaceWithGray(ref image);

                        if (quad == null)
                            ReplaceWithBitonal(ref image);
                        else
                            ReplaceWithBitonalFlatDewarp(ref image, quad);
                    }

                    var retVal = m_imageOperations.EncodePng(image);
                    return retVal;
                }
                catch(Exception ex)
                {
                    tracer.Failed(ex);
                    return null;
                }
                finally
                {
                    if (image != null) image.Dispose();
                }
            }
        }

        /// <summary>
        /// Failures inside ReplaceWithFlatDewarpAuto are swallowed, so an image with no detectable
        /// page, or already in the gray format, still comes back re-encoded as JPEG without
        /// cropping.
        /// </summary>
        public byte[] GetColorCropped(byte[] buffer)
        {
            if (!IsImageProcessingEnabled)
                return null;

            using (var tracer = GetAutoTracer())
            {
                IBitmap image = null;

                try
                {
                    image = m_imageOperations.DecodeBitmap(buffer);
                    ReplaceWithFlatDewarpAuto(ref image);
                    var retVal = m_imageOperations.EncodeJpeg(image);
                    return retVal;
                }
                catch(Exception ex)
                {
                    tracer.Failed(ex);
                    return null;
                }
                finally
                {
                    if (image != null) image.Dispose();
                }
            }
        }

        /// <summary>
        /// Converts to the single-channel gray format and encodes with the one-argument EncodeJpeg,
        /// leaving the quality choice to the factory.
        /// </summary>
        public byte[] GetGray(byte[] buffer)
        {
            if (!IsImageProcessingEnabled)
                return null;

            using(var tracer = GetAutoTracer())
            {
                IBitmap image = null;

                try
                {
                    image = m_imageOperations.DecodeBitmap(buffer);
                    ReplaceWithGray(ref image);
                    var retVal = m_imageOperations.EncodeJpeg(image);
                    return retVal;
                }
                catch(Exception ex)
                {
                    tracer.Failed(ex);
                    return null;
                }
                finally
                {
                    if (image != null) image.Dispose();
                }
            }
        }

        /// <summary>
        /// Like GetBitonalCropped without thresholding: the page is detected on the decoded image,
        /// and the gray image is dewarped only when a quad was found.
        /// </summary>
        public byte[] GetGrayCropped(byte[] buffer)
        {
            if (!IsImageProcessingEnabled)
                return null;

            using (var tracer = GetAutoTracer())
            {
                IBitmap image = null;

                try
                {
                    image = m_imageOperations.DecodeBitmap(buffer);

                    using (var quad = m_imageOperations.DetectFirstQuad(image, throwOnFailure:false))
                    {
                        ReplaceWithGray(ref image);

                        if(quad != null)
                        {
                            ReplaceWithFlatDewarpManual(ref image, quad); 
                        }
                    }

                    var retVal = m_imageOperations.EncodeJpeg(image);
                    return retVal;
                }
                catch(Exception ex)
                {
                    tracer.Failed(ex);
                    return null;
                }
                finally
                {
                    if (image != null) image.Dispose();
                }
            }
        }

        /// <summary>
        /// quadCoords must hold eight integers forming a geometrically valid quad, or
        /// GetFlatDewarpParams throws and null is returned. The quad is reordered by
        /// AutoRotateQuadPoints before dewarping; a failure inside the dewarp step itself is
        /// swallowed there and the uncropped image is encoded.
        /// </summary>
        public byte[] GetColorManualCropped(byte[] buffer, int[] quadCoords)
        {
            if (!IsImageProcessingEnabled)
                return null;

            using (var tracer = GetAutoTracer())
            {
                IBitmap image = null;

                try
                {
                    image = m_imageOperations.DecodeBitmap(buffer);

                    // Stacked using blocks dispose quad2 first, then quad1; both are separate
                    // objects owned by this method.
                    using (var quad1 = m_imageOperations.GetFlatDewarpParams(quadCoords))
                    using (var quad2 =  AutoRotateQuadPoints(quad1))
                    {
                        ReplaceWithFlatDewarpManual(ref image, quad2); 
                    }

                    var retVal = m_imageOperations.EncodeJpeg(image);
                    return retVal;
                }
                catch(Exception ex)
                {
                    tracer.Failed(ex);
                    return null;
                }
                finally
                {
                    if (image != null) image.Dispose();
                }
            }
        }

        /// <summary>
        /// Converts to gray before dewarping, so the dewarp works on the single-channel image;
        /// otherwise the same flow as GetColorManualCropped.
        /// </summary>
        public byte[] GetGrayManualCropped(byte[] buffer, int[] quadCoords)
        {
            if (!IsImageProcessingEnabled)
                return null;

            using (var tracer = GetAutoTracer())
            {
                IBitmap image = null;

                try
                {
                    image = m_imageOperations.DecodeBitmap(buffer);
                    ReplaceWithGray(ref image);

                    using (var quad1 = m_imageOperations.GetFlatDewarpParams(quadCoords))
                    using (var quad2 = AutoRotateQuadPoints(quad1))
                    {
                        ReplaceWithFlatDewarpManual(ref image, quad2);
                    }

                    var retVal = m_imageOperations.EncodeJpeg(image);
                    return retVal;
                }
                catch(Exception ex)
                {
                    tracer.Failed(ex);
                    return null;
                }
                finally
                {
                    if (image != null) image.Dispose();
                }
            }
        }

        /// <summary>
        /// Gray conversion must come first because ReplaceWithBitonalFlatDewarp computes its
        /// threshold surface from the undewarped image it receives.
        /// </summary>
        public byte[] GetBitonalManualCropped(byte[] buffer, int[] quadCoords)
        {
            if (!IsImageProcessingEnabled)
                return null;

            using (var tracer = GetAutoTracer())
            {
                IBitmap image = null;

                try
                {
                    image = m_imageOperations.DecodeBitmap(buffer);
                    ReplaceWithGray(ref image);

                    using (var quad1 = m_imageOperations.GetFlatDewarpParams(quadCoords))
                    using (var quad2 = AutoRotateQuadPoints(quad1))
                    {
                        ReplaceWithBitonalFlatDewarp(ref image, quad2);
                    }

                    var retVal = m_imageOperations.EncodePng(image);
                    return retVal;
                }
                catch(Exception ex)
                {
                    tracer.Failed(ex);
                    return null;
                }
                finally
                {
                    if (image != null) image.Dispose();
                }
            }
        }

        /// <summary>
        /// Only quarter turns are accepted; any other value is traced and the input buffer is
        /// returned as is, not null. Zero passes the check, skips rotation in ReplaceWithRotate and
        /// still re-encodes the image as PNG.
        /// </summary>
        public byte[] GetRotatedBy90(byte[] buffer, int degrees)
        {
            if (!IsImageProcessingEnabled)
                return null;

            using (var tracer = GetAutoTracer())
            {
                
                if (degrees != 0 && degrees != 90 && degrees != 180 && degrees != 270)
                {
                    tracer.Failed("Degrees must be 0, 90, 180 or 270.");
                    return buffer;
                }

                IBitmap image = null;


                try
                {
                    image = m_imageOperations.DecodeBitmap(buffer);
                    ReplaceWithRotate(ref image, degrees);
                    var retVal = m_imageOperations.EncodePng(image);
                    return retVal;
                }
                catch(Exception ex)
                {
                    tracer.Failed(ex);
                    return null;
                }
                finally
                {
                    if (image != null) image.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the detected page's corner coordinates rounded to integers, or null when no page
        /// is found or any step throws.
        /// </summary>
        public int[] DetectCropQuad(byte[] buffer)
        {
            if (!IsImageProcessingEnabled)
                return null;

            using (var tracer = GetAutoTracer())
            {
                IBitmap image = null;

                try
                {
                    int[] retVal = null;

                    image = m_imageOperations.DecodeBitmap(buffer);

                    using (var quad = m_imageOperations.DetectFirstQuad(image, throwOnFailure:false))
                    {
                        if (quad == null)
                            return null;

                        var dblCoords = quad.Coords;

                        // Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5
                        // becomes 4.
                        retVal = Array.ConvertAll(dblCoords,
                                                                d => (int)Math.Round(d));
                    }

                    return retVal;
                }
                catch(Exception ex)
                {
                    tracer.Failed(ex);
                    return null;
                }
                finally
                {
                    if (image != null) image.Dispose();
                }
            }
        }
            
        /// <summary>
        /// Reports only the quad's own geometric check; no image is involved. There is no null or
        /// length check here, so any exception raised while building the quad is traced and
        /// reported as false.
        /// </summary>
        public bool ValidateQuad(int[] quadCoords)
        {
            if (!IsImageProcessingEnabled)
                return false;

            using (var tracer = GetAutoTracer())
            {
                try
                {
                    using (var quad = m_dataTypeFactory.CreateQuad(m_imageOperations.ToDoubleArray(quadCoords)))
                    {
                        return quad.GeometricallyValid;
                    }
                }
                catch(Exception ex)
                {
                    tracer.Failed(ex);
                    return false;
                }
            }
        }

        #endregion Public methods


        #region Private methods

        /// <summary>
        /// The same bitmap is kept when it is already _gray8; otherwise the converted copy is made
        /// before the original is disposed, since the conversion reads from it.
        /// </summary>
        private void ReplaceWithGray(ref IBitmap currentImage)
        {
            using (var tracer = GetAutoTracer())
            {
                if (currentImage.Format != _gray8)
                {
                    IBitmap newImage = m_imageOperations.ChangeBitmapFormat(currentImage, _gray8);
                    currentImage.Dispose();
                    currentImage = newImage;
                }
            }
        }

        /// <summary>
        /// Invalid crop arrays make GetRectCropParams throw; the exception is traced here and the
        /// image is left as it was.
        /// </summary>
        private void ReplaceWithRectCrop(ref IBitmap currentImage, int[] rectCropParams)
        {
            using (var tracer = GetAutoTracer())
            {
                try
                {
                    var parms = m_imageOperations.GetRectCropParams(currentImage, rectCropParams);

                    if (parms != null)
                    {
                        ReplaceWithRectCrop(ref currentImage, parms);
                    }
                }
                catch (Exception ex)
                {
                    tracer.Failed(ex);
                }
            }
        }

        /// <summary>
        /// A rectangle covering the whole image, such as (0, 0, 640, 480) on a 640x480 bitmap,
        /// leaves the bitmap untouched; any other rectangle produces a cropped copy that replaces
        /// it.
        /// </summary>
        private void ReplaceWithRectCrop(ref IBitmap currentImage, RectCropParams rectCropParams)
        {
            using (var tracer = GetAutoTracer())
            {
                int fullWidth = currentImage.Width;
                int fullHeight = currentImage.Height;

                // only crop if we need to...
                bool shouldCrop = (rectCropParams.Left != 0 || rectCropParams.Top != 0 ||
                                            rectCropParams.Width != fullWidth || rectCropParams.Height != fullHeight);

                if (shouldCrop)
                {

                    IBitmap newImage = m_imageOperations.CropBitmap(currentImage, rectCropParams);
                    currentImage.Dispose();
                    currentImage = newImage;
                }
            }
        }

        /// <summary>
        /// Multiples of 360 in either direction, including 0 and -360, skip rotation; other values
        /// go to FlipRotateBitmap unchanged.
        /// </summary>
        private void ReplaceWithRotate(ref IBitmap currentImage, int degrees)
        {
            using (var tracer = GetAutoTracer())
            {
                bool shouldRotate = (Math.Abs(degrees) % 360) != 0;

                if (shouldRotate)
                {

                    IBitmap newImage = m_imageOperations.FlipRotateBitmap(currentImage, degrees);
                    currentImage.Dispose();
                    currentImage = newImage;
                }
            }
        }

        /// <summary>
        /// The threshold surface is built from the current image and compared against it; the using
        /// block disposes the surface once the comparison is done.
        /// </summary>
        private void ReplaceWithBitonal(ref IBitmap currentImage)
        {
            using (var tracer = GetAutoTracer())
            {
                using (var threshSurface = m_imageOperations.ComputeThresholdSurface(currentImage))
                {
                    IBitmap newImage = m_imageOperations.ComparisonThreshold(currentImage, threshSurface);
                    currentImage.Dispose();
                    currentImage = newImage;                                       
                }
            }
        }

        /// <summary>
        /// The threshold surface is computed before dewarping and then dewarped with the same quad
        /// as the image, so both bitmaps are warped the same way and stay aligned for the
        /// comparison.
        /// </summary>
        private void ReplaceWithBitonalFlatDewarp(ref IBitmap currentImage, IQuad quad)
        {
            using (var tracer = GetAutoTracer())
            {
                IBitmap threshSurface = null;

                try
                {
                    threshSurface = m_imageOperations.ComputeThresholdSurface(currentImage);

                    ReplaceWithFlatDewarpManual(ref currentImage, quad);
                    // Passing threshSurface by ref replaces and disposes the undewarped surface;
                    // the finally block then disposes whichever surface is current.
                    ReplaceWithFlatDewarpManual(ref threshSurface, quad);

                    IBitmap newImage = m_imageOperations.ComparisonThreshold(currentImage, threshSurface);
                    currentImage.Dispose();
                    currentImage = newImage;                                       
                }
                finally
                {
                    if (threshSurface != null) threshSurface.Dispose();
                }
            }
        }

        /// <summary>
        /// Detects a page on the current image and dewarps to it; no page, or any failure, leaves
        /// the image unchanged and only traces the error.
        /// </summary>
        private void ReplaceWithFlatDewarpAuto(ref IBitmap currentImage)
        {
            using (var tracer = GetAutoTracer())
            {
                try
                {
                    // if the current image is bitonal, just return -- dewarping it is pointless.
                    var pixFormat = currentImage.Format;
                    if (pixFormat == _gray8)
                        return;

                    using (var quad = m_imageOperations.DetectFirstQuad(currentImage, throwOnFailure:false))
                    {
                        if (quad == null)
                            return;

                        ReplaceWithFlatDewarpManual(ref currentImage, quad);
                    }
                }
                catch (Exception ex)
                {
                    tracer.Failed(ex);
                }
            }
        }

        /// <summary>
        /// Builds a quad from integer coordinates and dewarps with it; invalid coordinates are
        /// traced and the image kept, with no bounding-rectangle repair.
        /// </summary>
        private void ReplaceWithFlatDewarpManual(ref IBitmap currentImage, int[] flatDewarpParams)
        {
            using (var tracer = GetAutoTracer())
            {
                try
                {
                    using (var quad = m_imageOperations.GetFlatDewarpParams(flatDewarpParams))
                    {
                        ReplaceWithFlatDewarpManual(ref currentImage, quad);
                    }
                    
                }
                catch (Exception ex)
                {
                    tracer.Failed(ex);
                }
            }
        }

        /// <summary>
        /// Same as the integer overload for double coordinates; useBoundingRectIfInvalid is false,
        /// so an invalid quad is traced, not repaired.
        /// </summary>
        private void ReplaceWithFlatDewarpManual(ref IBitmap currentImage, double[] flatDewarpParams)
        {
            using (var tracer = GetAutoTracer())
            {
                try
                {
                    using (var quad = m_imageOperations.GetFlatDewarpParams(flatDewarpParams, useBoundingRectIfInvalid:false))
                    {
                        ReplaceWithFlatDewarpManual(ref currentImage, quad);
                    }
                    
                }
                catch (Exception ex)
                {
                    tracer.Failed(ex);
                }
            }
        }

        /// <summary>
        /// The old bitmap is disposed only after FlatPageDewarp returns, so if dewarping throws the
        /// caller keeps its original, undisposed image.
        /// </summary>
        private void ReplaceWithFlatDewarpManual(ref IBitmap currentImage, IQuad quad)
        {
            using (var tracer = GetAutoTracer())
            {
                try
                {
                    IBitmap newImage = m_imageOperations.FlatPageDewarp(currentImage, quad);
                    currentImage.Dispose();
                    currentImage = newImage;
                }
                catch (Exception ex)
                {
                    tracer.Failed(ex);
                }
            }
        }

        /// <summary>
        /// Rotates the corner order so the corner nearest the origin comes first while keeping the
        /// original winding; the caller owns the new quad, and null is returned on failure.
        /// </summary>
        private IQuad AutoRotateQuadPoints(IQuad quad)
        {
            using (var tracer = GetAutoTracer())
            {
                try
                {
                    var coords = quad.Coords;

                    double minSquare = -1;
                    int corner = 0;

                    for(int i = 0; i < 4; ++i)
                    {
                        double x = coords[i*2];
                        double y = coords[i*2+1];
                        double square = x*x+y*y;
                        // Ties keep the lower index, since only a strictly smaller squared
                        // distance replaces the choice.
                        if( i == 0 || square < minSquare )
                        {
                            corner = i;
                            minSquare = square;
                        }
                    }

                    var rotated = new double[8];

                    // Example: (100,10),(100,100),(10,100),(10,10) gives squared distances 10100,
                    // 20000, 10100 and 200, so corner 3 is chosen and the result is
                    // (10,10),(100,10),(100,100),(10,100).
                    for(int i = 0; i < 4; ++i)
                    {
                        int j = (i + corner) % 4;

                        rotated[i*2] = coords[j*2];             // x
                        rotated[i*2+1] = coords[j*2+1];             // y
                    }

                    return m_dataTypeFactory.CreateQuad(rotated);

                }
                catch(Exception ex)
                {
                    tracer.Failed(ex);
                    return null;
                }
            }

        }

        #endregion Private methods

    }
}
