using System;
using TalbeNixCommon;


namespace LorriVia
{
    /// <summary>
    /// Wraps a native bitmap handle; width, height and format are cached at construction and never
    /// refreshed from native code.
    /// </summary>
    public sealed class Bitmap : BitmapHandle, IBitmap
    {
        // The size of this.
        private int m_width;

        private int m_height;

        private PixelFormat m_format;
    
        // IBitmap implementation.
        public int Width 
        { 
            get 
            { 
                return m_width; 
            } 
        }
        
        public int Height
        {
            get 
            { 
                return m_height; 
            } 
        }
        
        public PixelFormat Format
        {
            get { return m_format; }
        }

        public int CvType
        {
            get { return m_format.CvType; }            
        }

        public PixelDepth Depth 
        { 
            get { return m_format.Depth; } 
        }

        public int CvDepth
        {
            get { return m_format.CvDepth; }
        }

        public int Channels
        {
            get { return m_format.Channels; }
        }  

        // Constructors that must manage the native resources.
        internal Bitmap(int width, int height, PixelFormat format) : base( NativeMethods.CreateBitmap(width, height, format.CvType) )
        {
            // Set the size explicitly since we know it.
            m_width = width;
            m_height = height;
            m_format = format;
        } 
        
        // Constructors (that don't manage native resources because they are new references).
        // Use this constructor when we wish to create a new bitmap from a native handle
        // and their we already know the size.
        internal Bitmap(IntPtr ptr, int width, int height, PixelFormat format) : base(ptr)
        {
            // Set the size explicitly since we know it from the constructing context.
            m_width = width;
            m_height = height;
            m_format = format;
        }

        // Use this constructor when we wish to create a new bitmap from a native handle
        // and we don't know the size. This constructor will then rely on the native library
        // to return the size of the bitmap.
        internal Bitmap(IntPtr ptr) : base(ptr)
        {
            // Set the size explicitly by querying the native library.
            GetBitmapInfoElseThrow( 
                base.UnsafePointer, 
                out m_width, 
                out m_height,
                out m_format );
        }
        
        protected override void ReleaseHandle(System.IntPtr ptr)
        {
            // Runs once when the handle is released; the pointer must not be used afterwards.
            NativeMethods.DestroyBitmap(ptr);
        }
        
        /// <summary>
        /// Throws before the object is usable if native code reports an invalid size; the
        /// depth and channel count are read but ignored.
        /// </summary>
        private static void GetBitmapInfoElseThrow(
            IntPtr bitmap, 
            out int width, 
            out int height, 
            out PixelFormat format )
        {
            int cvType = -1;
            int cvDepth = -1;
            int channels = 0;

            NativeMethods.GetBitmapInfo(
                bitmap, 
                out width,
                out height, 
                out cvType, 
                out cvDepth, 
                out channels);

            // Validate
            ValidationUtility.ThrowIfInvalidWidthHeight(width, height);

            IPixelFormatFactory factory = InstanceUtility.ResolvePixelFormatFactory();

            // Format is looked up from the native type code alone; depth and channels are not
            // passed to the factory.
            format = factory.GetPixelFormatByValue(cvType);
        }        
    }
}
