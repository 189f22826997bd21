/*
 * Shared map provider plus the native view to host and the lifecycle calls the host must forward.
 */
using Android.OS;
using Android.Views;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Droid.Control
{
    public interface IDroidMapProvider : IMapProvider
    {
        Android.Views.View NativeControl { get; }

        void OnCreate(Bundle savedInstanceState);

        void OnResume();

        void OnPause();

        void OnSaveInstanceState(Bundle outState);

        void OnLowMemory();

        void OnDestroy();
    }
}
