// Stands in for the maker's ImageProcessing library (not served): a working blur score. The image
// is turned to grey levels, convolved with the 3x3 Laplacian kernel, and the variance of the
// response is the score (sharp edges give a wide spread, a blurry image a narrow one).
using System;

namespace ImageProcessing
{
    public class BlurValueCalculator : IBlurValueCalculator
    {
        private const int BytesPerPixel = 4;

        private static readonly int[,] LaplacianKernel =
        {
            { 0, 1, 0 },
            { 1, -4, 1 },
            { 0, 1, 0 }
        };

        public double ConvolutionFilter(byte[] imageData, int width, int height)
        {
            if (imageData == null || width < 3 || height < 3)
            {
                return 0;
            }

            // Only the rows the buffer really holds are used.
            int rows = Math.Min(height, imageData.Length / (width * BytesPerPixel));
            if (rows < 3)
            {
                return 0;
            }

            var grey = new double[rows, width];
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int offset = (y * width + x) * BytesPerPixel;
                    grey[y, x] = 0.299 * imageData[offset] + 0.587 * imageData[offset + 1] + 0.114 * imageData[offset + 2];
                }
            }

            double sum = 0;
            double sumOfSquares = 0;
            long count = 0;
            for (int y = 1; y < rows - 1; y++)
            {
                for (int x = 1; x < width - 1; x++)
                {
                    double response = 0;
                    for (int ky = -1; ky <= 1; ky++)
                    {
                        for (int kx = -1; kx <= 1; kx++)
                        {
                            response += LaplacianKernel[ky + 1, kx + 1] * grey[y + ky, x + kx];
                        }
                    }
                    sum += response;
                    sumOfSquares += response * response;
                    count++;
                }
            }

            double mean = sum / count;
            return sumOfSquares / count - mean * mean;
        }
    }
}
