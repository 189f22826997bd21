/*
 * Wraps the bitmap, threshold and dewarp services behind one set of methods, running each call
 * inside an AutoTracer scope and returning the service result unchanged. Beside these
 * pass-throughs it turns raw int or double arrays into checked crop rectangles and page quads.
 * Quad arrays hold eight values, an x,y pair for each of four corners, with corner c at indices 2c
 * and 2c+1. When a quad fails the geometric check, GetFlatDewarpParams can fall back to
 * BoundingBoxForGeomInvalidQuad, which uses FindFurthestPair to pick a diagonal and builds a
 * rectangle around all four points.
 */
using System;
using System.Runtime.CompilerServices;
using TalbeNixCommon;

namespace LorriVia
{
    public class ImageOperations 
    {
        #region Static fields

        /// <summary>
        /// Label passed to every AutoTracer this class creates; it is the same string
        /// ImageProcessingUtil uses, so traces from both classes carry one label.
        /// </summary>
        private static readonly string _className = "ImageProcessingUtil";

        #endregion Static fields


        #region Instance fields

        /// <summary>
        /// Collaborators supplied through the constructor; the public methods forward to them and
        /// add only tracing.
        /// </summary>
        IBitmapFactory _bitmapFactory;
        IPixelFormatFactory _pixelFormatFactory;
        IDataTypeFactory _dataTypeFactory;
        IThresholdService _thresholdService;
        IDewarpService _dewarpService;

        #endregion Instance fields


        #region Private methods

        /// <summary>
        /// The compiler fills methodName with the calling member's name, so each traced scope is
        /// labelled by the method that opened it unless the caller passes its own name.
        /// </summary>
        private AutoTracer GetAutoTracer([CallerMemberName] string methodName = "")
        {
            return new AutoTracer(_className, methodName, true, true, true, false);
        }

        #endregion Private methods


        #region Instance methods

        public ImageOperations(IBitmapFactory bitmapFactory, 
                                                IPixelFormatFactory pixelFormatFactory, 
                                                IDataTypeFactory dataTypeFactory, 
                                                IThresholdService thresholdService,
                                                IDewarpService dewarpService)
        {
            _bitmapFactory = bitmapFactory;
            _pixelFormatFactory = pixelFormatFactory;
            _dataTypeFactory = dataTypeFactory;
            _thresholdService = thresholdService;
            _dewarpService = dewarpService;

        }

        public IBitmap DecodeBitmap(byte[] data)
        {
            // Each wrapper opens a tracer, forwards its arguments and returns inside the using
            // block, so the tracer is disposed after the service call returns or throws.
            using (var tracer = GetAutoTracer())
            {
                var retVal = _bitmapFactory.DecodeBitmap(data);
                return retVal;
            }
        }

        public byte[] EncodePng(IBitmap image)
        {
            using (var tracer = GetAutoTracer())
            {
                var retVal = _bitmapFactory.EncodePng(image);
                return retVal;
            }
        }
        
        public byte[] EncodeJpeg(IBitmap image)
        {
            using (var tracer = GetAutoTracer())
            {
                var retVal = _bitmapFactory.EncodeJpeg(image);
                return retVal;
            }
        }

        public byte[] EncodeJpeg(IBitmap image, int jpegQuality)
        {
            // An explicit tracer name carries the quality, so a call with 90 is traced as
            // EncodeJpeg(90) rather than by the bare member name.
            string name = "EncodeJpeg(" + jpegQuality.ToString() + ")";

            using (var tracer = GetAutoTracer(name))
            {
                var retVal = _bitmapFactory.EncodeJpeg(image, jpegQuality);
                return retVal;
            }
        }

        public IBitmap ChangeBitmapFormat(IBitmap image, PixelFormat newFormat)
        {
            using (var tracer = GetAutoTracer())
            {
                var retVal = _bitmapFactory.ChangeBitmapFormat(image, newFormat);
                return retVal;
            }
        }

        /// <summary>
        /// Unpacks the rectangle into left, top, width and height for the factory; no bounds check
        /// is made here, since GetRectCropParams is where a crop rectangle is validated.
        /// </summary>
        public IBitmap CropBitmap(IBitmap image, RectCropParams rectCropParams)
        {
            using (var tracer = GetAutoTracer())
            {
                var retVal = _bitmapFactory.CropBitmap(image, rectCropParams.Left, rectCropParams.Top, rectCropParams.Width, rectCropParams.Height);
                return retVal;
            }
        }

        /// <summary>
        /// degrees is passed straight through; the quarter-turn check is made by
        /// ImageProcessingUtil.GetRotatedBy90 before it gets here.
        /// </summary>
        public IBitmap FlipRotateBitmap(IBitmap image, int degrees)
        {
            using (var tracer = GetAutoTracer())
            {
                var retVal = _bitmapFactory.FlipRotateBitmap(image, degrees);
                return retVal;
            }
        }

        /// <summary>
        /// The surface produced here is the second argument ComparisonThreshold takes;
        /// ImageProcessingUtil computes it from the same image, or from one dewarped with the same
        /// quad, before comparing.
        /// </summary>
        public IBitmap ComputeThresholdSurface(IBitmap image)
        {
            using (var tracer = GetAutoTracer())
            {
                var retVal = _thresholdService.ComputeThresholdSurface(image);
                return retVal;
            }
        }

