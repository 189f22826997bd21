/*
 * Async thumbnail generation from a source string, sized 176 by 60 by default.
 */
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Util
{
    public interface IFormsUtil
    {
        Task<string> GenerateThumbnailAsync(string source, uint thumbnailWidth = 176, uint thumbnailHeight = 60);
    }
}
