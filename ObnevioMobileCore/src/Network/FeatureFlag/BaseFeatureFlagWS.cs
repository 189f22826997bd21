/*
 * Holds the feature flag names the app can query, which here is only the file-share flag, and the
 * name/value pair that a flag lookup returns.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network.FeatureFlag
{
    public static class BaseFeatureFlagWS
    {
        public static class AvailableFeatureFlags
        {
            public static string FileShare { get; } = "FileShare";
        }
    }

    public class BaseFeatureFlagResponse
    {   
        public string ToggleName;
        public string ToggleValue;
    }
}
