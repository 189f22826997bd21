namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// Blur detection of a processing profile. The values index GetBlurDetectionOptions, so they
    /// stay 0 to 2; Off and Normal both mean no detection.
    /// </summary>
    public enum BlurDetection
    {
        None = 0,
        Warning = 1,
        Strict = 2,
        Off = None,
        Normal = None
    }
}
