namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// Compression of a processing profile. The values index GetCompressionOptions, so they stay
    /// 0 to 2; Off is the same as None, Normal the same as Medium and Maximum the same as High.
    /// </summary>
    public enum Compression
    {
        None = 0,
        Medium = 1,
        High = 2,
        Off = None,
        Normal = Medium,
        Maximum = High
    }
}
