// Part of the host stand-in (not a Mono.Android type): which plain object Context.GetSystemService
// hands out for each service name.
using Android.Content;

namespace Android.App
{
    internal static class SystemServices
    {
        static bool registered;

        public static void EnsureRegistered ()
        {
            lock (typeof (SystemServices)) {
                if (registered)
                    return;
                registered = true;
            }
            // Android's GetSystemService also serves names not registered here, such as
            // Context.AudioService and Context.VibratorService.
            AndroidHost.RegisterSystemService (Context.LayoutInflaterService, context => Android.Views.LayoutInflater.From (context));
            AndroidHost.RegisterSystemService (Context.WindowService, context => new Android.Views.PlainWindowManager ());
            AndroidHost.RegisterSystemService (Context.InputMethodService, context => new Android.Views.InputMethods.InputMethodManager ());
            AndroidHost.RegisterSystemService (Context.NotificationService, context => new NotificationManager ());
            AndroidHost.RegisterSystemService (Context.LocationService, context => new Android.Locations.LocationManager ());
            AndroidHost.RegisterSystemService (Context.KeyguardService, context => new KeyguardManager ());
            AndroidHost.RegisterSystemService (Context.ActivityService, context => new ActivityManager ());
            AndroidHost.RegisterSystemService (Context.ConnectivityService, context => new Android.Net.ConnectivityManager ());
            AndroidHost.RegisterSystemService (Context.WifiService, context => new Android.Net.Wifi.WifiManager ());
            AndroidHost.RegisterSystemService (Context.ClipboardService, context => new ClipboardManager ());
            AndroidHost.RegisterSystemService (Context.RestrictionsService, context => new RestrictionsManager ());
            AndroidHost.RegisterSystemService (Context.FingerprintService, context => new Android.Hardware.Fingerprints.FingerprintManager ());
            AndroidHost.RegisterSystemService ("storage", context => new Android.OS.Storage.StorageManager ());
            AndroidHost.RegisterSystemService ("device_policy", context => new Android.App.Admin.DevicePolicyManager ());
            AndroidHost.RegisterSystemService (Context.SensorService, context => new Android.Hardware.PlainSensorManager ());
            AndroidHost.RegisterSystemService (Context.CameraService, context => new Android.Hardware.Camera2.CameraManager ());
        }
    }
}
