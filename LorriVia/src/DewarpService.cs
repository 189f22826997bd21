/*
 * Exposes page detection and dewarping that are carried out by native code. Each method opens an
 * AutoTracer scope named after itself, casts the interface arguments to their concrete types to
 * get native pointers, and wraps the native result. FlatPageDetect returns a QuadArray built from
 * the detection pointer. FlatPageDewarp takes a bitmap and one quad and returns a new Bitmap,
 * whose size and format come from a native query that throws on an invalid size.
 */
using System.Runtime.CompilerServices;
using TalbeNixCommon;

namespace LorriVia
{
    public sealed class DewarpService : IDewarpService
    {
        public bool AutoTraceShowTiming { get; set; }
        public bool AutoTraceShowEntry { get; set; }
        public bool AutoTraceShowExit { get; set; }
        public bool AutoTraceShowDetails { get; set; } // Output diagnostic info?


        public DewarpService()
        {
            AutoTraceShowTiming = true;
            AutoTraceShowEntry = true;
            AutoTraceShowExit = true;
            AutoTraceShowDetails = false;
        }
        

        // Use this function to reduce some of the noise in code below.
        // e.g. using ( GetAutoTracer() ) { }
        private AutoTracer GetAutoTracer([CallerMemberName] string methodName = "")
        {
            const string className = "DewarpService";

            return new AutoTracer(
                className,
                methodName,
                this.AutoTraceShowTiming,
                this.AutoTraceShowEntry,
                this.AutoTraceShowExit,
                this.AutoTraceShowDetails);
        }


        // IDewarpService Implementation
        public IQuadArray FlatPageDetect(IBitmap bitmap)
        {
            using (GetAutoTracer())
            {
                // Cast to the implementation type.
                Bitmap actual = ValidationUtility.ThrowIfBitmapCastFailure(bitmap);

                // The only check on the input is the cast; there is no size or format validation
                // before the native call.
                return new QuadArray(NativeMethods.FlatPageDetect(actual.UnsafePointer));
            }        
        }

        // Perform dewarping based on 2 input parameters. (Bitmap and Quad)
        public IBitmap FlatPageDewarp(IBitmap bitmap, IQuad quad)
        {
            using (GetAutoTracer())
            {
                Bitmap actualBitmap = ValidationUtility.ThrowIfBitmapCastFailure(bitmap);
            
                // Both casts must succeed before the native call. The single-pointer Bitmap
                // constructor then reads the dewarped image's size and format from native code.
                Quad actualQuad = ValidationUtility.ThrowIfQuadCastFailure(quad);

                // Call into native layer
                return new Bitmap(NativeMethods.FlatPageDewarp(actualBitmap.UnsafePointer, actualQuad.UnsafePointer));
            }
        }
    }
}
