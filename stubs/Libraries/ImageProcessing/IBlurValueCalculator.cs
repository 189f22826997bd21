// Stands in for the maker's ImageProcessing library (not served): the blur score of a photo.
namespace ImageProcessing
{
    public interface IBlurValueCalculator
    {
        /// <summary>
        /// Scores the sharpness of a width x height image given as 4 bytes per pixel (R, G, B, A).
        /// A low value means a blurry image.
        /// </summary>
        double ConvolutionFilter(byte[] imageData, int width, int height);
    }
}
