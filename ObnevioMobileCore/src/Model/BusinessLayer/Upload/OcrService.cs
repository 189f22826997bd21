using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
    /// <summary>
    /// Runs on-device text recognition on the page images of a new document and keeps the last
    /// result of each image, keyed by the image's file, so that the upload can send the text and
    /// the word locations with the page.
    /// </summary>
    public class OcrService
    {
        public static OcrService Instance { get; } = new OcrService();

        private readonly ConcurrentDictionary<string, IOcrResult> _results = new ConcurrentDictionary<string, IOcrResult>();

        /// <summary>
        /// Recognizes the text of the processed image in the given language and keeps the result
        /// for the image's file. Returns null when there is no image or nothing was recognized.
        /// </summary>
        public async Task<IOcrResult> DoOcrAsync(NewDocumentImage image, ILanguage language)
        {
            if (image == null || string.IsNullOrEmpty(image.FileLocation))
            {
                return null;
            }

            var bytes = await Mvx.IoCProvider.Resolve<IImageProcessingService>().GetProcessedImageAsync(image);
            if (bytes == null)
            {
                return null;
            }

            var result = await Mvx.IoCProvider.Resolve<IOcrUtil>().RecognizeAsync(bytes, language);
            if (result == null)
            {
                _results.TryRemove(image.FileLocation, out _);
            }
            else
            {
                _results[image.FileLocation] = result;
            }
            return result;
        }

        /// <summary>
        /// The recognized text of the page's image, or null when it was not recognized.
        /// </summary>
        public Task<string> GetOcrResultTextAsync(UploadPage page)
        {
            var result = GetResult(page);
            return Task.FromResult(result?.Text);
        }

        /// <summary>
        /// The bounding rectangles of the recognized words of the page's image, or null when the
        /// image was not recognized.
        /// </summary>
        public Task<IList<Rectangle>> GetOcrResultTextLocationsAsync(UploadPage page)
        {
            var result = GetResult(page);
            if (result?.Lines == null)
            {
                return Task.FromResult<IList<Rectangle>>(null);
            }

            IList<Rectangle> locations = result.Lines
                .Where(line => line?.Words != null)
                .SelectMany(line => line.Words)
                .Select(word => word.BoundingRect)
                .ToList();
            return Task.FromResult(locations);
        }

        private IOcrResult GetResult(UploadPage page)
        {
            if (page == null || string.IsNullOrEmpty(page.FileLocation))
            {
                return null;
            }
            _results.TryGetValue(page.FileLocation, out var result);
            return result;
        }
    }
}
