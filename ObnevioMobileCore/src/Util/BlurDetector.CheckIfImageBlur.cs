using System;
using ImageProcessing;
using MvvmCross;

namespace Obnevio.Mobile.Core.Util
{
    public partial class BlurDetector
    {
        /// <summary>
        /// data holds a square sample of 4-byte pixels, as the platform image helper samples a
        /// photo for its blur value. The image is blurry when its blur value is below Threshold.
        /// </summary>
        public bool CheckIfImageBlur(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            int side = (int)Math.Sqrt(data.Length / 4);
            IBlurValueCalculator calculator = Mvx.IoCProvider.CanResolve<IBlurValueCalculator>() ? Mvx.IoCProvider.Resolve<IBlurValueCalculator>() : new BlurValueCalculator();
            return calculator.ConvolutionFilter(data, side, side) < Threshold;
        }
    }
}
