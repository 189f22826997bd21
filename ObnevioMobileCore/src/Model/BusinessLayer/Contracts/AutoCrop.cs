namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// Automatic cropping of a processing profile. The values index GetAutoCropOptions, so they
    /// stay 0 to 2; Off is the same as None.
    /// </summary>
    public enum AutoCrop
    {
        None = 0,
        FlatPage = 1,
        BookPage = 2,
        Off = None
    }
}
