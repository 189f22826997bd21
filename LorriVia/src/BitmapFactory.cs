/*
 * Exposes bitmap operations that are carried out by native code. Each public method opens an
 * AutoTracer scope named after itself, checks its arguments through ValidationUtility, and casts
 * the IBitmap to the concrete Bitmap to reach its native pointer. The pointer that the native call
 * returns is wrapped in a new Bitmap, whose single-pointer constructor asks native code for its
 * size and format and throws if the size is invalid. The four AutoTrace properties are read each
 * time a tracer is created, so changing them affects later calls. The encoders accept only the
 * per-codec format lists built in the constructor, pass codec options through a Param, and copy
 * the native result into a managed array.
 */
using System.Runtime.CompilerServices;
using TalbeNixCommon;

namespace LorriVia
{
    public sealed class BitmapFactory : IBitmapFactory
    {
        // Expected format types for method.
        private readonly PixelFormat[] m_supportedJpegFormats;

        // Expected format types for method.
        private readonly PixelFormat[] m_supportedPngFormats;

        // Local properties.

        public bool AutoTraceShowTiming { get; set; }
        public bool AutoTraceShowEntry { get; set; }
        public bool AutoTraceShowExit { get; set; }
        public bool AutoTraceShowDetails { get; set; } // Output diagnostic info?

        // Constructor.
        public BitmapFactory()
        {
            // JPEG leaves out Bgra32, which PNG accepts. A Bgra32 bitmap therefore encodes with
            // EncodePng, but EncodeJpeg throws for it.
            m_supportedJpegFormats = new PixelFormat[] 
            { 
                PixelFormats.Gray8,
                PixelFormats.Bgr24,
            };
            
            m_supportedPngFormats = new PixelFormat[]
            {
                PixelFormats.Gray8,
                PixelFormats.Bgr24,
                PixelFormats.Bgra32,
            };

            AutoTraceShowTiming = true;
            AutoTraceShowEntry = true;
            AutoTraceShowExit = true;
            AutoTraceShowDetails = false;
        }
        

        // Use this function to reduce some of the noise in code below.
        // e.g. using ( GetAutoTracer() ) { }
        private AutoTracer GetAutoTracer([CallerMemberName] string methodName = "")
        {
            const string className = "BitmapFactory";

            // The tracer copies the flag values now, so changing a property while a call is
            // running does not affect that call's exit line.
            return new AutoTracer(
                className,
                methodName,
                this.AutoTraceShowTiming,
                this.AutoTraceShowEntry,
                this.AutoTraceShowExit,
                this.AutoTraceShowDetails);
        }


        // IBitmapFactory Implementation
        public IBitmap CreateBitmap(int width, int height, PixelFormat format)
        {
            using (GetAutoTracer())
            {
                ValidationUtility.ThrowIfInvalidWidthHeight(width, height);
                ValidationUtility.ThrowIfInvalidPixelFormat(format);

                // This constructor allocates the native bitmap itself and takes its size from the
                // arguments, with no native query.
                IBitmap r = new Bitmap(width, height, format);

                return r;
            }
        }


        public IBitmap ChangeBitmapFormat(IBitmap bitmap, PixelFormat newFormat)
        {
            using (GetAutoTracer())
            {
                Bitmap actual = ValidationUtility.ThrowIfBitmapCastFailure(bitmap);
                ValidationUtility.ThrowIfInvalidPixelFormat(newFormat);

                // The result's size and format are read back from native code by the
                // single-pointer constructor, so the reported Format is whatever native code
                // returns for the converted bitmap.
                return new Bitmap(
                    NativeMethods.ConvertBitmapFormat(
                        actual.UnsafePointer,
                        newFormat.CvType));
            }
        }


        public IBitmap CropBitmap(IBitmap bitmap, int left, int top, int width, int height)
        {
            using (GetAutoTracer())
            {
                Bitmap actual = ValidationUtility.ThrowIfBitmapCastFailure(bitmap);

                // The rectangle is checked against the source bitmap's own width and height before
                // the native crop runs.
                ValidationUtility.ThrowIfInvalidBitmapRect(
                    actual.Width,
                    actual.Height,
                    left,
                    top,
                    width,
                    height);

                return new Bitmap(
                    NativeMethods.CropBitmapRect(
                        actual.UnsafePointer,
                        left,
                        top,
                        width,
                        height));
            }
        }


