using System;

namespace LorriVia
{
    /// <summary>
    /// A validated rectangular region of interest, in pixels, to crop from a bitmap.
    /// 
    /// <para>Instances are made by <see cref="ImageOperations.GetRectCropParams"/>, which checks
    /// that the region lies within the image, and are handed on to
    /// <see cref="ImageOperations.CropBitmap"/>.</para>
    /// </summary>
    public sealed class RectCropParams
    {
        /// <summary>
        /// Gets the horizontal offset of the left edge of the region.
        /// </summary>
        public int Left { get; private set; }

        /// <summary>
        /// Gets the vertical offset of the top edge of the region.
        /// </summary>
        public int Top { get; private set; }

        /// <summary>
        /// Gets the width of the region.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// Gets the height of the region.
        /// </summary>
        public int Height { get; private set; }


        /// <summary>
        /// Initialize a new instance of <see cref="RectCropParams"/>.
        /// </summary>
        /// <param name="left">The left edge of the region.</param>
        /// <param name="top">The top edge of the region.</param>
        /// <param name="width">The width of the region.</param>
        /// <param name="height">The height of the region.</param>
        public RectCropParams(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }
    }
}
