using System;
using System.Collections.Generic;
using System.Text;
using TalbeNixCommon;

namespace LorriVia
{
    /// <summary>
    /// Parameter validation utility collection.
    /// </summary>
    internal static class ValidationUtility
    {
        #region Bitmap and Pixel Format

        /// <summary>
        /// Throws if bitmap is not a valid <see cref="Bitmap"/> handle.
        /// </summary>
        /// <param name="bitmap">The bitmap, which is expect to be a <see cref="Bitmap" />.</param>
        /// <returns>The cast result of the parameter.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="bitmap"/> is <c>null</c>.</exception>
        /// <exception cref="InvalidCastException"><paramref name="bitmap"/> is not of type <see cref="Bitmap" />.</exception>
        /// <exception cref="ObjectDisposedException"><paramref name="bitmap"/> has been disposed.</exception>
        internal static Bitmap ThrowIfBitmapCastFailure(object bitmap)
        {
            // The three checks run in a fixed order: null, then the concrete type, then a released
            // handle. Each failure throws its own exception type.
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            
            // Only this assembly's concrete Bitmap carries a native pointer, so any other IBitmap
            // implementation is rejected.
            Bitmap rval = bitmap as Bitmap;
            if (rval == null)
                throw new InvalidCastException("bitmap");
            
            // IsInvalid is true once the handle has been released, so a disposed bitmap is never
            // passed to native code.
            if (rval.IsInvalid)
                throw new ObjectDisposedException("bitmap");
            
            return rval;
        }
        
        /// <summary>
        /// Throws if the width and height are out of range.
        /// </summary>
        /// <param name="bitmapWidth">The bitmap width.</param>
        /// <param name="bitmapHeight">The bitmap height.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="bitmapWidth"/> or
        /// <paramref name="bitmapHeight" /> was out of range.</exception>
        internal static void ThrowIfInvalidWidthHeight(int bitmapWidth, int bitmapHeight)
        {
            // Zero counts as invalid; both dimensions must be at least 1.
            if (bitmapWidth <= 0)
                throw new ArgumentOutOfRangeException("bitmapWidth");
            
            if (bitmapHeight <= 0)
                throw new ArgumentOutOfRangeException("bitmapHeight");
        }
        
        /// <summary>
        /// Throws if both bitmaps are not equal size.
        /// </summary>
        /// <param name="firstBitmap">The first bitmap.</param>
        /// <param name="secondBitmap">The second bitmap.</param>
        /// <exception cref="ArgumentNullException"><paramref name="firstBitmap"/> or
        /// <paramref name="secondBitmap" /> are null.</exception>
        /// <exception cref="ArgumentException">Bitmap sizes are mismatched.</exception>
        internal static void ThrowIfBitmapSizeMismatch(IBitmap firstBitmap, IBitmap secondBitmap)
        {
            if (firstBitmap == null)
                throw new ArgumentNullException("firstBitmap");
            
            if (secondBitmap == null)
                throw new ArgumentNullException("secondBitmap");
            
            if (firstBitmap.Width != secondBitmap.Width)
                throw new ArgumentException("Bitmap width mismatch.");
            
            if (firstBitmap.Height != secondBitmap.Height)
                throw new ArgumentException("Bitmap height mismatch.");
        }
        
        /// <summary>
        /// Throws if <paramref name="cvType"/> is invalid.
        /// </summary>
        /// <param name="cvType">The OpenCV type, which is expected to be valid.</param>
        /// <exception cref="ArgumentOutOfRangeException">Invalid <paramref name="cvType"/> value.</exception>
        internal static void ThrowIfInvalidCvType(int cvType)
        {
            IPixelFormatFactory factory = InstanceUtility.ResolvePixelFormatFactory();
            // This checks only whether the type code is registered in the factory, not whether a
            // particular operation supports it.
            if (!factory.ValidatePixelFormatValue(cvType))
                throw new ArgumentOutOfRangeException("cvType", "Invalid pixel format type value.");
        }
        