        public IBitmap ResizeBitmap(IBitmap bitmap, int newWidth, int newHeight)
        {
            using (GetAutoTracer())
            {
                Bitmap actual = ValidationUtility.ThrowIfBitmapCastFailure(bitmap);

                ValidationUtility.ThrowIfInvalidWidthHeight(newWidth, newHeight);

                return new Bitmap(
                    NativeMethods.ResizeBitmap(
                        actual.UnsafePointer,
                        newWidth,
                        newHeight));
            }
        }


        public IBitmap FlipRotateBitmap(IBitmap bitmap, int degrees)
        {
            using (GetAutoTracer())
            {
                Bitmap actual = ValidationUtility.ThrowIfBitmapCastFailure(bitmap);

                // A value such as 45 throws here, before any native work is done.
                ValidationUtility.ThrowIfNotMultiplesOf90(degrees);

                return new Bitmap(
                    NativeMethods.Rotate90(
                        actual.UnsafePointer,
                        degrees));
            }
        }


        public IBitmap SimpleThresholdBitmap(IBitmap bitmap, int grayThreshold)
        {
            using (GetAutoTracer())
            {
                Bitmap actual = ValidationUtility.ThrowIfBitmapCastFailure(bitmap);

                // Both ends of the range are accepted: 0 and 255 pass, while 256 or -1 throws.
                ValidationUtility.ThrowIfNotBetween0And255Inclusive(grayThreshold);

                return new Bitmap(
                    NativeMethods.SimpleThreshold(
                        actual.UnsafePointer,
                        grayThreshold));
            }
        }

        public IBitmap DecodeBitmap(byte[] bytes)
        {
            using (GetAutoTracer())
            {
                IDataTypeFactory dataTypeFactory = InstanceUtility.ResolveDataTypeFactory();

                // We convert the bytes[] to a native IByteArray.
                using (IByteArray nativeBytes = dataTypeFactory.CreateByteArrayFromData(bytes))
                {
                    // Cast to the implementation type.
                    ByteArray actual = ValidationUtility.ThrowIfByteArrayCastFailure(nativeBytes);

                    // The temporary native byte array is disposed when this block ends, after the
                    // decoded bitmap's pointer has been wrapped.
                    return new Bitmap(NativeMethods.DecodeBitmap(actual.UnsafePointer));
                }
            }
        }


        public byte[] EncodeJpeg(IBitmap bitmap)
        {
            // The nested overload opens its own tracer under the same method name, so the log
            // shows EncodeJpeg entering twice, with the inner exit logged before the outer one.
            using (GetAutoTracer())
            {
                // Uses the default quality of 95.
                return this.EncodeJpeg(bitmap, 95);
            }
        }

        public byte[] EncodeJpeg(IBitmap bitmap, int jpegQuality)
        {
            using (GetAutoTracer())
            {
                Bitmap actual = ValidationUtility.ThrowIfBitmapCastFailure(bitmap);

                ValidationUtility.ThrowIfPixelFormatNotInSupportedList(
                    bitmap.Format,
                    m_supportedJpegFormats,
                	"EncodeJpeg does not support this pixel format: " + bitmap.Format + ".");

                ValidationUtility.ThrowIfJpegQualityInvalid(jpegQuality);
                
                // Param is disposed only after the inner block finishes, so the parameters stay
                // alive for the whole native encode.
                using (Param parameters = new LorriVia.Param())
                {
                    parameters.Add("codec", "image/jpeg");
                    // The quality is passed to native code as a decimal string, for example "95".
                    parameters.Add("quality", jpegQuality.ToString());

                    using (ByteArray nativeByteArray = new ByteArray(
                        NativeMethods.EncodeBitmapWithParams(
                            actual.UnsafePointer,
                            parameters.UnsafePointer)))
                    {
                        // The bytes are copied into a managed array before the native ByteArray is
                        // released at the end of the using block.
                        return nativeByteArray.GetAllBytes();
                    }
                }
            }        
        }

        public byte[] EncodePng(IBitmap bitmap)
        {
            using (GetAutoTracer())
            {
                Bitmap actual = ValidationUtility.ThrowIfBitmapCastFailure(bitmap);

                ValidationUtility.ThrowIfPixelFormatNotInSupportedList(
                    bitmap.Format,
                    m_supportedPngFormats,
                    "EncodePng does not support this pixel format: " + bitmap.Format + ".");

                using (Param parameters = new LorriVia.Param())
                {
                    parameters.Add("codec", "image/png");

                    using (ByteArray nativeByteArray = new ByteArray(
                        NativeMethods.EncodeBitmapWithParams(
                            actual.UnsafePointer,
                            parameters.UnsafePointer)))
                    {
                        return nativeByteArray.GetAllBytes();
                    }
                }
            }
        }
    }
}
