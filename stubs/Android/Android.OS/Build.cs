// Stands in for Mono.Android's Android.OS.Build and BuildVersionCodes (the device and its Android version).
// The device reports Android 10 (API 29) on a generic headless device.
using Android.Runtime;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Base = 1,
        Gingerbread = 9,
        Honeycomb = 11,
        IceCreamSandwich = 14,
        JellyBean = 16,
        JellyBeanMr1 = 17,
        JellyBeanMr2 = 18,
        Kitkat = 19,
        KitkatWatch = 20,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
        CurDevelopment = 10000,
    }

    [Register ("android/os/Build", DoNotGenerateAcw = true)]
    public class Build : Java.Lang.Object
    {
        public static string Brand => "generic";
        public static string Device => "generic";
        public static string Manufacturer => "unknown";
        public static string Model => "Headless Android";
        public static string Product => "generic";
        public static string Hardware => "generic";
        public static string Id => "HEADLESS";
        public static string Display => "headless";
        public static string Fingerprint => "generic/headless";
        public static string Serial => "unknown";
        public static string Board => "generic";
        public static string Host => "localhost";
        public static string Type => "user";
        public static string Tags => "release-keys";

        [Register ("android/os/Build$VERSION_CODES", DoNotGenerateAcw = true)]
        public class VERSION_CODES : Java.Lang.Object
        {
            public const int Base = 1;
            public const int Gingerbread = 9;
            public const int Honeycomb = 11;
            public const int IceCreamSandwich = 14;
            public const int JellyBean = 16;
            public const int Kitkat = 19;
            public const int Lollipop = 21;
            public const int M = 23;
            public const int N = 24;
            public const int O = 26;
            public const int P = 28;
            public const int Q = 29;
            public const int R = 30;
            public const int S = 31;
            public const int Tiramisu = 33;
        }

        [Register ("android/os/Build$VERSION", DoNotGenerateAcw = true)]
        public class VERSION : Java.Lang.Object
        {
            /// <summary>
            /// Fixed at API 33 (release 13) whatever the host. On a device this is the platform's
            /// own level, so every version check here takes the API-33 branch.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
            public static string Release => "13";
            public static string Sdk => "33";
            public static string Codename => "REL";
            public static string Incremental => "0";
        }
    }
}
