using System.Runtime.CompilerServices;
using TalbeNixCommon;

namespace LorriVia
{
    /// <summary>
    /// Threshold algorithms.
    /// </summary>
    public sealed class ThresholdService : IThresholdService
    {
        /// <summary>
        /// If <c>true</c>, show timing information for trace results.
        /// </summary>
        /// <value><c>true</c> if show timing; otherwise, <c>false</c>.</value>
        public bool AutoTraceShowTiming { get; set; }
            
        /// <summary>
        /// If <c>true</c>, trace data for function entry.
        /// </summary>
        /// <value><c>true</c> if show entry; otherwise, <c>false</c>.</value>
        public bool AutoTraceShowEntry { get; set; }
            
        /// <summary>
        /// If <c>true</c>, trace data for function exit.
        /// </summary>
        /// <value><c>true</c> if show exit; otherwise, <c>false</c>.</value>
        public bool AutoTraceShowExit { get; set; }

        /// <summary>
        /// If <c>true</c>, trace additional entry and exit information.
        /// </summary>
        /// <value><c>true</c> if show function details; otherwise, <c>false</c>.</value>
        public bool AutoTraceShowDetails { get; set; }

        
        /// <summary>
        /// Initialize a new instance of <see cref="ThresholdService" />.
        /// </summary>
        public ThresholdService()
        {
            // Timing, entry and exit tracing start enabled and detail tracing starts disabled;
            // callers can change any of them per instance.
            AutoTraceShowTiming = true;
            AutoTraceShowEntry = true;
            AutoTraceShowExit = true;
            AutoTraceShowDetails = false;
        }

        
        /// <summary>
        /// Create an automatic instance of <see cref="AutoTracer" />.
        /// </summary>
        /// <param name="methodName">Function or method name to trace.</param>
        /// <returns>An instance of <see cref="AutoTracer" />.</returns>
        private AutoTracer GetAutoTracer([CallerMemberName]string methodName = "")
        {
            // CallerMemberName fills methodName with the calling method's name, so each public
            // method gets its own label without passing a string.
            return new AutoTracer("ThresholdService", methodName, AutoTraceShowTiming,
                AutoTraceShowEntry, AutoTraceShowExit, AutoTraceShowDetails);
        }

        
        #region IThresholdService interface
        
        
        /// <inheritdoc />
        public IBitmap ComparisonThreshold(IBitmap bitmap, IBitmap thresholdSurfaceBitmap)
        {
            // The tracer's Dispose marks exit, so exit is traced even when a validation below
            // throws.
            using (GetAutoTracer())
            {
                // Sizes are compared through the interface before the casts, so a null argument
                // throws ArgumentNullException with the name firstBitmap or secondBitmap.
                ValidationUtility.ThrowIfBitmapSizeMismatch(bitmap, thresholdSurfaceBitmap);
                
                Bitmap bmpImpl = ValidationUtility.ThrowIfBitmapCastFailure(bitmap);
                Bitmap surfImpl = ValidationUtility.ThrowIfBitmapCastFailure(thresholdSurfaceBitmap);
                // The native call returns a new bitmap pointer, which the returned Bitmap owns;
                // neither input is consumed.
                return new Bitmap(NativeMethods.ComparisonThreshold(bmpImpl.UnsafePointer, surfImpl.UnsafePointer));
            }
        }

        
        /// <inheritdoc />
        public IBitmap ComputeThresholdSurface(IBitmap bitmap)
        {
            using (GetAutoTracer())
            {
                Bitmap bmpImpl = ValidationUtility.ThrowIfBitmapCastFailure(bitmap);
                // The returned surface is a new bitmap with its own handle, and the caller must
                // dispose it.
                return new Bitmap(NativeMethods.ComputeThresholdSurface(bmpImpl.UnsafePointer));
            }
        }
        #endregion
    }
}
