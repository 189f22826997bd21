/*
 * Wraps a compressed stream in a decompressing stream, gzip or raw deflate, so callers read the
 * uncompressed bytes.
 */
using Obnevio.Mobile.Core.Util;
using System.IO;
using System.IO.Compression;

namespace Obnevio.Mobile.Droid.Util
{
    public class StreamUtil : BaseStreamUtil, IStreamUtil
    {
        public Stream DecompressGzipStream(Stream stream)
        {
            // Disposing the returned stream also disposes the given one.
            return new GZipStream(stream, CompressionMode.Decompress);
        }

        public Stream DecompressDeflateStream(Stream stream)
        {
            return new DeflateStream(stream, CompressionMode.Decompress);
        }
    }
}
