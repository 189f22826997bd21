/*
 * Creates the map provider chosen in the user settings, resolved from the IoC container on each
 * call.
 */
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Android.Content;

namespace Obnevio.Mobile.Droid.Control
{
    public static class MapProviderFactory
    {
        public static IDroidMapProvider GetMapProvider(Context context)
        {
            var mapProviderType = Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentMapProvider;

            switch (mapProviderType)
            {
                case MapProviderType.Google:
                    return new GoogleMapProvider(context);
                case MapProviderType.Esri:
                    return new EsriMapsProvider(context);
            }
            // Any provider type without a case here gives null.
            return null;
        }
    }
}
