/*
 * Turns a base64 data URL into a PNG data URL. It drops everything up to the first comma, decodes
 * the rest, passes the bytes through an overridable resizing hook and re-encodes the hook's
 * output. Null or empty input returns null, and so does any exception from splitting, decoding or
 * the hook, such as a source with no comma.
 */
using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Util
{
    public class BaseFormsUtil : IFormsUtil
    {
        /// <summary>
        /// Creates a PNG data URL thumbnail from a base64 data URL.
        /// </summary>
        public async Task<string> GenerateThumbnailAsync(string source, uint thumbnailWidth = 176, uint thumbnailHeight = 60)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }
            try
            {
                var base64Data = source.Split(',')[1];
                var thumbnailData = await GenerateThumbnailDataAsync(Convert.FromBase64String(base64Data), thumbnailWidth, thumbnailHeight);
                return "data:image/png;base64," + Convert.ToBase64String(thumbnailData);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The base version ignores the requested size and returns the decoded bytes unchanged. A
        /// subclass can override it to scale the image. The caller always labels the output as PNG,
        /// whatever format these bytes hold.
        /// </summary>
        protected virtual async Task<byte[]> GenerateThumbnailDataAsync(byte[] bytes, uint thumbnailWidth, uint thumbnailHeight)
        {
            return await Task.FromResult(bytes);
        }
    }
}