        /// <summary>
        /// Throws if <paramref name="format"/> is invalid.
        /// </summary>
        /// <param name="format">The format, which is expected to be valid.</param>
        /// <exception cref="ArgumentNullException"><paramref name="format"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Invalid <paramref name="format"/> value.</exception>
        internal static void ThrowIfInvalidPixelFormat(PixelFormat format)
        {
            if (format == null)
                throw new ArgumentNullException("format");
            
            ThrowIfInvalidCvType(format.CvType);
        }
        
        /// <summary>
        /// Throws if bitmap rectangular ROI parameters are invalid.
        /// </summary>
        /// <param name="bitmapWidth">The bitmap width.</param>
        /// <param name="bitmapHeight">The bitmap height.</param>
        /// <param name="cropLeft">The crop left edge in pixels.</param>
        /// <param name="cropTop">The crop top edge in pixels.</param>
        /// <param name="cropWidth">The crop width in pixels.</param>
        /// <param name="cropHeight">The crop height in pixels.</param>
        /// <exception cref="ArgumentOutOfRangeException">Some bitmap ROI parameter has an invalid value.</exception>
        internal static void ThrowIfInvalidBitmapRect(int bitmapWidth, int bitmapHeight,
            int cropLeft, int cropTop, int cropWidth, int cropHeight)
        {
            ThrowIfInvalidWidthHeight(bitmapWidth, bitmapHeight);
            
            // The start must lie inside the bitmap, so cropLeft equal to bitmapWidth is rejected
            // even if cropWidth is zero.
            if (cropLeft < 0 || cropLeft >= bitmapWidth)
                throw new ArgumentOutOfRangeException("cropLeft");
            
            if (cropTop < 0 || cropTop >= bitmapHeight)
                throw new ArgumentOutOfRangeException("cropTop");
            
            // The region may end exactly at the edge; for example, with width 100 and cropLeft 90,
            // cropWidth can be 1 to 10.
            if (cropWidth <= 0 || ((cropLeft + cropWidth) > bitmapWidth))
                throw new ArgumentOutOfRangeException("cropWidth");
            
            if (cropHeight <= 0 || ((cropTop + cropHeight) > bitmapHeight))
                throw new ArgumentOutOfRangeException("cropHeight");
        }
        
        /// <summary>
        /// Throws if <paramref name="degrees"/> is not an integral multiple of 90.
        /// </summary>
        /// <param name="degrees">Degrees value.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="degrees"/> is not
        /// an integral multiple of 90.</exception>
        internal static void ThrowIfNotMultiplesOf90(int degrees)
        {
            // Math.Abs lets negative multiples pass, so -270 is accepted. Math.Abs(int.MinValue)
            // throws OverflowException instead of returning a result.
            int modResult = Math.Abs(degrees) % 90;
            if (modResult != 0)
                throw new ArgumentOutOfRangeException("degrees", "Degrees must be an integer multiple of 90.");
        }
        
        /// <summary>
        /// Throws if <paramref name="grayValue"/> is not between 0 and 255 inclusive.
        /// </summary>
        /// <param name="grayValue">The value to test.</param>
        /// <exception cref="ArgumentOutOfRangeException">Gray value is out of bounds.</exception>
        internal static void ThrowIfNotBetween0And255Inclusive(int grayValue)
        {
            // Both ends are inclusive: 0 and 255 are accepted, while -1 and 256 throw.
            if (grayValue < 0 || grayValue > 255)
                throw new ArgumentOutOfRangeException("grayValue", "Grayscale value must be between 0 and 255 inclusive.");
        }
        
        #endregion

        
        #region Byte Array

        /// <summary>
        /// Throws if <paramref name="byteArray"/> is not a valid <see cref="ByteArray"/> handle.
        /// </summary>
        /// <param name="byteArray">The object to test, which is expected to be a <see cref="ByteArray"/>.</param>
        /// <returns>The cast result of the parameter.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="byteArray"/> is <c>null</c>.</exception>
        /// <exception cref="InvalidCastException"><paramref name="byteArray"/> is not of type <see cref="ByteArray" />.</exception>
        /// <exception cref="ObjectDisposedException"><paramref name="byteArray"/> has been disposed.</exception>
        internal static ByteArray ThrowIfByteArrayCastFailure(object byteArray)
        {
            if (byteArray == null)
                throw new ArgumentNullException("byteArray");
            
            ByteArray rval = byteArray as ByteArray;
            if (rval == null)
                throw new InvalidCastException("byteArray");
            
            if (rval.IsInvalid)
                throw new ObjectDisposedException("byteArray");

            return rval;
        }
        
