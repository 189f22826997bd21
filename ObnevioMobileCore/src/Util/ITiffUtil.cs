/*
 * TIFF contract: encode image byte arrays into one TIFF, or decode one into image bytes or into
 * file path strings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Util
{
    public interface ITiffUtil
    {
        Task<byte[]> Encode(IList<byte[]> images);
        Task<IList<byte[]>> Decode(byte[] image);
        Task<List<string>> DecodePath(byte[] image, string filename);
    }
}
