/*
 * Picks the location API provider that matches the user's current map provider, or returns null
 * when that provider's condition fails. Settings and server context are resolved from the
 * MvvmCross IoC container on each call. Google is chosen when connecting to the cloud or when a
 * non-blank Google API key is set. Esri is chosen when a non-blank geocoding service URL is set.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Logging;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// Returns null when the chosen provider lacks its required configuration, so callers must
    /// handle having no provider.
    /// </summary>
    public class LocationApiProviderFactory : ILocationApiProviderFactory
    {
        #region Public methods

        public ILocationApiProvider GetLocationApiProvider()
        {
            // Settings are resolved afresh on each call, so a changed map provider setting applies
            // on the next call without recreating the factory.
            var currentMapProviderType = Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentMapProvider;
            if (currentMapProviderType == MapProviderType.Google)
            {
                // This uses the same condition as GoogleLocationApiProvider.SupportGeoCoding.
                if(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud || 
                    !string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IUserSettingsManager>().GoogleAPIKey))
                    return new GoogleLocationApiProvider();
            }
            else if (currentMapProviderType == MapProviderType.Esri)
            {
                if (!string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IUserSettingsManager>().EsriGeocodingServiceUrl))
                    return new EsriLocationApiProvider();
            }
            // Reached for any other provider type, or when the chosen provider's condition fails,
            // such as Esri with a blank geocoding URL.
            return null;
        }

        #endregion Public methods
    }
}