        /// <summary>
        /// Throws if range is invalid on a C# <c>byte[]</c> native byte array.
        /// </summary>
        /// <param name="byteArray">The native byte array.</param>
        /// <param name="rangeStart">Starting index.</param>
        /// <param name="rangeCount">Range count.</param>
        /// <exception cref="ArgumentNullException"><paramref name="byteArray"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Start index or range count is out of bounds.</exception>
        internal static void ThrowIfFixedSizeByteArrayRangeInvalid(byte[] byteArray, int rangeStart, int rangeCount)
        {
            if (byteArray == null)
                throw new ArgumentNullException("byteArray");
            
            int byteArrayLength = byteArray.Length;
            // rangeStart may equal the length, which allows an empty range that starts at the end
            // of the array.
            if (rangeStart < 0 || rangeStart > byteArrayLength)
                throw new ArgumentOutOfRangeException("rangeStart");
            
            // The separate rangeCount > length test rules out the case where rangeStart +
            // rangeCount overflows to a negative number and would pass the sum check; for example,
            // start 10 and count int.MaxValue.
            if (rangeCount < 0 || rangeCount > byteArrayLength || (rangeStart + rangeCount) > byteArrayLength)
                throw new ArgumentOutOfRangeException("rangeCount");
        }
        
        /// <summary>
        /// Throws if range start is out of bounds on a <see cref="ByteArray"/> native byte array.
        /// </summary>
        /// <param name="byteArrayLength">Length of the native byte array.</param>
        /// <param name="rangeStart">Starting index.</param>
        /// <exception cref="ArgumentOutOfRangeException">Start index is out of bounds.</exception>
        internal static void ThrowIfNativeByteArrayStartInvalid(int byteArrayLength, int rangeStart)
        {
            // A start equal to the length is allowed, as in the managed byte array check.
            if (rangeStart < 0 || rangeStart > byteArrayLength)
                throw new ArgumentOutOfRangeException("rangeStart");
        }
        
        /// <summary>
        /// Throws if range is invalid on a <see cref="ByteArray"/> native byte array.
        /// </summary>
        /// <param name="byteArrayLength">Length of the native byte array.</param>
        /// <param name="rangeStart">Starting index.</param>
        /// <param name="rangeCount">Number of items to operate on.</param>
        /// <exception cref="ArgumentOutOfRangeException">Start index or range count is out of bounds.</exception>
        internal static void ThrowIfNativeByteArrayRangeInvalid(int byteArrayLength, int rangeStart, int rangeCount)
        {
            // The start is checked first, so an invalid start reports rangeStart even when the
            // count is also wrong.
            ThrowIfNativeByteArrayStartInvalid(byteArrayLength, rangeStart);
            
            // The sum check relies on the earlier tests for its overflow guard: start is at most
            // the length, and count is at most the length.
            if (rangeCount < 0 || rangeCount > byteArrayLength || (rangeStart + rangeCount) > byteArrayLength)
                throw new ArgumentOutOfRangeException("rangeCount");
        }
        
        #endregion

        
        #region Quad & Quad Array

