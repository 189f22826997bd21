/*
 * Guesses an image's MIME type by comparing its leading bytes with a fixed table of signatures.
 */
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Util
{
    public static class ImageHelper
    {
        private static Dictionary<byte[], string> imageFormatDecoders = new Dictionary<byte[], string>()
        {
            { new byte[]{ 0x42, 0x4D }, "image/bmp" },
            { new byte[]{ 0x47, 0x49, 0x46, 0x38, 0x37, 0x61 }, "image/gif" },
            { new byte[]{ 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 }, "image/gif" },
            { new byte[]{ 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, "image/png" },
            { new byte[]{ 0xff, 0xd8 }, "image/jpeg" },
            { new byte[]{ 0x49, 0x20, 0x49 }, "image/tiff" },
            { new byte[]{ 0x49, 0x49, 0x2A, 0x00 }, "image/tiff" }
        };

        public static string GetImageType(this byte[] imageBytes)
        {
            foreach (var kvPair in imageFormatDecoders)
            {
                // Entries are tried in dictionary order and the first signature equal to the start
                // of the data wins. Data shorter than a signature cannot match it, and when
                // nothing matches the method returns null.
                if (kvPair.Key.SequenceEqual(imageBytes.Take(kvPair.Key.Length)))
                {
                    return kvPair.Value;
                }
            }

            return null;
        }
    }
}
