/*
 * Image operations on encoded byte buffers. Bitonal, gray and color outputs come in variants that
 * crop without coordinates, or that crop manually from quad coordinates. The interface also covers
 * rotation by degrees, async resizing and size queries from bytes or a local path, and blur
 * scoring on a sample area. It also sizes a signature and burns it into a new document image, and
 * IsImageProcessingEnabled reports availability.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Util
{
    public interface IImageProcessingUtil
    {
        bool IsImageProcessingEnabled { get; }

        byte[] GetBitonal(byte[] buffer);

        byte[] GetBitonalCropped(byte[] buffer);

        byte[] GetColorCropped(byte[] buffer);

        byte[] GetGray(byte[] buffer);

        byte[] GetGrayCropped(byte[] buffer);

        byte[] GetColorManualCropped(byte[] buffer, int[] quadCoords);

        byte[] GetGrayManualCropped(byte[] buffer, int[] quadCoords);

        byte[] GetBitonalManualCropped(byte[] buffer, int[] quadCoords);

        byte[] GetRotatedBy90(byte[] buffer, int degrees);

        Task<byte[]> ResizeAsync(byte[] buffer, int maxWidth, int maxHeight);

        Task<byte[]> ResizeAsync(string localPath, int maxWidth, int maxHeight);

        Task<Tuple<int, int>> GetImageSizeAsync(byte[] buffer);

        Task<Tuple<int, int>> GetImageSizeAsync(string localPath);

        Task<double> GetBlurValAsync(string localPath, int sampleWidth, int sampleHeight);

        /// <summary>
        /// Returns quad coordinates as an int array, the same type ValidateQuad and the
        /// ManualCropped methods take.
        /// </summary>
        int[] DetectCropQuad(byte[] buffer);

        bool ValidateQuad(int[] quadCoords);

        Task<Tuple<float, float>> GetDefaultSignatureSize(Signature signature);

        Task<byte[]> BurnSignature(NewDocumentImage newDocumentImage);
    }
}
