using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Plugin.File;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Service
{
    /// <summary>
    /// Gives the processed form of a page image: its color and crop processing applied, its
    /// rotation left to the viewer and the upload. Processed images are written beside the
    /// original file, so a path can be handed to views that load files.
    /// </summary>
    public class ImageProcessingService : IImageProcessingService
    {
        /// <summary>
        /// Folder of the file store that scanned originals are saved in.
        /// </summary>
        private const string OriginalImagesFolder = "ProcessedImages";

        private const string ProcessedSuffix = "_processed";

        private IMvxFileStore FileStore
        {
            get { return Mvx.IoCProvider.Resolve<IMvxFileStore>(); }
        }

        /// <summary>
        /// Measures the blur of the original image over a sample of sampleWidth x sampleHeight.
        /// </summary>
        public Task<double> GetImageBlurValAsync(IImageProcessingRequest request, int sampleWidth, int sampleHeight)
        {
            if (request == null || string.IsNullOrWhiteSpace(request.FileLocation))
            {
                return Task.FromResult(-1d);
            }
            return Mvx.IoCProvider.Resolve<IImageProcessingUtil>().GetBlurValAsync(request.FileLocation, sampleWidth, sampleHeight);
        }

        /// <summary>
        /// The image with its processing option applied. Without an option, or when the platform
        /// cannot process images, the original bytes are returned.
        /// </summary>
        public async Task<byte[]> GetProcessedImageAsync(IImageProcessingRequest request)
        {
            if (request == null)
            {
                return null;
            }

            byte[] data = null;
            if ((request.ProcessingOption & (ImageProcessingOption.ColorMask | ImageProcessingOption.CroppedMask)) != ImageProcessingOption.None)
            {
                // The manager hands back no task when there is nothing it can process.
                var processing = Mvx.IoCProvider.Resolve<IImageProcessingManager>().ProcessImageAsync(request);
                if (processing != null)
                {
                    data = await processing;
                }
            }

            if (data == null)
            {
                data = ReadOriginal(request);
            }
            return data;
        }

        /// <summary>
        /// The path of a file holding the processed image. An image without processing is its own
        /// original file; otherwise the processed bytes are written beside the original as
        /// name_processed.ext, replacing an earlier one.
        /// </summary>
        public async Task<string> GetProcessedImagePathAsync(IImageProcessingRequest request)
        {
            if (request == null)
            {
                return null;
            }

            if ((request.ProcessingOption & (ImageProcessingOption.ColorMask | ImageProcessingOption.CroppedMask)) == ImageProcessingOption.None
                && !string.IsNullOrWhiteSpace(request.FileLocation))
            {
                return request.FileLocation;
            }

            var data = await GetProcessedImageAsync(request);
            if (data == null)
            {
                return request.FileLocation;
            }

            var path = GetProcessedPath(request.FileLocation);
            FileStore.WriteFile(path, data);
            return path;
        }

        /// <summary>
        /// Saves the bytes of a newly captured image as its original file, named after name, and
        /// returns the file's location. The request's own location is not changed here.
        /// </summary>
        public string SetOriginalProcessedImage(IImageProcessingRequest request, string name, byte[] bytes)
        {
            var fileStore = FileStore;
            fileStore.EnsureFolderExists(OriginalImagesFolder);
            var fileName = Guid.NewGuid().ToString("N") + "_" + Path.GetFileName(name ?? string.Empty);
            var path = fileStore.PathCombine(OriginalImagesFolder, fileName);
            fileStore.WriteFile(path, bytes ?? new byte[0]);
            return path;
        }

        private byte[] ReadOriginal(IImageProcessingRequest request)
        {
            if (request.Data != null)
            {
                return request.Data;
            }
            if (string.IsNullOrWhiteSpace(request.FileLocation))
            {
                return null;
            }
            byte[] data;
            return FileStore.TryReadBinaryFile(request.FileLocation, out data) ? data : null;
        }

        private static string GetProcessedPath(string originalPath)
        {
            if (string.IsNullOrWhiteSpace(originalPath))
            {
                return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ProcessedSuffix);
            }
            var directory = Path.GetDirectoryName(originalPath) ?? string.Empty;
            var name = Path.GetFileNameWithoutExtension(originalPath);
            var extension = Path.GetExtension(originalPath);
            return Path.Combine(directory, name + ProcessedSuffix + extension);
        }
    }
}
