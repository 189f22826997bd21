namespace Obnevio.Mobile.Core.Service
{
    /// <summary>
    /// The ArcGIS sign-in profiles service. App leaves it out of the services it registers by
    /// convention; the profiles themselves are kept by ArcGISProfileRepository.
    /// </summary>
    public class ArcGISProfileService
    {
    }
}
