/*
 * Document format codes numbered from 0; members without explicit values take the previous value
 * plus one, so the numbering skips 5 and 10.
 */
namespace Obnevio.Mobile.Core.Network.Edoc
{
    public enum DocumentFormat
    {
        DOCUMENT_FORMAT_TIFF,
        DOCUMENT_FORMAT_PNG,
        DOCUMENT_FORMAT_TWO_COLOR_PNG,
        DOCUMENT_FORMAT_PDF,
        DOCUMENT_FORMAT_TEXT,
        /// <summary>
        /// JPEG is pinned to 6, so TIFFG4, TIFFLZW and TIFFJPEG become 7, 8 and 9.
        /// </summary>
        DOCUMENT_FORMAT_JPEG = 6,
        DOCUMENT_FORMAT_TIFFG4,
        DOCUMENT_FORMAT_TIFFLZW,
        DOCUMENT_FORMAT_TIFFJPEG,
        /// <summary>
        /// Pinned to 11, so RAW through JPEGXR run from 12 to 15.
        /// </summary>
        DOCUMENT_FORMAT_ELECTRONICFILE = 11,
        DOCUMENT_FORMAT_RAW,
        DOCUMENT_FORMAT_BMP,
        DOCUMENT_FORMAT_PCX,
        DOCUMENT_FORMAT_JPEGXR,
        /// <summary>
        /// Appended after JPEGXR (16, 17), so the existing numbers stay as they are.
        /// </summary>
        DOCUMENT_FORMAT_UTF8_TEXT,
        DOCUMENT_FORMAT_ORIG,
    }
}