        /// <summary>
        /// Throws if <paramref name="quad"/> is not a valid <see cref="Quad" /> handle.
        /// </summary>
        /// <param name="quad">The quad, which is expected to be a valid <see cref="Quad" />.</param>
        /// <returns>The cast result.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="quad"/> is <c>null</c>.</exception>
        /// <exception cref="InvalidCastException"><paramref name="quad"/> is not of type <see cref="Quad" />.</exception>
        /// <exception cref="ObjectDisposedException"><paramref name="quad"/> has been disposed.</exception>
        internal static Quad ThrowIfQuadCastFailure(object quad)
        {
            if (quad == null)
                throw new ArgumentNullException("quad");
            
            Quad rval = quad as Quad;
            if (rval == null)
                throw new InvalidCastException("quad");
            
            if (rval.IsInvalid)
                throw new ObjectDisposedException("quad");
            
            return rval;
        }
        
        
        /// <summary>
        /// Throws if <paramref name="quadArray"/> is not a valid <see cref="QuadArray" /> handle.
        /// </summary>
        /// <param name="quadArray">The quad array, which is expected to be a valid <see cref="QuadArray" />.</param>
        /// <returns>The cast result.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="quadArray"/> is <c>null</c>.</exception>
        /// <exception cref="InvalidCastException"><paramref name="quadArray"/> is not of type <see cref="QuadArray" />.</exception>
        /// <exception cref="ObjectDisposedException"><paramref name="quadArray"/> has been disposed.</exception>
        internal static QuadArray ThrowIfQuadArrayCastFailure(object quadArray)
        {
            if (quadArray == null)
                throw new ArgumentNullException("quadArray");
            
            QuadArray rval = quadArray as QuadArray;
            if (rval == null)
                throw new InvalidCastException("quadArray");
            
            if (rval.IsInvalid)
                throw new ObjectDisposedException("quadArray");
            
            return rval;
        }
        
        #endregion

        
        #region General

        /// <summary>
        /// Throws if <paramref name="str"/> is null or empty.
        /// </summary>
        /// <param name="str">The string to validate.</param>
        /// <param name="paramName">The name of the parameter to use for exception content, just so it's more
        /// informative and helps with debugging.</param>
        /// <exception cref="ArgumentNullException"><paramref name="str"/> is null or empty.</exception>
        internal static void ThrowIfStringNullOrEmpty(string str, string paramName)
        {
            // An empty string is also reported as ArgumentNullException, under the name the caller
            // passes in.
            if (String.IsNullOrEmpty(str))
                throw new ArgumentNullException(paramName);
        }
        
        /// <summary>
        /// Throws if <paramref name="jpegQuality"/> is out of range, which is 0 to 100 inclusive.
        /// </summary>
        /// <param name="jpegQuality">The jpeg quality to validate.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="jpegQuality"/> is out of range.</exception>
        internal static void ThrowIfJpegQualityInvalid(int jpegQuality)
        {
            // Both 0 and 100 are valid.
            if (jpegQuality < 0 || jpegQuality > 100)
                throw new ArgumentOutOfRangeException("jpegQuality", "JPEG quality must be between 0 and 100 inclusive.");
        }

        /// <summary>
        /// Throws if the pixel format is not in the supplied list of acceptable formats.
        /// </summary>
        /// <param name="format">The pixel format.</param>
        /// <param name="supportedFormats">Supported format list.</param>
        /// <param name="unsupportedReason">Exception message if unsupported.</param>
        /// <exception cref="ArgumentNullException"><paramref name="format"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="format"/> is not in the supported list.</exception>
        internal static void ThrowIfPixelFormatNotInSupportedList(
            PixelFormat format, PixelFormat[] supportedFormats, string unsupportedReason)
        {
            if (format == null)
                throw new ArgumentNullException("format");
            
            // Formats are matched with Equals, so an empty supported list always throws, and a
            // null supportedFormats throws NullReferenceException here.
            foreach (PixelFormat supFmt in supportedFormats)
            {
                if (format.Equals(supFmt))
                {
                    return;
                }
            }
            
            // The message lists every accepted format after the caller's reason, for example
            // "Unsupported. Supported formats are: {A, B}".
            string exMessage = unsupportedReason + " Supported formats are: " +
                PixelFormatListToString(supportedFormats);
            
            throw new ArgumentException(exMessage);
        }
        
        #endregion
        
        
        #region Private helper methods
        
        /// <summary>
        /// Gets a standard string representation of a pixel format list.
        /// </summary>
        /// <param name="supportedFormats">List of supported pixel formats.</param>
        /// <returns>The string rep.</returns>
        private static string PixelFormatListToString(IEnumerable<PixelFormat> supportedFormats)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            
            // The separator goes before every item except the first, so an empty list produces
            // "{}".
            bool isFirst = true;
            foreach (var format in supportedFormats)
            {
                if (!isFirst)
                    sb.Append(", ");
                
                sb.Append(format.ToString());
                
                if (isFirst)
                    isFirst = false;
            }
            
            sb.Append("}");
            return sb.ToString();
        }
        
        #endregion
    }
}
