/*
 * Generic over the platform image type: loads a raw image by path and sizes it in bytes.
 */
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Util
{
    public interface IImageCacheUtil<TImageView>
    {
        Task<TImageView> GetRawImageAsync(string path);

        int GetSizeInBytes(TImageView rawImage);
    }
}
