/*
 * Stream helpers: read a stream fully into bytes, or get a gzip- or deflate-decompressed stream.
 */
using System.IO;

namespace Obnevio.Mobile.Core.Util
{
    public interface IStreamUtil
    {
        byte[] ReadToEnd(Stream stream);
        Stream DecompressGzipStream(Stream stream);
        Stream DecompressDeflateStream(Stream stream);
    }
}
