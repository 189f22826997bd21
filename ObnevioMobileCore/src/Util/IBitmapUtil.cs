/*
 * Rotates image bytes asynchronously; RotateFree takes any double angle and crops by default.
 */
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Util
{
    public interface IBitmapUtil
    {
        Task<byte[]> Rotate(byte[] bytes, int angle);

        Task<byte[]> RotateFree(byte[] bytes, double angle, bool crop = true);
    }
}