        public IBitmap ComparisonThreshold(IBitmap image, IBitmap threshSurface)
        {
            using (var tracer = GetAutoTracer())
            {
                var retVal = _thresholdService.ComparisonThreshold(image, threshSurface);
                return retVal;
            }
        }

        public IQuadArray FlatPageDetect(IBitmap image)
        {
            using (var tracer = GetAutoTracer())
            {
                var retVal = _dewarpService.FlatPageDetect(image);
                return retVal;
            }
        }

        public IBitmap FlatPageDewarp(IBitmap image, IQuad quad)
        {
            using (var tracer = GetAutoTracer())
            {
                var retVal = _dewarpService.FlatPageDewarp(image, quad);
                return retVal;
            }
        }

        /// <summary>
        /// Runs detection and takes the first quad found; the quad array is disposed by the using
        /// block on every path. With throwOnFailure false an image with no detected page yields
        /// null, and every caller in ImageProcessingUtil checks for that null.
        /// </summary>
        public IQuad DetectFirstQuad(IBitmap image, bool throwOnFailure)
        {
            using (var tracer = GetAutoTracer())
            {
                using (IQuadArray quads = FlatPageDetect(image))
                {
                    if (quads.Count >= 1)
                    {
                        return quads[0];
                    }

                    if (throwOnFailure)
                        throw new Exception("Unable to detect page from image.");

                    return null;
                }
            }
        }

        /// <summary>
        /// Turns a four-element {left, top, width, height} array into RectCropParams after checking
        /// that it lies fully inside image; a null argument, a wrong length or an out-of-range
        /// value throws rather than being clamped.
        /// </summary>
        public RectCropParams GetRectCropParams(IBitmap image, int[] rectCropParams)
        {
            if(image == null)
                throw new ArgumentNullException("image");
            
            if(rectCropParams == null)
                throw new ArgumentNullException("rectCropParams");

            if(rectCropParams.Length != 4)
                throw new ArgumentException("rectCropParams");

            int fullWidth = image.Width;
            int fullHeight = image.Height;

            int newLeft = rectCropParams[0];
            int newTop = rectCropParams[1];
            int newWidth = rectCropParams[2];
            int newHeight = rectCropParams[3];

            // Right and bottom are exclusive edges: for a 100x80 image, {10, 20, 50, 60} gives
            // right 60 and bottom 80 and passes, while a height of 61 gives bottom 81 and is
            // rejected.
            int newRight = newLeft + newWidth;
            int newBottom = newTop + newHeight;

            // make sure new size is valid
            bool validSize = (newLeft >= 0 &&
                                    newTop >= 0 &&
                                    newWidth > 0 &&
                                    newHeight > 0 &&
                                    newLeft < fullWidth &&
                                    newRight <= fullWidth &&
                                    newTop < fullHeight &&
                                    newBottom <= fullHeight);

            if (!validSize)
            {
                throw new ArgumentException("rectCropParams");
            }

            return new RectCropParams(newLeft, newTop, newWidth, newHeight);
        }
        
        /// <summary>
        /// Builds a quad from eight corner coordinates. A geometrically valid quad is returned as
        /// is; an invalid one is disposed first, then either rejected or, when
        /// useBoundingRectIfInvalid is true, replaced by the rectangle from
        /// BoundingBoxForGeomInvalidQuad. The caller owns and must dispose the returned quad.
        /// </summary>
        public IQuad GetFlatDewarpParams(double[] flatDewarpParams, bool useBoundingRectIfInvalid = false)
        {
            if(flatDewarpParams == null)
                throw new ArgumentNullException("flatDewarpParams");
            
            if(flatDewarpParams.Length != 8)
                throw new ArgumentException("flatDewarpParams");


            var quad = _dataTypeFactory.CreateQuad(flatDewarpParams);
            
            // If the quad is geometrically valid, then return it.
            if(quad.GeometricallyValid)
            {
                return quad;
            }
            
            // Otherwise, if allowed, repair the invalid quad by finding
            // a bounding rectangle.
            quad.Dispose();
            
            if(!useBoundingRectIfInvalid)
                throw new ArgumentException("flatDewarpParams");

            var newFlatDewarpParams = BoundingBoxForGeomInvalidQuad(flatDewarpParams);
            quad = _dataTypeFactory.CreateQuad(newFlatDewarpParams);
            return quad;
        }

        /// <summary>
        /// Converts and forwards with useBoundingRectIfInvalid left false, so an invalid integer
        /// quad always throws; the check for eight values happens in the double overload.
        /// </summary>
        public IQuad GetFlatDewarpParams(int[] flatDewarpParams)
        {
            if(flatDewarpParams == null)
                throw new ArgumentNullException("flatDewarpParams");

            return GetFlatDewarpParams(ToDoubleArray(flatDewarpParams));
        }

