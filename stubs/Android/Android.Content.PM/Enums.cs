// Stands in for Mono.Android's Android.Content.PM enums: ConfigChanges, LaunchMode, ScreenOrientation,
// Permission, PackageInfoFlags.
using System;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1,
        Mnc = 2,
        Locale = 4,
        Touchscreen = 8,
        Keyboard = 16,
        KeyboardHidden = 32,
        Navigation = 64,
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        Density = 4096,
        LayoutDirection = 8192,
        FontScale = 1073741824,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
        SensorLandscape = 6,
        SensorPortrait = 7,
        ReverseLandscape = 8,
        ReversePortrait = 9,
        FullSensor = 10,
        /// <summary>
        /// Android also defines UserLandscape, UserPortrait and FullUser as 11, 12 and 13, which
        /// this stub leaves out, so nothing lies between FullSensor and Locked.
        /// </summary>
        Locked = 14,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        Receivers = 2,
        Services = 4,
        Providers = 8,
        Instrumentation = 16,
        Intent = 32,
        Signatures = 64,
        MetaData = 128,
        Gids = 256,
        DisabledComponents = 512,
        SharedLibraryFiles = 1024,
        UriPermissionPatterns = 2048,
        Permissions = 4096,
        UninstalledPackages = 8192,
        Configurations = 16384,
        MatchDefaultOnly = 65536,
    }
}
