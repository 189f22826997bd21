namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// Color conversion of a processing profile. The values index GetColorConversionOptions, so
    /// they stay 0 to 2; Off is the same as None.
    /// </summary>
    public enum ColorConversion
    {
        None = 0,
        BlackAndWhite = 1,
        GrayScale = 2,
        Off = None
    }
}