        /// <summary>
        /// Widening copy of each element; a null input gives null instead of throwing.
        /// </summary>
        internal double[] ToDoubleArray(int[] input)
        {
            if (input == null)
                return null;
            
            int length = input.Length;
            var retVal = new double[length];
            
            for (int i = 0; i < length; ++i)
            {
                retVal[i] = input[i];
            }
            
            return retVal;
        }
        
        /// <summary>
        /// Tries all six corner pairs and returns the indices of the pair with the largest squared
        /// distance, so no square root is needed. Ties keep the earlier pair; for corners
        /// (0,0),(10,0),(10,10),(0,10) the pairs (0,2) and (1,3) both give 200, and (0,2) is
        /// returned.
        /// </summary>
        internal Tuple<int, int> FindFurthestPair(double[] flatDewarpParams)
        {
            int[,] cornerArray = { { 0, 1 }, { 0, 2 }, { 0, 3 }, { 1, 2 }, { 1, 3 }, { 2, 3 } };
            Tuple<int, int> retVal = null;
            double maxDistanceSq = 0.0;

            for (int i = 0; i < 6; ++i)
            {
                int c1 = cornerArray[i, 0];
                int c2 = cornerArray[i, 1];
                double x1 = flatDewarpParams[c1 * 2];
                double y1 = flatDewarpParams[c1 * 2 + 1];
                double x2 = flatDewarpParams[c2 * 2];
                double y2 = flatDewarpParams[c2 * 2 + 1];
                double distanceSq = (x2 - x1) * (x2 - x1) +
                                        (y2 - y1) * (y2 - y1);
                // i == 0 seeds the result with the first pair, so a non-null tuple comes back even
                // when every distance is zero; later pairs replace it only when strictly further
                // apart.
                if (i == 0 || distanceSq > maxDistanceSq)
                {
                    retVal = new Tuple<int, int>(c1, c2);
                    maxDistanceSq = distanceSq;
                }
            }

            return retVal;
        }
        
        /// <summary>
        /// Treats the furthest pair as a diagonal from lt to rb, measures how far the two remaining
        /// corners lie on each side of that diagonal, and returns the rectangle whose sides run
        /// parallel and perpendicular to the diagonal at those extremes.
        /// </summary>
        internal double[] BoundingBoxForGeomInvalidQuad(double[] flatDewarpParams)
        {
            var indexes = FindFurthestPair(flatDewarpParams);
            int ltIndex = indexes.Item1;
            int rbIndex = indexes.Item2;
            double ltx = flatDewarpParams[ltIndex * 2];
            double lty = flatDewarpParams[ltIndex * 2 + 1];
            double rbx = flatDewarpParams[rbIndex * 2];
            double rby = flatDewarpParams[rbIndex * 2 + 1];

            double hypotenuse = rbx - ltx;
            double oppositeSide = rby - lty;
            // (uLeftRightUnit, uLeftRightUpDn) is the unit vector along the diagonal and
            // (uDownRightUnit, uDownRightDn) is that vector turned by a right angle; an extent
            // along the latter is a signed distance from the diagonal's line.
            double diagConst = Math.Sqrt(hypotenuse * hypotenuse + oppositeSide * oppositeSide);
            double uLeftRightUnit = hypotenuse / diagConst;
            double uLeftRightUpDn = oppositeSide / diagConst;
            double uDownRightUnit = -uLeftRightUpDn;
            double uDownRightDn = uLeftRightUnit;
            // Both extents start at zero so the diagonal itself always lies inside the result,
            // even when both other corners sit on the same side of it.
            double minDownRightExt = 0.0;
            double maxDownRightExt = 0.0;

            for (int i = 0; i < 4; ++i)
            {
                if (i == ltIndex || i == rbIndex)
                    continue;
                double ix = flatDewarpParams[i * 2];
                double iy = flatDewarpParams[i * 2 + 1];
                double extDownRight = (ix - ltx) * uDownRightUnit + (iy - lty) * uDownRightDn;
                if (extDownRight < minDownRightExt)
                    minDownRightExt = extDownRight;
                if (extDownRight > maxDownRightExt)
                    maxDownRightExt = extDownRight;
            }

            // Example: the crossed quad (0,0),(10,10),(10,0),(0,10) picks corners 0 and 1, a
            // perpendicular of about (-0.707, 0.707) and extents of -7.071 and 7.071, so the
            // points are (5,-5), (-5,5), (15,5) and (5,15), returned in the order lt, rt, rb, lb
            // as (5,-5),(-5,5),(5,15),(15,5), a square that walks round its loop.
            double ltux = ltx + minDownRightExt * uDownRightUnit;
            double ltuy = lty + minDownRightExt * uDownRightDn;
            double rtux = ltx + maxDownRightExt * uDownRightUnit;
            double rtuy = lty + maxDownRightExt * uDownRightDn;
            double lbux = rbx + minDownRightExt * uDownRightUnit;
            double lbuy = rby + minDownRightExt * uDownRightDn;
            double rbux = rbx + maxDownRightExt * uDownRightUnit;
            double rbuy = rby + maxDownRightExt * uDownRightDn;

            return new double[] { ltux, ltuy, rtux, rtuy, rbux, rbuy, lbux, lbuy };
        }

        #endregion Instance methods
    }
}
