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
            AndroidHost.RegisterSystemService (Context.LayoutInflaterService, context => Android.Views.LayoutInflater.From (context));
            AndroidHost.RegisterSystemService (Context.WindowService, context => new Android.Views.PlainWindowManager ());
            AndroidHost.RegisterSystemService (Context.InputMethodService, context => new Android.Views.InputMethods.InputMethodManager ());
            AndroidHost.RegisterSystemService (Context.NotificationService, context => new NotificationManager ());
            AndroidHost.RegisterSystemService (Context.LocationService, context => new Android.Locations.LocationManager ());
            AndroidHost.RegisterSystemService (Context.SensorService, context => new Android.Hardware.PlainSensorManager ());
            AndroidHost.RegisterSystemService (Context.CameraService, context => new Android.Hardware.Camera2.CameraManager ());
        }
    }
}
