/*
 * Turns an image request into processed bytes (gray, bitonal, auto-cropped, manually cropped or
 * unchanged), and detects or validates crop quadrilaterals, by handing the pixel work to the
 * resolved image processing utility. Input bytes come either from the request's in-memory Data or
 * from the file store at its FileLocation, depending on the operation. Processing and quad
 * detection are both started through one TaskFactory bound to a single limited-concurrency
 * scheduler, so those jobs share one queue. A failure to read input shows up as a null result, not
 * an exception.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Plugin.File;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Document
{
    public class ImageProcessingManager : IImageProcessingManager
    {
        private static readonly ImageProcessingManager _instance = new ImageProcessingManager();

        /// <summary>
        /// Both dependencies are resolved from the MvvmCross container while the instance is
        /// constructed, so they must be registered before the static Instance is first touched.
        /// </summary>
        private readonly IImageProcessingUtil _imageProcessingUtil = Mvx.IoCProvider.Resolve<IImageProcessingUtil>();
        private readonly IMvxFileStore _fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();

        /// <summary>
        /// Each instance owns its own scheduler, built with a limit argument of 1. Work started
        /// through Instance therefore shares one queue, while a separately constructed instance
        /// would not share it.
        /// </summary>
        private readonly LimitedConcurrencyLevelTaskScheduler _taskScheduler = new LimitedConcurrencyLevelTaskScheduler(1);
        private readonly TaskFactory _taskFactory;

        public static ImageProcessingManager Instance { get { return _instance; } }

        public ImageProcessingManager()
        {
            // Field initializers have already run at this point, so the scheduler exists. Tasks
            // from this factory use it instead of the default thread pool scheduler.
            _taskFactory = new TaskFactory(_taskScheduler);
        }

        public bool IsImageProcessingEnabled
        {
            get { return _imageProcessingUtil.IsImageProcessingEnabled; }
        }

        /// <summary>
        /// Returns a null Task, not a task that yields null, when the request is missing, has a
        /// blank FileLocation, or processing is disabled, so callers must check the Task before
        /// awaiting it.
        /// </summary>
        public Task<byte[]> ProcessImageAsync(IImageProcessingRequest image)
        {
            // A file location is required even for options whose helpers would use in-memory Data,
            // so a Data-only request never reaches them.
            if (image == null || string.IsNullOrWhiteSpace(image.FileLocation))
            {
                return null;
            }

            if (!IsImageProcessingEnabled)
            {
                return null;
            }

            // Each option maps to one helper run on the shared scheduler. For example, Gray with
            // Data set converts those bytes without touching the file store, while Bitonal always
            // reads FileLocation.
            switch (image.ProcessingOption)
            {
                case ImageProcessingOption.Gray:
                    return _taskFactory.StartNew(() => GetGray(image));
                case ImageProcessingOption.Bitonal:
                    return _taskFactory.StartNew(() => GetBitonal(image));
                case ImageProcessingOption.AutoCropped:
                    return _taskFactory.StartNew(() => GetAutoCropped(image));
                case ImageProcessingOption.ManualCropped:
                    return _taskFactory.StartNew(() => GetManualCropped(image));
                case ImageProcessingOption.GrayAutoCropped:
                    return _taskFactory.StartNew(() => GetGrayAutoCropped(image));
                case ImageProcessingOption.GrayManualCropped:
                    return _taskFactory.StartNew(() => GetGrayManualCropped(image));
                case ImageProcessingOption.BitonalAutoCropped:
                    return _taskFactory.StartNew(() => GetBitonalAutoCropped(image));
                case ImageProcessingOption.BitonalManualCropped:
                    return _taskFactory.StartNew(() => GetBitonalManualCropped(image));
                // Any other option value yields the stored file bytes unprocessed.
                default:
                    return _taskFactory.StartNew(() =>
                    {
                        byte[] data;
                        _fileStore.TryReadBinaryFile(image.FileLocation, out data);
                        return data;
                    });
            }
        }

        /// <summary>
        /// Gets auto crop point 8 ints: {x0, y0, x1, y1, x2, y2, x3, y3}.
        /// </summary>
        /// <returns>
        /// The auto crop point.
        /// </returns>
        /// <param name="image">Image.</param>
        public Task<int[]> DetectCropQuad(ImageProcessingRequest image)
        {
            // Prefers the bytes already in the request and reads FileLocation only when Data is
            // null. A failed read makes the task result null instead of faulting the task.
            return _taskFactory.StartNew(() =>
            {
                if (image.Data != null)
                {
                    return _imageProcessingUtil.DetectCropQuad(image.Data);
                }
                else
                {
                    byte[] data;
                    if (!_fileStore.TryReadBinaryFile(image.FileLocation, out data))
                    {
                        return null;
                    }
                    return _imageProcessingUtil.DetectCropQuad(data);
                }
            });
        }

        /// <summary>
        /// This overload has no in-memory path, so it always reads the file store, and its result
        /// is null if the file cannot be read.
        /// </summary>
        public Task<int[]> DetectCropQuad(IProcessedImage image)
        {
            return _taskFactory.StartNew(() =>
            {
                byte[] data;
                if (!_fileStore.TryReadBinaryFile(image.FileLocation, out data))
                {
                    return null;
                }
                return _imageProcessingUtil.DetectCropQuad(data);
            });
        }

        /// <summary>
        /// Runs synchronously on the caller's thread, not on the scheduler. It flattens the first
        /// four points into x0,y0..x3,y3, so (10,20),(300,20),(300,400),(10,400) becomes
        /// {10,20,300,20,300,400,10,400}. Fewer than four points makes the list indexer throw, and
        /// points past the fourth are ignored.
        /// </summary>
        public bool IsCroppingAreaValid(IList<Tuple<int, int>> points)
        {
            return _imageProcessingUtil.ValidateQuad(new int[]
            {
                points[0].Item1, points[0].Item2, points[1].Item1, points[1].Item2,
                points[2].Item1, points[2].Item2, points[3].Item1, points[3].Item2
            });
        }

        #region Private Functions used only in this class

        /// <summary>
        /// Gets the gray.
        /// </summary>
        /// <returns>Process the image to gray and return image in byte[]</returns>
        /// <param name="image">Image.</param>
        private byte[] GetGray(IImageProcessingRequest image)
        {
            if (image == null)
            {
                return null;
            }
            byte[] data;
            // In-memory Data takes priority. The file store is consulted only when Data is null,
            // and a failed read returns null.
            if (image.Data == null)
            {
                if (!_fileStore.TryReadBinaryFile(image.FileLocation, out data))
                {
                    return null;
                }
            }
            else
            {
                data = image.Data;
            }

            return _imageProcessingUtil.GetGray(data);
        }

        /// <summary>
        /// Gets the bitonal.
        /// </summary>
        /// <returns>Process the image to binary and return image in byte[]</returns>
        /// <param name="image">Image.</param>
        private byte[] GetBitonal(IImageProcessingRequest image)
        {
            if (image == null)
            {
                return null;
            }
            byte[] data;

            // Bitonal conversion reads only from FileLocation, and any Data on the request is not
            // used.
            if (!_fileStore.TryReadBinaryFile(image.FileLocation, out data))
            {
                return null;
            }

            return _imageProcessingUtil.GetBitonal(data);
        }

        /// <summary>
        /// Gets the auto cropped.
        /// </summary>
        /// <returns>The auto cropped.</returns>
        /// <param name="image">Image.</param>
        private byte[] GetAutoCropped(IImageProcessingRequest image)
        {
            if (image == null)
            {
                return null;
            }
            byte[] data;
            if (image.Data == null)
            {
                if (!_fileStore.TryReadBinaryFile(image.FileLocation, out data))
                {
                    return null;
                }
            }
            else
            {
                data = image.Data;
            }

            return _imageProcessingUtil.GetColorCropped(data);
        }

        /// <summary>
        /// Gets the manual cropped.
        /// </summary>
        /// <returns>The manual cropped.</returns>
        /// <param name="image">Image.</param>
        private byte[] GetManualCropped(IImageProcessingRequest image)
        {
            if (image == null)
            {
                return null;
            }
            byte[] data;
            // Manual cropping starts from the file bytes, and Data is not consulted.
            if (!_fileStore.TryReadBinaryFile(image.FileLocation, out data))
            {
                return null;
            }
            // Exactly four points are needed for a manual crop. With null, three or five points
            // the method falls back to automatic color cropping, so the caller still gets a
            // cropped image.
            if (image.CroppingPoints != null && image.CroppingPoints.Count == 4)
            {
                // Points are flattened in list order as x,y pairs, so the caller's point order
                // sets the corner order of the quad.
                data = _imageProcessingUtil.GetColorManualCropped(data, new int[]
                {
                    image.CroppingPoints[0].Item1, image.CroppingPoints[0].Item2, image.CroppingPoints[1].Item1, image.CroppingPoints[1].Item2,
                    image.CroppingPoints[2].Item1, image.CroppingPoints[2].Item2, image.CroppingPoints[3].Item1, image.CroppingPoints[3].Item2
                });
            }
            else
            {
                data = _imageProcessingUtil.GetColorCropped(data);
            }

            return data;
        }


        /// <summary>
        /// Gets the gray.
        /// </summary>
        /// <returns>The gray.</returns>
        /// <param name="image">Image.</param>
        private byte[] GetGrayAutoCropped(IImageProcessingRequest image)
        {
            if (image == null)
            {
                return null;
            }
            byte[] data;
            // Uses the same Data-first rule as GetGray, then converts to gray and crops
            // automatically in one utility call.
            if (image.Data == null)
            {
                if (!_fileStore.TryReadBinaryFile(image.FileLocation, out data))
                {
                    return null;
                }
            }
            else
            {
                data = image.Data;
            }

            return _imageProcessingUtil.GetGrayCropped(data);
        }

        /// <summary>
        /// Gets the manual gray cropped.
        /// </summary>
        /// <returns>The manual gray cropped.</returns>
        /// <param name="image">Image.</param>
        private byte[] GetGrayManualCropped(IImageProcessingRequest image)
        {
            if (image == null)
            {
                return null;
            }
            byte[] data;
            if (!_fileStore.TryReadBinaryFile(image.FileLocation, out data))
            {
                return null;
            }
            // As with color manual cropping, anything other than exactly four points falls back to
            // automatic gray cropping.
            if (image.CroppingPoints != null && image.CroppingPoints.Count == 4)
            {
                data = _imageProcessingUtil.GetGrayManualCropped(data, new int[]
                {
                    image.CroppingPoints[0].Item1, image.CroppingPoints[0].Item2, image.CroppingPoints[1].Item1, image.CroppingPoints[1].Item2,
                    image.CroppingPoints[2].Item1, image.CroppingPoints[2].Item2, image.CroppingPoints[3].Item1, image.CroppingPoints[3].Item2
                });
            }
            else
            {
                data = _imageProcessingUtil.GetGrayCropped(data);
            }

            return data;
        }

        /// <summary>
        /// Gets the bitonal auto cropped.
        /// </summary>
        /// <returns>The bitonal auto cropped.</returns>
        /// <param name="image">Image.</param>
        private byte[] GetBitonalAutoCropped(IImageProcessingRequest image)
        {
            if (image == null)
            {
                return null;
            }
            byte[] data;

            // Reads the file only, like GetBitonal, then converts and crops automatically in one
            // utility call.
            if (!_fileStore.TryReadBinaryFile(image.FileLocation, out data))
            {
                return null;
            }

            return _imageProcessingUtil.GetBitonalCropped(data);
        }

        /// <summary>
        /// Gets the bitonal manual cropped.
        /// </summary>
        /// <returns>The bitonal manual cropped.</returns>
        /// <param name="image">Image.</param>
        private byte[] GetBitonalManualCropped(IImageProcessingRequest image)
        {
            if (image == null)
            {
                return null;
            }
            byte[] data;
            if (!_fileStore.TryReadBinaryFile(image.FileLocation, out data))
            {
                return null;
            }
            // Fewer or more than four points fall back to automatic bitonal cropping.
            if (image.CroppingPoints != null && image.CroppingPoints.Count == 4)
            {
                data = _imageProcessingUtil.GetBitonalManualCropped(data, new int[]
                {
                    image.CroppingPoints[0].Item1, image.CroppingPoints[0].Item2, image.CroppingPoints[1].Item1, image.CroppingPoints[1].Item2,
                    image.CroppingPoints[2].Item1, image.CroppingPoints[2].Item2, image.CroppingPoints[3].Item1, image.CroppingPoints[3].Item2
                });
            }
            else
            {
                data = _imageProcessingUtil.GetBitonalCropped(data);
            }

            return data;
        }

        #endregion
    }
}
