using TalbeNixCommon;

namespace LorriVia
{
    /// <summary>
    /// Utility class for common <see cref="PixelFormat"/> values.
    /// </summary>
    public static class PixelFormats
    {
        /// <summary>
        /// Gets the 8-bit single channel grayscale <see cref="PixelFormat" />.
        /// </summary>
        /// <value>The <see cref="PixelFormat"/> instance.</value>
        public static PixelFormat Gray8
        {
            // Each access resolves the factory again and looks up the format by name; nothing is
            // cached in this class.
            get { return InstanceUtility.ResolvePixelFormatFactory().GetPixelFormatByName("8UC1"); }
        }

        /// <summary>
        /// Gets the 24-bit 3 channel 8-bit BGR-ordered <see cref="PixelFormat" />.
        /// </summary>
        /// <value>The <see cref="PixelFormat"/> instance.</value>
        public static PixelFormat Bgr24
        {
            get { return InstanceUtility.ResolvePixelFormatFactory().GetPixelFormatByName("8UC3"); }
        }

        /// <summary>
        /// Gets the 32-bit 4 channel 8-bit BGRA-ordered <see cref="PixelFormat" />.
        /// </summary>
        /// <value>The <see cref="PixelFormat"/> instance.</value>
        public static PixelFormat Bgra32
        {
            get { return InstanceUtility.ResolvePixelFormatFactory().GetPixelFormatByName("8UC4"); }
        }
        
        
        /// <summary>
        /// Gets a pixel format by ID name.
        /// </summary>
        /// <param name="formatName">ID name of the format.</param>
        /// <returns>The pixel format instance.</returns>
        public static PixelFormat Get(string formatName)
        {
            // Friendly aliases such as "Bgr24" are accepted here as well as canonical names,
            // because GetPixelFormatByName checks both tables.
            return InstanceUtility.ResolvePixelFormatFactory().GetPixelFormatByName(formatName);
        }
    }
}
