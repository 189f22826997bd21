/*
 * Declares how callers ask which map providers are supported, list them and switch to one;
 * MapProviderType names the choices, None included.
 */
using System.Collections.Generic;

using MvvmCross.Plugin.Location;

namespace Obnevio.Mobile.Core.Util
{
    public interface IMapProviderUtil
    {
        bool SupportMapProvider(MapProviderType type);
        List<MapProviderType> GetAllSupportedMapProviders();
        void ChangeToProvider(MapProviderType type);
    }

    public enum MapProviderType
    {
        None,
        Apple,
        Google,
        Bing,
        Esri
    }
}
