/*
 * Reports which map providers this device can use. Google is always supported. Esri is supported
 * only on Jelly Bean or later with valid Esri settings from the IoC-resolved user settings.
 * GetAllSupportedMapProviders builds its list by asking SupportMapProvider about each of the two
 * types.
 */
using Android.OS;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Droid.Util
{
    public class MapProviderUtil : IMapProviderUtil
    {
        /// <summary>
        /// Esri is listed before Google Maps when both are supported.
        /// </summary>
        public List<MapProviderType> GetAllSupportedMapProviders()
        {
            var accessibleMapProviders = new List<MapProviderType>();
            if (SupportMapProvider(MapProviderType.Esri))
                accessibleMapProviders.Add(MapProviderType.Esri);
            if (SupportMapProvider(MapProviderType.Google))
                accessibleMapProviders.Add(MapProviderType.Google);
            // A new list is returned on each call, holding either Google alone or Esri then
            // Google.
            return accessibleMapProviders;
        }

        public void ChangeToProvider(MapProviderType type)
        {

        }

        public bool SupportMapProvider(MapProviderType type)
        {
            switch (type)
            {
                case MapProviderType.Google:
                    return true;
                case MapProviderType.Esri:
                    // Esri also needs Jelly Bean or later and valid Esri settings.
                    return Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsEsriSettingsValid;
                // Any other provider type is reported as unsupported, so it never appears in the
                // supported list.
                default:
                    return false; ;
            }
        }
    }
}
